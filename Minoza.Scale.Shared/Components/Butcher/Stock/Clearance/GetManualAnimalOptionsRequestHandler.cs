/*
 * Loads the choices for the manual animal entry form: animal types and breeds sorted by name, and
 * all farmers sorted with the most recent deliverers first. Recency comes from batch-farmer links
 * whose batch date falls in the last six months, reduced to each farmer's latest batch date;
 * everyone else follows alphabetically.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public class GetManualAnimalOptionsRequestHandler(IDbConnectionFactory dbConnectionFactory) 
    : IRequestHandler<GetManualAnimalOptionsRequest, ManualAnimalOptions> {

    public async Task<ManualAnimalOptions> Handle(GetManualAnimalOptionsRequest request, CancellationToken cancellationToken) {
        using var con = dbConnectionFactory.CreateButcherConnection();

        // Midnight today minus six months; AddMonths clamps to the month's last day when the
        // target month is shorter.
        var since = DateTime.Today.AddMonths(-6);
        var recentFarmerIds = await con.BatchBoer
            .Where(i => i.Batch.Datum >= since)
            .GroupBy(i => i.BoerId)
            .Select(g => new { FarmerId = g.Key, Last = g.Max(i => i.Batch.Datum) })
            .ToListAsync(cancellationToken);

        var farmers = await con.Boer
            .AsNoTracking()
            .ToListAsync(cancellationToken);

        var options = new ManualAnimalOptions();

        options.AnimalTypes = await con.DierSoorten
            .AsNoTracking()
            .OrderBy(i => i.Naam)
            .ToListAsync(cancellationToken);

        options.Breeds = await con.Ras
            .AsNoTracking()
            .OrderBy(i => i.Naam)
            .ToListAsync(cancellationToken);

        // Farmers with no recent link get DateTime.MinValue, which puts them after every recent
        // farmer, and ties on date fall back to name.
        options.Farmers = farmers
            .OrderByDescending(f => recentFarmerIds
                .FirstOrDefault(r => r.FarmerId == f.Id)?.Last ?? DateTime.MinValue)
            .ThenBy(f => f.Naam)
            .ToList();

        return options;
    }
}
