/*
 * Saves a hand-entered animal. It checks the number, then finds or creates that day's batch for
 * the animal type that has no supplier, and links the farmer to it. It then finds or creates the
 * animal by batch and number and updates it. One SaveChanges at the end inserts any new batch,
 * link and animal together, and the saved animal is returned.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public record SaveManualAnimalRequest(ManualAnimal Animal) : IRequest<Dier>;

public class SaveManualAnimalRequestHandler(IDbConnectionFactory dbConnectionFactory)
    : IRequestHandler<SaveManualAnimalRequest, Dier> {

    public async Task<Dier> Handle(SaveManualAnimalRequest request, CancellationToken cancellationToken) {
        var input = request.Animal;

        if (input.Number <= 0) {
            throw new ArgumentException("Vul het volgnummer van het dier in");
        }

        using var con = dbConnectionFactory.CreateButcherConnection();

        // The half-open range [date, nextDay) matches any batch time on the slaughter day: 14:30
        // that day is included, and 00:00 the next day is not.
        var date = input.SlaughterDate.Date;
        var nextDay = date.AddDays(1);

        var farmer = await con.Boer.SingleAsync(i => i.Id == input.FarmerId, cancellationToken);
        var animalType = await con.DierSoorten.SingleAsync(i => i.Id == input.AnimalTypeId, cancellationToken);

        // Taking the lowest Id makes repeated saves pick the same batch when several match. Boeren
        // is loaded so the link check below sees existing farmers. BreedId is used only when a
        // batch is created, and an existing batch keeps its breed.
        var batch = await con.Batch
            .Include(i => i.Boeren)
            .Include(i => i.Ras)
            .Where(i => i.DierSoortId == animalType.Id
                        && i.Datum >= date && i.Datum < nextDay
                        && i.Leveracier == null)
            .OrderBy(i => i.Id)
            .FirstOrDefaultAsync(cancellationToken);

        if (batch == null) {
            batch = new Batch {
                Datum = date,
                DierSoort = animalType,
                Ras = input.BreedId == null
                    ? null
                    : await con.Ras.SingleAsync(i => i.Id == input.BreedId.Value, cancellationToken),
                Boeren = [],
                LandGeboren = "NL",
                LandGemest = "NL",
                LandGeslacht = LocalSlaughterhouse.Country,
                EgNummerSlachthuis = LocalSlaughterhouse.EgNumber,
            };
            con.Batch.Add(batch);
        }

        // Skips adding a farmer who is already linked, so saving the same animal twice adds no
        // second link.
        if (!batch.Boeren.Any(i => i.BoerId == farmer.Id)) {
            var batchFarmer = new BatchBoer {
                Batch = batch,
                Boer = farmer
            };
            batch.Boeren.Add(batchFarmer);
            con.BatchBoer.Add(batchFarmer);
        }

        // A new batch still has Id 0 before saving and cannot hold animals, so the lookup is
        // skipped.
        var animal = batch.Id == 0
            ? null
            : await con.Dier.FirstOrDefaultAsync(i => i.Batch.Id == batch.Id && i.Nummer == input.Number,
                cancellationToken);

        if (animal == null) {
            animal = new Dier {
                Batch = batch,
                Nummer = input.Number
            };
            con.Dier.Add(animal);
        }

        animal.Boer = farmer;

        // A blank life number keeps the stored one instead of clearing it.
        animal.DierNummer = string.IsNullOrWhiteSpace(input.LifeNumber) ? animal.DierNummer : input.LifeNumber.Trim();

        // Weights of zero or less leave the stored weight unchanged, so an empty field does not
        // erase an earlier weighing.
        if (input.WarmWeightGrams > 0) {
            animal.GewichtWarm = input.WarmWeightGrams;
        }

        if (input.ColdWeightGrams > 0) {
            animal.GewichtKoud = input.ColdWeightGrams;
        }

        await con.SaveChangesAsync(cancellationToken);

        return animal;
    }
}
