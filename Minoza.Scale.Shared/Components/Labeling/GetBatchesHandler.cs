/*
 * Finds the single batch to print for a product PLU by querying the butcher database through a
 * connection from the factory. Batches whose stock for that PLU is in the counter come first. If
 * there are none, it falls back to the most recent batch for that PLU from the last fourteen days.
 */
using MediatR;
using System;
using System.Linq;
using System.Threading.Tasks;
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;
using MySqlConnector;
using SixLabors.ImageSharp;
using DateTime = System.DateTime;
using Minoza.Scale.Data;
using Slagerij.Core.Data.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Minoza.Scale.Shared.Components.Labeling
{
    public class GetBatchesHandler : IRequestHandler<GetBatches,GetBatchesResponse>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;


        public GetBatchesHandler(IDbConnectionFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory; 
        }

        public async Task<GetBatchesResponse> Handle(GetBatches request, CancellationToken cancellationToken)
        {
            // The using declaration disposes the connection when Handle returns, after both
            // queries have been materialised into lists.
            using var con = _dbConnectionFactory.CreateButcherConnection();

            // Oldest counter batch: a batch qualifies when any stock row links it to a product
            // whose StoreWorldNumber equals the PLU and has status InToonbank. Ras and Leveracier
            // are loaded with it, and ordering by Datum then Take(1) yields at most one batch.
            var counterBatches = await con.Batch.Include(i=>i.Ras).Include(i => i.Leveracier).Where(b =>con.Voorrraad.Any(v=>v.Batch.Id == b.Id && v.Product.StoreWorldNumber == request.Plu && v.Status == VoorraadStatus.InToonbank)).OrderBy(b=>b.Datum).Take(1).ToListAsync(cancellationToken);



            if (counterBatches.Count > 0) {
                return new GetBatchesResponse() { Batches = counterBatches };
            }

            // The cutoff is midnight fourteen days back, and the comparison is strict. For
            // example, run on the 20th, the cutoff is midnight on the 6th, so a batch dated
            // exactly that midnight is excluded.
            var oldestDate = DateTime.Now.Date.AddDays(-14);

            // Fallback ignores stock status but requires the date window, and takes the newest;
            // the list may be empty.
            var recentBatches =await con.Batch.Include(i => i.Ras).Include(i => i.Leveracier).Where(b => b.Datum > oldestDate && con.Voorrraad.Any(v => v.Batch.Id == b.Id && v.Product.StoreWorldNumber == request.Plu)).OrderByDescending(b => b.Datum).Take(1).ToListAsync(cancellationToken);
            return new GetBatchesResponse() { Batches = recentBatches };
        }


    }
}
