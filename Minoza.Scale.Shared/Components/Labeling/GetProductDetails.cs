/*
 * Pairs a MediatR request with its handler to load one product together with every product whose
 * ParentProductId names it, from the local SQLite database, as an array.
 */
using MediatR;

using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Data;
using SQLite;

namespace Minoza.Scale.Shared.Components.Labeling;

public class GetProductDetails : IRequest<Product[]>
{
    public int ProductId { get; set; }

    public GetProductDetails(int productId)
    {
        this.ProductId = productId;
    }
}


public class GetProductDetailsHandler : IRequestHandler<GetProductDetails,Product[]>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetProductDetailsHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Product[]> Handle(GetProductDetails request, CancellationToken cancellationToken)
    {
        var con = await _dbConnectionFactory.GetLocalDbAsync();

        // This returns the requested row plus its direct children. An unknown id gives an empty
        // array. Sorting by ParentProductId puts any row with a null parent first, because SQLite
        // sorts nulls lowest.
        return await con.Table<Product>().Where(i=> i.Id == request.ProductId || i.ParentProductId == request.ProductId).OrderBy(i=> i.ParentProductId).ToArrayAsync();
    }
}
