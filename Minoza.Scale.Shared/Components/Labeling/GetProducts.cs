/*
 * Reads the scale department from the first DeviceSettings row. It then fetches that department's
 * non-self-service product groups and its top-level products from the local database, and returns
 * both lists in one response.
 */
using MediatR;

using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Data;


namespace Minoza.Scale.Shared.Components.Labeling;

public class GetProducts : IRequest<GetProductResponse>
{



}

public class GetProductResponse { 

    public List<Product> Products { get; set; }= new List<Product>();
    public List<ProductGroup> Groups { get; set; } = new List<ProductGroup>();
}


public class GetProductsHandler : IRequestHandler<GetProducts, GetProductResponse>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetProductsHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory; 
    }

    public async Task<GetProductResponse> Handle(GetProducts request, CancellationToken cancellationToken)
    {
        var con = await _dbConnectionFactory.GetLocalDbAsync();

        var settings = await con.Table<DeviceSettings>().FirstOrDefaultAsync();
        // These queries are only built here. They run against the database when awaited in the
        // response initializer below.
        var groups = con.Table<ProductGroup>().Where(i => i.DepartmentId == settings.ScaleDepartment && i.IsSelfServiceGroup == false);
        // ParentProductId == null keeps only top-level products. Their children are loaded by
        // GetProductDetails.
        var products = con.Table<Product>().Where(i => i.DepartmentId == settings.ScaleDepartment && i.ParentProductId == null);

        // Groups come back in ascending Order. Products have no OrderBy.
        return new GetProductResponse()
        {
            Groups = await groups.OrderBy(i=> i.Order).ToListAsync(),
            Products = await products.ToListAsync()
           };
    }
}
