/*
 * Builds a summary of one batch. It loads the batch with supplier, species, breed and farmers,
 * then adds up the cold and warm weights of its animals and the weight of its stock still present.
 * It also lists the weighing-system products of the product group picked from the batch's species,
 * ordered by production name. The loss is the warm total minus the cold total.
 */
using MediatR;
using Slagerij.Core.Data.Models;

using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production;

public class GetAllBatchInfo :IRequest<GetAllBatchInfoResponse>
{
	public GetAllBatchInfo(int batchId)
	{
		BatchId = batchId;
	}

	public int BatchId { get; set; }
}

public class GetAllBatchInfoResponse
{
	public Boer Boer { get; set; } = new Boer();

	public decimal TotaalGewicht { get; set; }

	public decimal Verlies { get; set; }

	public decimal TotaalGewichtWarm { get; set; }

	public decimal AantalDieren { get; set; }

	public decimal GewichtDieren { get; set; }
	public Batch Batch { get; set; } = new Batch();

	public List<Product> BatchProducten { get; set; } = new List<Product>();
}


public class GetAllBatchInfoHandler : IRequestHandler<GetAllBatchInfo, GetAllBatchInfoResponse>
{
	private readonly IDbConnectionFactory _dbConnectionFactory;
	
	public GetAllBatchInfoHandler(IDbConnectionFactory dbConnectionFactory)
	{
		this._dbConnectionFactory = dbConnectionFactory;
	}

	public async Task<GetAllBatchInfoResponse> Handle(GetAllBatchInfo request, CancellationToken cancellationToken)
	{
		using var con = this._dbConnectionFactory.CreateButcherConnection();
		// Returns null when no batch has the requested id.
		var batch = await con.Batch
			.Include(i => i.Leveracier)
			.Include(i => i.DierSoort)
			.Include(i => i.Ras)
			.Include(i => i.Boeren).ThenInclude(i => i.Boer)
			.SingleOrDefaultAsync(i => i.Id == request.BatchId);
		
		
		decimal totaalGewichtKoud = 0M;
		decimal totaalGewichtWarm = 0M;
		var dieren = await con.Dier
			.Include(i => i.Batch)
			.Where(i=>i.Batch == batch)
			.ToListAsync();
		// Only stock still present counts. This total is run synchronously and is returned as
		// GewichtDieren.
		decimal batchStock = con.Voorrraad.Where(i => i.Batch.Id == batch.Id && i.Status == VoorraadStatus.Aanwezig ).Sum(i=>i.Gewicht);
		foreach (var dier in dieren)
		{
			totaalGewichtKoud += dier.GewichtKoud;
			totaalGewichtWarm += dier.GewichtWarm;
		}

		// Example: animals weighing 250 kg warm and 240 kg cold give a Verlies of 10 kg.
		decimal verlies = totaalGewichtWarm - totaalGewichtKoud;


		var producten = await con.Product
			.Include(i => i.ProductGroepen)
			.Where(i => i.DeletedOn == null && i.InWeegsysteem)
			.ToListAsync();
		// Species ids 1, 2 and 3 map to the group with the same number and id 4 maps to group 7.
		// Any other id keeps the default group 1.
		var productGroep = 1;
		switch (batch.DierSoort.Id)
		{
			case 1:
				productGroep = 1;
				break;
			case 2:
				productGroep = 2;
				break;
			case 3:
				productGroep = 3;	
				break;
			case 4:
				productGroep = 7;	
				break;
		}
		// The product group filter runs in memory on the products already loaded with their
		// ProductGroepen.
		producten = producten.Where(i => i.ProductGroepen.Any(j => j.ProductgroepId == productGroep) && i.InWeegsysteem).OrderBy(i=>i.ProductieNaam).ToList();


		return new GetAllBatchInfoResponse()
		{
			Boer = batch.Boeren.FirstOrDefault()?.Boer,
			Batch = batch,
			TotaalGewicht = totaalGewichtKoud,
			TotaalGewichtWarm = totaalGewichtWarm,
			Verlies = verlies,
			AantalDieren = dieren.Count,
			GewichtDieren = batchStock,
			BatchProducten = producten
		};
	}
}
