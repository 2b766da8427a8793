/*
 * Answers a GetProducts request through MediatR by reading the local database for one department.
 * It returns that department's self-service groups, sorted by Order, and its active products. Both
 * queries filter on the department id, and both lists come back together in one
 * GetProductResponse.
 */
using MediatR;
using System.Linq.Expressions;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.SelfService;


public record GetProducts(int Department) : IRequest<GetProductResponse>;

public class GetProductResponse
{
    
        public List<Product> Products { get; set; } = new List<Product>();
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
        
           var db = await _dbConnectionFactory.GetLocalDbAsync();
        var groupsQuery = db.Table<ProductGroup>();
        var productsQuery = db.Table<Product>();
        
        // Groups are kept only if they are flagged as self-service. Products are filtered on
        // IsActive alone and are not matched against these groups.
        groupsQuery = groupsQuery.Where(i => i.DepartmentId == request.Department 
                                            && i.IsSelfServiceGroup == true);
        productsQuery = productsQuery.Where(i =>
            i.DepartmentId == request.Department && i.IsActive == true)
            ;
        
       
        
        // The groups query completes before the products query starts, because each await finishes
        // in turn.
        return new GetProductResponse()
        {
            Groups = await groupsQuery.OrderBy(i => i.Order).ToListAsync(),
            Products = await productsQuery.ToListAsync()
        };

    }
    
}
