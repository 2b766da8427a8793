/*
 * Looks up one stock piece by id with its batch (breed, farmers and species) and its product. It
 * also returns the weighing-system products that name the piece's product as their parent. An
 * unknown id gives a response whose Stock is null rather than an exception.
 */
using MediatR;
using Slagerij.Core.Data.Models;

using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production
{
    public class GetStockRequest :IRequest<GetStockResponse>
    {
        public GetStockRequest(int stockId)
        {
            StockId = stockId;
        }

        public int StockId { get; set; }
    }

    public class GetStockResponse
    {
        public Voorraad? Stock { get; set; }
        
        public List<Product> ChildProducts { get; set; } = new List<Product>();
    }

    public class GetStockRequestHandler : IRequestHandler<GetStockRequest, GetStockResponse>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;
        
		public GetStockRequestHandler(IDbConnectionFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<GetStockResponse> Handle(GetStockRequest request, CancellationToken cancellationToken)
        {
			using var con = this._dbConnectionFactory.CreateButcherConnection();
			// Batch is included three times so that Ras, Boeren with their Boer, and DierSoort all
			// get loaded.
			var stock = await con.Voorrraad
				.Include(i => i.Batch)
                .ThenInclude(i =>i.Ras)
                .Include(i => i.Batch)
                .ThenInclude(i=>i.Boeren).ThenInclude(i=>i.Boer)
                .Include(i => i.Batch)
                .ThenInclude(i=>i.DierSoort)
                .Include(i => i.Product)
                .SingleOrDefaultAsync(i => i.Id == request.StockId);
            // In this case ChildProducts stays as the empty list from its initializer.
            if (stock == null)
            {
                return new GetStockResponse()
                {
                    Stock = null
                };
            }
            // A product qualifies when one of its ProductAsParent links has the piece's product id
            // as ParentProductId and it is in the weighing system.
            var childProducts = await con.Product.Where(i => i.ProductAsParent.Any(j => j.ParentProductId == stock.Product.Id) &&  i.InWeegsysteem == true).ToListAsync(); 
            return new GetStockResponse()
            {
                Stock = stock,
                ChildProducts = childProducts
            };
        }
    }
}
