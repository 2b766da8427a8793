/*
 * Defines a parameterless GetBatches request, a response holding batch and animal-type arrays, and
 * a handler that fills both. The handler loads open batches with their Boeren and each Boer, plus
 * Leveracier and DierSoort, sorted by Datum from oldest to newest. It then loads all animal types.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Secundair;

public class GetBatches : IRequest<GetBatchResponse>
{
    public GetBatches()
    {
    }
}

public class GetBatchResponse
{
    public Batch[] Batches { get; set; }
    public DierSoort[] DierSoorten { get; set; }

}

public class GetBatchesHandler : IRequestHandler<GetBatches, GetBatchResponse>
{

    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetBatchesHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<GetBatchResponse> Handle(GetBatches request, CancellationToken cancellationToken)
    {
        using (var con = _dbConnectionFactory.CreateButcherConnection())
        {
            // The two queries are awaited in turn on the same context, because an EF Core context
            // runs only one operation at a time.
            return new GetBatchResponse()
            {
                Batches = await con.Batch.Include(i => i.Boeren).ThenInclude(i => i.Boer)
                .Include(i => i.Leveracier)
                .Include(i => i.DierSoort)
                .Where(i => i.IsClosed != true)
                .OrderBy(i => i.Datum)
                .ToArrayAsync(), 
                DierSoorten = await con.DierSoorten.ToArrayAsync()
            };
        }
    }
}
