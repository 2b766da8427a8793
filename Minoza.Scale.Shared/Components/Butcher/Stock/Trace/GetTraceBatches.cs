/*
 * Provides MediatR queries for tracing butcher batches, plus the types that hold a batch's trace.
 * One handler lists recent batches together with their species and supplier. The other turns a
 * scanned piece barcode into the id of that piece's batch. Each handler opens its own butcher
 * database context per request and disposes it when the query finishes.
 */
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Trace;

/// <summary>
/// Days defaults to 90, so a request created without arguments covers roughly the last three
/// months.
/// </summary>
public record GetTraceBatchesRequest(int Days = 90) :
    IRequest<List<Batch>>;

public class GetTraceBatchesRequestHandler :
    IRequestHandler<GetTraceBatchesRequest, List<Batch>>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetTraceBatchesRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<List<Batch>> Handle(GetTraceBatchesRequest request, CancellationToken cancellationToken)
    {
        await using MySqlContext con = _dbConnectionFactory.CreateButcherConnection();

        // The cutoff is midnight today minus Days and the filter is inclusive, so Days = 0 still
        // returns batches dated today.
        DateTime since = DateTime.Today.AddDays(-request.Days);
        // The rows are read-only, so change tracking is skipped. Ordering by Id after Datum keeps
        // the order of batches that share a date stable between calls.
        return await con.Batch
            .AsNoTracking()
            .Include(i => i.DierSoort)
            .Include(i => i.Leveracier)
            .Where(i => i.Datum >= since)
            .OrderByDescending(i => i.Datum)
            .ThenByDescending(i => i.Id)
            .ToListAsync(cancellationToken);
    }
}

public record GetBatchIdOfPieceRequest(string Barcode) :
    IRequest<int?>;

public class GetBatchIdOfPieceRequestHandler :
    IRequestHandler<GetBatchIdOfPieceRequest, int?>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetBatchIdOfPieceRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<int?> Handle(GetBatchIdOfPieceRequest request, CancellationToken cancellationToken)
    {
        // Only barcodes of exactly ten characters are accepted; for example, "0000001234" passes
        // and later parses to stock id 1234.
        if (request.Barcode.Length != 10) return null;

        // Ten-digit values above int.MaxValue, such as "9999999999", fail to parse, so the handler
        // returns null without querying the database.
        if (!int.TryParse(request.Barcode, out var id)) return null;

        await using MySqlContext con = _dbConnectionFactory.CreateButcherConnection();

        // Casting to int? makes an unknown stock id come back as null instead of 0.
        return await con.Voorrraad
            .Where(i => i.Id == id)
            .Select(i => (int?)i.Batch.Id)
            .FirstOrDefaultAsync(cancellationToken);
    }
}

/// <summary>
/// Gathers everything linked to one batch: its animals, its pieces, their counter periods, mixes
/// and mix sources, and the packing slips they appear on.
/// </summary>
public class BatchTrace
{
    public Batch Batch { get; set; } = null!;
    public List<Dier> Animals { get; set; } = new();
    public List<Voorraad> Pieces { get; set; } = new();
    public List<CounterPeriod> CounterPeriods { get; set; } = new();
    public List<MixUse> Mixes { get; set; } = new();
    public List<Voorraad> MixSources { get; set; } = new();
    public List<PackingSlipUse> PackingSlips { get; set; } = new();
}

/// <summary>
/// In and Out are nullable, so a period can lack either time.
/// </summary>
public record CounterPeriod(Voorraad Piece, DateTime? In, DateTime? Out);

/// <summary>
/// Links a source piece to the mix piece it went into.
/// </summary>
public record MixUse(Voorraad Source, Voorraad Mix);

/// <summary>
/// ByPiece records whether the packing slip row refers to this specific piece.
/// </summary>
public record PackingSlipUse(Pakbon PackingSlip, PakbonRegel Row, bool ByPiece);
