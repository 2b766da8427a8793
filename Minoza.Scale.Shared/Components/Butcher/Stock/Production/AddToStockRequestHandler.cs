/*
 * Books a weighed piece into stock. A weight of zero or less is rejected first. The batch and
 * product are then loaded by id through a new butcher connection, a Voorraad is built with status
 * Aanwezig, the current time and a best-before date from PieceShelfLife, an optional animal is
 * linked, and the row is saved and returned.
 */
using MediatR;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production;

public class AddToStockRequestHandler : IRequestHandler<AddToStockRequest, Voorraad>
{
	private readonly IDbConnectionFactory _dbConnectionFactory;

	public AddToStockRequestHandler( IDbConnectionFactory dbConnectionFactory)
	{
		this._dbConnectionFactory = dbConnectionFactory;
	}

	public async Task<Voorraad> Handle( AddToStockRequest request, CancellationToken cancellationToken)
	{
		if (request.Weight <= 0m)
		{
			throw new ArgumentOutOfRangeException(nameof(request.Weight), "Nothing on the scale");
		}
		using var con = this._dbConnectionFactory.CreateButcherConnection();
		// SingleAsync throws when no row has that id, so an unknown batch or product stops the
		// call before anything is added.
		var batch = await con.Batch.SingleAsync( i => i.Id == request.Batch.Id, cancellationToken);
		var product = await con.Product.SingleAsync(i => i.Id == request.Product.Id, cancellationToken);

		var stock = new Voorraad
		{
			Gewicht = request.Weight,
			Batch = batch,
			Product = product,
			MutatieTijd = DateTime.Now,
			Status = VoorraadStatus.Aanwezig,
			Tht = PieceShelfLife.For(product)
		};

		if (request.AnimalId is int animalId)
		{
			// The animal must belong to the same batch. Otherwise SingleAsync throws and nothing
			// is saved.
			stock.Dier = await con.Dier.SingleAsync( i => i.Id == animalId && i.Batch.Id == batch.Id, cancellationToken);
		}
		con.Voorrraad.Add(stock);
		await con.SaveChangesAsync( cancellationToken);
		return stock;
	}
}
