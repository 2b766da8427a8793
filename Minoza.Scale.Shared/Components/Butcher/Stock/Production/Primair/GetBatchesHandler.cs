/*
 * Answers a GetBatches request with every batch not marked closed, each with its Leveracier and
 * DierSoort, sorted by Datum with the oldest first. The complete DierSoorten table is returned
 * alongside. Both queries run one after the other on one butcher connection, which is disposed
 * when Handle returns.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Primair;

public class GetBatchesHandler : IRequestHandler<GetBatches, GetBatchResponse>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetBatchesHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<GetBatchResponse> Handle(GetBatches request, CancellationToken cancellationToken)
    {
        using var con = _dbConnectionFactory.CreateButcherConnection();

        var batches = await con.Batch.Include(i => i.Leveracier).Include(i => i.DierSoort)
            .Where(i => i.IsClosed != true).OrderBy(i => i.Datum)
            .ToArrayAsync();

        // Animal types are not filtered to those used by the batches.
        var dierSoorten = await con.DierSoorten
            .ToArrayAsync();

        return new GetBatchResponse()
        {
            Batches = batches,
            DierSoorten = dierSoorten
        };
    }
}
