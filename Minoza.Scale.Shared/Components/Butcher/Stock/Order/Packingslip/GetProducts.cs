/*
 * Answers the parameterless GetProducts MediatR request by opening a butcher database connection,
 * loading products whose DeletedOn is null together with their groups, default unit, Btw and
 * Grootboek, then loading every product group, and returning both lists in one response.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Slagerij.Core.Data;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class GetProducts : IRequest<GetProductResponse>
{
}

public class GetProductResponse
{
    public List<Product> Products { get; set; } = new();
    public List<Slagerij.Core.Data.Models.ProductGroep> Groups { get; set; } = new();
}

public class GetProductsHandler(IDbConnectionFactory dbConnectionFactory) : IRequestHandler<GetProducts, GetProductResponse>
{
    public async Task<GetProductResponse> Handle(GetProducts request, CancellationToken cancellationToken)
    {
        // Both queries run inside this using block because the connection is disposed when it
        // ends.
        using (var con = dbConnectionFactory.CreateButcherConnection())
        {
            // filter out items with DeletedOn != null
            var products = await con.Product
                .Where(i => i.DeletedOn == null)
                .Include(i => i.ProductGroepen)
                .Include(i => i.StandaardEenheid)
                .Include(i => i.Btw)
                .Include(i => i.Grootboek)
                .ToListAsync();

            // Also get the product groups
            var groups = await con.ProductGroep.ToListAsync();

            // Groups is loaded without a deleted filter, so it can hold groups none of the
            // returned products belong to.
            return new GetProductResponse
            {
                Products = products,
                Groups = groups
            };
        }
    }
}
