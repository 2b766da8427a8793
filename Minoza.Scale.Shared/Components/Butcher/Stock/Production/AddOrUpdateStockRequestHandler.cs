/*
 * Splits one stock piece that is still present into new pieces in a single unit of work. It loads
 * the original with its batch, product and animal, marks it exported and adds one new stock row
 * per requested piece, each inheriting batch and animal and pointing back to the original. When a
 * new piece goes to sales, earlier sales stock of that product expires, and any leftover weight
 * can be booked as waste. All changes are written by one SaveChangesAsync at the end, so an
 * exception in an earlier step saves nothing. Only the new pieces with status Aanwezig are
 * returned.
 */
using MediatR;
using Slagerij.Core.Data.Models;



using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production
{
    public class AddOrUpdateStockRequestHandler : IRequestHandler<AddOrUpdateStockRequest, Voorraad[]>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public AddOrUpdateStockRequestHandler(IDbConnectionFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }


        public async Task<Voorraad[]> Handle(AddOrUpdateStockRequest request, CancellationToken cancellationToken)
        {
            using var con = this._dbConnectionFactory.CreateButcherConnection();
            var now = DateTime.Now;
            // SingleAsync throws when no row has the requested id. Batch is included twice so that
            // both Ras and Leveracier get loaded.
            var original = await con.Voorrraad
                .Include(i=>i.Batch)
                .ThenInclude(i=>i.Ras)
                .Include(i=>i.Batch)
                .ThenInclude(i=>i.Leveracier)
                .Include(i => i.Product)
                .Include(i=>i.Dier)
                .SingleAsync(i => i.Id == request.OriginalStock.Id, cancellationToken);
            // Any status other than Aanwezig means the piece was already processed, so it is
            // rejected before anything is changed.
            if (original.Status != VoorraadStatus.Aanwezig)
            {
                throw new InvalidOperationException("Dit stuk is al verwerkt");
            }
            original.Status = VoorraadStatus.Exported;
            original.MutatieTijd = now;
            // Products are fetched once into a dictionary keyed by id; a requested product id with
            // no matching row makes the indexer below throw KeyNotFoundException.
            List<int> productIds = request.StockList.Select(i => i.Product.Id).Distinct().ToList();
            var products = await con.Product.Where(i => productIds.Contains(i.Id)).ToDictionaryAsync(i => i.Id, cancellationToken);
            var addedStock = new List<Voorraad>();
            foreach (var item in  request.StockList)
            {
                var newStock = new Voorraad
                {
                    Batch = original.Batch,
                    Dier = original.Dier,
                    BronVoorraadId = original.Id,
                    Gewicht = item.Weight,
                    MutatieTijd = now,
                    Status = item.VoorraadStatus,
                    Product = products[item.Product.Id],
                    Tht = PieceShelfLife.For(products[item.Product.Id], original)
                };
                con.Voorrraad.Add(newStock);

				/*
				* When new stock goes to sales,
				* earlier sales stock of the same product expires
				*/
				if (newStock.Status == VoorraadStatus.Sales)
				{
					// The query goes to the database, so the new piece, which is added but not yet
					// saved, is not in the results and keeps its sales status. Matching sales
					// pieces from any batch are expired.
					var counterPieces = await con.Voorrraad.Where(i => i.Status == VoorraadStatus.Sales && i.Product.Id == newStock.Product.Id)
						.ToListAsync(cancellationToken: cancellationToken);
					foreach (var counterPiece in counterPieces)
					{ 
						counterPiece.Status = VoorraadStatus.Expired;
						counterPiece.MutatieTijd = now;
					}
				}

				// Sales, waste and other statuses are left out of the returned array.
				if(newStock.Status == VoorraadStatus.Aanwezig)
				{
					addedStock.Add(newStock);
				}
			}
			// Example: an original of 10 kg with new pieces of 4 and 3.5 kg leaves 2.5 kg as
			// waste. If the pieces add up to 10 kg or more, no waste row is added.
			var remainder = original.Gewicht - request.StockList.Sum(i => i.Weight);
			if (request.BookRemainderAsWaste &&  remainder > 0 )
			{
				var remainderStock = new Voorraad
				{
					Batch = original.Batch,
					Dier = original.Dier,
					BronVoorraadId = original.Id,
					Gewicht = remainder,
					MutatieTijd = now,
					Status = VoorraadStatus.Waste,
					Product = original.Product
				};
				con.Voorrraad.Add(remainderStock);
			}
			// The original's status change, the new pieces, the expirations and the waste row are
			// saved together here.
			await con.SaveChangesAsync(cancellationToken);
			return addedStock.ToArray();
        }
    }

    }
