using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class GetStockByProductRequestHandler(IDbConnectionFactory dbConnectionFactory)
    : IRequestHandler<GetStockByProductRequest, Batch[]>
{
    /// <summary>
    /// How many batches to return per product. These are used for
    /// the "batch-select" dropdown next to each packingslip product.
    /// </summary>
    private const int MaxBatches = 3;

    /// <summary>
    /// Maps a Product's first ProductGroepProduct.ProductgroepId
    /// to the Batch.DierSoortId used at delivery time.
    /// Products without a mapped group return no animal type, so
    /// the handler skips the extra query.
    /// </summary>
    private static int? AnimalTypeOf(Product product)
    {
        var productGroupId = product.ProductGroepen?.FirstOrDefault()?.ProductgroepId;
        return productGroupId switch
        {
            1 or 5 or 6 => 1,
            2 => 3,
            7 => 4,
            4 => 2,
            _                  => null
        };
    }

    public async Task<Batch[]> Handle(
        GetStockByProductRequest request,
        CancellationToken cancellationToken)
    {
        await using var con = dbConnectionFactory.CreateButcherConnection();

        // Primary query: batches holding stock of this exact product
        // whose stock status is 0 or 3, ordered by batch delivery date.
        var batches = await con.Batch
            .Include(i => i.Ras)
            .Include(i => i.Leveracier)
            .Where(b => con.Voorrraad.Any(v =>
                v.Batch.Id == b.Id &&
                v.Product.Id == request.Product.Id &&
                (v.Status == Voorraad.StatusVoorraadValues.Available ||
                 v.Status == Voorraad.StatusVoorraadValues.PartiallyFilled)))
            .OrderByDescending(b => b.Datum)
            .Take(MaxBatches)
            .ToListAsync(cancellationToken);

        // Already filled enough — primary list is full, no need to
        // hit the DB a second time.
        if (batches.Count >= MaxBatches)
        {
            return batches.ToArray();
        }

        // Need more from the same animal type. Only kick in when we
        // have a known mapping. Exclude IDs we already got from the
        // primary query so we never return the same Batch twice.
        var animalType = AnimalTypeOf(request.Product);
        if (animalType == null)
        {
            return batches.ToArray();
        }

        var knownIds = batches.Select(b => b.Id).ToList();
        var more = await con.Batch
            .Include(i => i.Ras)
            .Include(i => i.Leveracier)
            .Where(b =>
                b.DierSoortId == animalType &&
                !knownIds.Contains(b.Id))
            .OrderByDescending(b => b.Datum)
            .Take(MaxBatches - batches.Count)
            .ToListAsync(cancellationToken);

        return batches.Concat(more).ToArray();
    }
}
