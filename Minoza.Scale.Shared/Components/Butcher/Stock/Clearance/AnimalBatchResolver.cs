/*
 * Finds or builds the animal record for a parsed carcass barcode by matching the animal number
 * within the calendar day of slaughter. When no animal matches, it picks a batch from that day in
 * a fixed order: first one linked to the barcode's farmer, then one of the barcode animal type,
 * and otherwise a new batch. In the last two cases it links the farmer to that batch, creating the
 * farmer if needed. New batch, farmer and link entities are added to the context only when create
 * is true. The returned new animal is never added, and nothing is saved here.
 */
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public static class AnimalBatchResolver
{
    public static async Task<Dier?> ResolveAsync(
        MySqlContext con,
        AnimalBarcode code,
        bool create)
    {
        // The half-open window [date, nextDay) covers every time on the slaughter day: a batch
        // dated 14:30 that day matches, while midnight of the next day does not.
        var date = code.SlaughterDate.Date;
        var nextDay = date.AddDays(1);

        var existingAnimals = await con.Dier
            .Include(i => i.Boer)
            .Include(i => i.Batch)
            .ThenInclude(i => i.Boeren)
            .ThenInclude(i => i.Boer)
            .Include(i => i.Batch)
            .ThenInclude(i => i.Ras)
            .Include(i => i.Batch)
            .ThenInclude(i => i.DierSoort)
            .Where(i => i.Nummer == code.AnimalNumber && i.Batch.Datum >= date && i.Batch.Datum < nextDay)
            .ToListAsync();

        // If one day holds several animals with the same number, this prefers the animal whose own
        // farmer, or one of whose batch farmers, has the barcode's farmer id. If none does, it
        // falls back to the first row.
        var existingAnimal = existingAnimals.Count > 1
            ? existingAnimals.FirstOrDefault(i => i.Boer?.ExternalId == code.FarmerExternalId ||
                                                  i.Batch.Boeren.Any(b => b.Boer?.ExternalId ==
                                                      code.FarmerExternalId)) ??
              existingAnimals.First()
            : existingAnimals.FirstOrDefault();

        if (existingAnimal != null)
            return existingAnimal;

        var farmer = await con.Boer
            .FirstOrDefaultAsync(i => i.ExternalId == code.FarmerExternalId);

        var batches = await con.Batch
            .Include(i => i.Boeren)
            .ThenInclude(i => i.Boer)
            .Include(i => i.Ras)
            .Include(i => i.DierSoort)
            .Where(i => i.Datum >= date && i.Datum < nextDay)
            .ToListAsync();

        // A batch belongs to the farmer if any of its farmer links carries the barcode's external
        // id.
        var batch = batches.FirstOrDefault(i =>
            i.Boeren.Any(b => b.Boer?.ExternalId == code.FarmerExternalId));

        // A farmer link is added only when no batch is linked to this farmer. The batch is then
        // one of the barcode animal type, or a new one.
        if (batch == null)
        {
            var animalType = await FindBarcodeAnimalTypeAsync(con);
            batch = batches.FirstOrDefault(i => i.DierSoortId == animalType?.Id);

            if (batch == null)
            {
                // A new batch takes the breed row with id 1 (null if it is absent), country code
                // "NL" for birth and fattening, and the local slaughterhouse's country and EG
                // number.
                batch = new Batch
                {
                    Datum = date,
                    DierSoort = animalType,
                    Ras = await con.Ras.FirstOrDefaultAsync(i => i.Id == 1),
                    Boeren = [],
                    LandGeboren = "NL",
                    LandGemest = "NL",
                    LandGeslacht = LocalSlaughterhouse.Country,
                    EgNummerSlachthuis = LocalSlaughterhouse.EgNumber
                };

                // With create false, the new batch, farmer and link are built in memory but not
                // added to their sets.
                if (create)
                    con.Batch.Add(batch);
            }

            if (farmer == null)
            {
                farmer = new Boer
                {
                    ExternalId = code.FarmerExternalId,
                    Naam = $"Boer {code.FarmerExternalId}"
                };

                if (create)
                    con.Boer.Add(farmer);
            }

            var batchFarmer = new BatchBoer
            {
                Batch = batch,
                Boer = farmer
            };

            (batch.Boeren ??= []).Add(batchFarmer);

            if (create)
                con.BatchBoer.Add(batchFarmer);
        }

        // The new animal carries the warm weight from the barcode. The returned object is not
        // added to the context.
        return new Dier
        {
            Batch = batch,
            Boer = farmer,
            Nummer = code.AnimalNumber,
            GewichtWarm = code.WarmWeightGrams
        };
    }

    /// <summary>
    /// Loads all animal types and picks, in memory, the first whose name contains "lam" or "schaap"
    /// in any case. Otherwise it picks the type with id 1, or null if neither exists.
    /// </summary>
    private static async Task<DierSoort?> FindBarcodeAnimalTypeAsync(MySqlContext con)
    {
        var types = await con.DierSoorten.ToListAsync();

        return types.FirstOrDefault(i =>
                   i.Naam?.Contains("lam", StringComparison.OrdinalIgnoreCase) == true ||
                   i.Naam?.Contains("schaap", StringComparison.OrdinalIgnoreCase) == true) ??
               types.FirstOrDefault(i => i.Id == 1);
    }
}
