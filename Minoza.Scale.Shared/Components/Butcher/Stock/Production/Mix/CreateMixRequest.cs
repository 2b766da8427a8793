/*
 * Turns one or more scanned stock pieces into a single new mixed piece. It reloads the sources
 * with their batch, breed and farmer data, and rejects the request unless every requested id
 * exists and is InStock or InStore. It then builds one new parent Batch that merges the sources'
 * origin details, adds the new Voorraad piece on that batch, and writes a VoorraadHerkomst row for
 * each source before marking the source Consumed. If the target is InStore, other InStore pieces
 * of the same product are marked Sold. Every change is saved by one SaveChangesAsync at the end,
 * so nothing is stored if an earlier step throws.
 */
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Mix;

// Produce a mix: a new piece from one or more source pieces.
// Provenance is preserved by a VoorraadHerkomst row per source; the
// sources are consumed.
public record CreateMixRequest(int ProductId, IReadOnlyList<int> SourceIds, decimal WeightKg, VoorraadStatus Target) : IRequest<Voorraad>;

public class CreateMixRequestHandler : IRequestHandler<CreateMixRequest, Voorraad>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public CreateMixRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Voorraad> Handle(CreateMixRequest request, CancellationToken cancellationToken)
    {
        // Both checks run before a connection is opened, so bad input never reaches the database.
        if (request.WeightKg <= 0m) throw new ArgumentOutOfRangeException("WeightKg", "Nothing on the scale");
        if (request.SourceIds.Count == 0) throw new ArgumentException("Scan eerst de stukken die erin gaan");

        using var con = _dbConnectionFactory.CreateButcherConnection();
        var now = DateTime.Now;

        // SingleAsync throws if no product has this id.
        var product = await con.Product.SingleAsync(i => i.Id == request.ProductId, cancellationToken);

        // Re-read the sources from the DB.
        var sources = await con.Voorrraad.Include(i => i.Batch).ThenInclude(i => i.Ras).Include(i => i.Batch).ThenInclude(i => i.Boeren)
            .Where(i => request.SourceIds.Contains(i.Id)).ToListAsync(cancellationToken);

        var unavailable = sources.Where(i => i.Status is not VoorraadStatus.InStock and not VoorraadStatus.InStore).ToList();
        // Duplicate ids are compared after Distinct, so [5, 5, 7] with both pieces found gives 2
        // == 2 and passes. An id with no row makes the counts differ and throws.
        if (sources.Count != request.SourceIds.Distinct().Count() || unavailable.Count > 0)
            throw new InvalidOperationException($"Niet meer op voorraad: {string.Join(", ", unavailable.Select(i => i.Id))}");

        // Provenance: the parent carries the union of the sources' animals.
        var batches = sources.Select(i => i.Batch).Where(i => i is not null).Distinct().ToList();
        // Combine trims values, drops blanks and keeps each value once in first-seen order: " NL",
        // "BE", "NL", null becomes "NL, BE". With no values it gives an empty string. Ras is kept
        // only when all batches share one, and DierSoortId comes from the first batch.
        var parent = new Batch
        {
            Datum = DateTime.Today,
            DierSoortId = batches.Select(i => i.DierSoortId).FirstOrDefault(),
            Ras = batches.Select(i => i.Ras).Distinct().Count() == 1 ? batches[0].Ras : null,
            LandGeboren = Combine(batches.Select(i => i.LandGeboren)),
            LandGemest = Combine(batches.Select(i => i.LandGemest)),
            LandGeslacht = Combine(batches.Select(i => i.LandGeslacht)),
            EgNummerSlachthuis = Combine(batches.Select(i => i.EgNummerSlachthuis)),
            EgNummerUitsnijderij = Combine(batches.Select(i => i.EgNummerUitsnijderij)),
            LandUitgebeend = Combine(batches.Select(i => string.IsNullOrWhiteSpace(i.LandUitgebeend) ? "NL" : i.LandUitgebeend)),
            RegistratieNummer = "Mengsel",
            Boeren = new List<BatchBoer>(),
        };
        // A farmer linked to several source batches is added to the parent only once.
        foreach (var boerId in batches.SelectMany(i => i.Boeren ?? new List<BatchBoer>()).Select(i => i.BoerId).Distinct())
            parent.Boeren.Add(new BatchBoer { Batch = parent, BoerId = boerId });
        con.Batch.Add(parent);

        var mix = new Voorraad
        {
            Batch = parent,
            Product = product,
            Gewicht = request.WeightKg,
            Status = request.Target,
            MutatieTijd = now,
            Tht = PieceShelfLife.For(product, sources),
        };
        con.Voorrraad.Add(mix);

        foreach (var source in sources)
        {
            // The source's own full weight is recorded, not its share of the mix weight.
            con.VoorraadHerkomst.Add(new VoorraadHerkomst { Voorraad = mix, BronVoorraadId = source.Id, Gewicht = source.Gewicht });
            source.Status = VoorraadStatus.Consumed;
            source.MutatieTijd = now;
        }

        // FIFO per product: a mix that lands on the meterkast supersedes
        // whatever was already there.
        if (request.Target == VoorraadStatus.InStore)
        {
            // Sources are left out by id because they are already being marked Consumed above.
            var others = await con.Voorrraad.Where(i => i.Status == VoorraadStatus.InStore && i.Product.Id == product.Id && !request.SourceIds.Contains(i.Id)).ToListAsync(cancellationToken);
            foreach (var other in others)
            {
                other.Status = VoorraadStatus.Sold;
                other.MutatieTijd = now;
            }
        }

        // All inserts and status changes are written here in a single call.
        await con.SaveChangesAsync(cancellationToken);
        return mix;
    }

    // Distinct non-empty values, comma-separated.
    private static string? Combine(IEnumerable<string?> values) =>
        string.Join(", ", values.Where(i => !string.IsNullOrWhiteSpace(i)).Select(i => i.Trim()).Distinct());
}
