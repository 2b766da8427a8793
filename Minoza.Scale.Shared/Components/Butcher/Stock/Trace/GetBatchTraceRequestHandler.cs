/*
 * Builds a trace of one batch for a MediatR request. It loads the batch with its species, breed,
 * supplier and farmers, then the batch's animals and stock pieces, then the mix links where those
 * pieces are a source or a result, then the non-deleted packing slip lines tied to the batch or
 * its pieces, and finally their slip headers. All reads share one connection without change
 * tracking, and later queries filter on ids gathered by earlier ones, so the order of the queries
 * matters. Counter periods, mixes and slip uses are derived in memory and assembled into a
 * BatchTrace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Trace;

public class GetBatchTraceRequestHandler: IRequestHandler<GetBatchTraceRequest, BatchTrace>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetBatchTraceRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<BatchTrace> Handle(GetBatchTraceRequest request, CancellationToken cancellationToken)
    {
        var id = request.BatchId;

        using var db = _dbConnectionFactory.CreateButcherConnection();


        // SingleAsync throws when no batch has this id, so a missing batch fails the request
        // before any other query runs.
        var batch = await db.Batch
            .AsNoTracking()
            .Include(i => i.DierSoort)
            .Include(i => i.Ras)
            .Include(i => i.Leveracier)
            .Include(i => i.Boeren)
            .ThenInclude(i => i.Boer)
            .SingleAsync(i => i.Id == id, cancellationToken);

        var animals = await db.Dier
            .AsNoTracking()
            .Include(i => i.Boer)
            .Where(i => i.Batch.Id == id)
            .OrderBy(i => i.Nummer)
            .ToListAsync(cancellationToken);

        var pieces = await db.Voorrraad
            .AsNoTracking()
            .Include(i => i.Product)
            .Include(i => i.Dier)
            .Include(i => i.BronVoorraad)
            .Include(i => i.LeveringRegel)
            .ThenInclude(i => i.Levering)
            .Where(i => i.Batch.Id == id)
            .OrderBy(i => i.Id)
            .ToListAsync(cancellationToken);

        // The mix and slip queries below filter on these ids; when the batch has no pieces,
        // Contains matches nothing and only slip lines with the batch id remain.
        var pieceIds = pieces.Select(i => i.Id).ToList();

        var mixLinks = await db.VoorraadHerkomst
            .AsNoTracking()
            .Include(i => i.Voorraad)
            .ThenInclude(i => i.Product)
            .Include(i => i.Voorraad)
            .ThenInclude(i => i.Batch)
            .Include(i => i.BronVoorraad)
            .ThenInclude(i => i.Product)
            .Include(i => i.BronVoorraad)
            .ThenInclude(i => i.Batch)
            .Where(l => pieceIds.Contains(l.BronVoorraadId) || pieceIds.Contains(l.VoorraadId))
            .ToListAsync(cancellationToken);

        // Only available or slip-sold pieces get a period. The start is the source piece's
        // mutation time, else the source time of the first mix link that produced this piece. The
        // end is set only for pieces sold on a slip. Example: a sold piece cut from a source
        // mutated at 08:00, itself mutated at 14:00, gives In 08:00 and Out 14:00.
        IEnumerable<CounterPeriod> periods = pieces
            .Where(i => i.Status is VoorraadStatus.BeschikBaar or VoorraadStatus.VerkochtPakbon)
            .Select(piece => new CounterPeriod(
                piece,
                piece.BronVoorraad?.MutatieTijd ?? mixLinks
                            .Where(l => l.VoorraadId == piece.Id)
                            .Select(l => (DateTime?)l.BronVoorraad.MutatieTijd)
                            .FirstOrDefault(),
                piece.Status == VoorraadStatus.VerkochtPakbon ? piece.MutatieTijd : null));

        // Periods without a start sort by their end; with neither, the null key sorts before any
        // date.
        var counterPeriods = periods.OrderBy(i => i.In ?? i.Out).ToList();

        var slips = await db.PakbonRegel
            .AsNoTracking()
            .Include(i => i.Product)
            .Include(i => i.VoorrraadRegel)
            .Where(i => i.DeletedOn == null)
            .Where(i => i.BatchId == id || (i.VoorrraadRegel != null && pieceIds.Contains(i.VoorrraadRegel.Id)))
            .ToListAsync(cancellationToken);

        // Distinct so each slip header is loaded once even when it has several matching lines.
        var slipIds = slips.Select(i => i.PakbonId).Distinct().ToList();

        var packingSlips = await db.Pakbon
            .AsNoTracking()
            .Include(i => i.Klant)
            .Where(i => slipIds.Contains(i.Id))
            .ToListAsync(cancellationToken);

        // Mixes pair links where a batch piece was the source; MixSources lists sources of links
        // that produced a batch piece. Each slip line is matched to its header with Single, and
        // the flag records whether the line points at a specific stock piece.
        return new BatchTrace
        {
            Batch = batch,
            Animals = animals,
            Pieces = pieces,
            CounterPeriods = counterPeriods,
            Mixes = mixLinks
                .Where(l => pieceIds.Contains(l.BronVoorraadId))
                .Select(l => new MixUse(l.BronVoorraad, l.Voorraad))
                .ToList(),
            MixSources = mixLinks
                .Where(l => pieceIds.Contains(l.VoorraadId))
                .Select(l => l.BronVoorraad)
                .ToList(),
            PackingSlips = slips
                .Select(r => new PackingSlipUse(packingSlips.Single(s => s.Id == r.PakbonId), r,  r.VoorrraadRegel != null))
                .OrderBy(i => i.PackingSlip.Datum)
                .ToList()
        };
    }
}
