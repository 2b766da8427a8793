/*
 * Loads the active product catalogue: every product that has no deletion date and no product
 * mutation. Each product comes with its VAT rate, default unit, allowed units, product groups,
 * parent and child product links and ledger account. The empty request carries no filter, and the
 * handler opens its own butcher context for each call.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;
using Slagerij.Core.Data;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class GetAllProductsRequest : IRequest<Product[]>
{
}
public class GetAllProductsRequestHandler : IRequestHandler<GetAllProductsRequest, Product[]>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;
    public GetAllProductsRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }
    
    public async Task<Product[]> Handle(GetAllProductsRequest request, CancellationToken cancellationToken)
    {
        using MySqlContext con = _dbConnectionFactory.CreateButcherConnection();

        // AsNoTracking applies to the whole query wherever it is placed, so the products come back
        // untracked by the context and the repeated calls change nothing.
        return await
            con.Product
                .Include(i=>i.Btw)
                .Include(e=>e.StandaardEenheid)
                .AsNoTracking()
                .Include(i=>i.ProductEenheden)
                .ThenInclude(i=>i.Eenheid)
                .AsNoTracking()
                .Include(i=>i.ProductGroepen)
                .ThenInclude(i=>i.Productgroep)
                .AsNoTracking()
                .Include(i => i.ProducsAsChild)
                .ThenInclude(x => x.ChildProduct)
                .Include(i => i.ProductAsParent)
                .ThenInclude(x => x.ParentProduct)
                .Include(i=>i.Grootboek)
                .Where(i => i.DeletedOn == null
                            && i.ProductMutation == null
                )
                .ToArrayAsync();
    }
}
