/*
 * Loads deliveries from the last 14 days that are not yet marked received, together with their
 * supplier, lines, products and batch species, and reports how much of each line is already in
 * stock. It first queries the deliveries and then collects their line ids. A grouped stock query
 * uses those ids to total weight and count pieces per line. Both results are merged in memory into
 * ReceiptDelivery and ReceiptLine objects.
 */
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public class GetOpenDeliveriesRequestHandler(IDbConnectionFactory dbConnectionFactory)
    : IRequestHandler<GetOpenDeliveriesRequest, List<ReceiptDelivery>>
{
    private readonly IDbConnectionFactory _dbConnectionFactory = dbConnectionFactory;

    public async Task<List<ReceiptDelivery>> Handle(
        GetOpenDeliveriesRequest request,
        CancellationToken cancellationToken)
    {
        await using var context = _dbConnectionFactory.CreateButcherConnection();

        // DateTime.Today is local midnight, so if today is the 20th, deliveries dated from the 6th
        // at 00:00 onward are included.
        var since = DateTime.Today.AddDays(-14);

        var deliveries = await context.Leveringen
            .AsNoTracking()
            .Include(i => i.Leverancier)
            .Include(i => i.Regels)
            .ThenInclude(i => i.Product)
            .Include(i => i.Regels)
            .ThenInclude(i => i.Batch)
            .ThenInclude(i => i.DierSoort)
            .Where(d => !d.IsOntvangen && d.Datum >= since)
            .OrderBy(d => d.Datum)
            .ThenBy(d => d.Id)
            .ToListAsync(cancellationToken);

        // With no open deliveries this list is empty, so the stock query below matches nothing and
        // an empty list is returned.
        var lineIds = deliveries
            .SelectMany(d => d.Regels)
            .Select(r => r.Id)
            .ToList();

        // Pieces already received per line
        var received = await context.Voorrraad
            .Where(v => v.LeveringRegelId != null && lineIds.Contains(v.LeveringRegelId.Value))
            .GroupBy(v => v.LeveringRegelId!.Value)
            .Select(g => new
            {
                LineId = g.Key,
                Weight = g.Sum(v => v.Gewicht),
                Pieces = g.Count()
            })
            .ToListAsync(cancellationToken);

        // Deliveries keep the date-then-Id order from the query, and each delivery's lines are
        // ordered by Id.
        return deliveries.Select(d => new ReceiptDelivery
        {
            Delivery = d,
            Lines = d.Regels
                .OrderBy(r => r.Id)
                .Select(r =>
                {
                    // A line with no stock rows has no group, so it gets 0 weight and 0 pieces.
                    var receivedForLine = received.FirstOrDefault(x => x.LineId == r.Id);

                    return new ReceiptLine
                    {
                        Line = r,
                        ReceivedWeight = receivedForLine?.Weight ?? 0m,
                        ReceivedPieces = receivedForLine?.Pieces ?? 0
                    };
                }).ToList()
        }).ToList();
    }
}
