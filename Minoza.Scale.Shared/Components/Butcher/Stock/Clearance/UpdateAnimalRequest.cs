/*
 * Records a cold carcass weight from a scanned barcode. It parses the barcode, gets the animal
 * from AnimalBatchResolver, and sets the cold weight. If the animal has no Id yet, it adds it as
 * new. It then saves and logs the weighing.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public class UpdateAnimalRequest(string barcode, decimal coldWeightGrams) : IRequest<Dier> {
    public string Barcode { get; } = barcode;
    public decimal ColdWeightGrams { get; } = coldWeightGrams;
}

public class UpdateAnimalRequestHandler(IDbConnectionFactory dbConnectionFactory, ILogger<UpdateAnimalRequestHandler> logger)
    : IRequestHandler<UpdateAnimalRequest, Dier> {

    public async Task<Dier> Handle(UpdateAnimalRequest request, CancellationToken cancellationToken) {
        if (!AnimalBarcode.TryParse(request.Barcode, out var code)) {
            throw new ArgumentException($"{request.Barcode} is not a carcass barcode", "request");
        }

        using var con = dbConnectionFactory.CreateButcherConnection();
        
        var animal = await AnimalBatchResolver.ResolveAsync(con, code, true);
        animal.GewichtKoud = request.ColdWeightGrams;
        // Id 0 marks an animal the resolver returned unsaved; adding it makes SaveChanges insert
        // it rather than ignore it.
        if (animal.Id == 0) {
            con.Dier.Add(animal);
        }
            
        await con.SaveChangesAsync(cancellationToken);
        
        // The log runs after SaveChanges, so a newly inserted batch already carries its generated
        // Id here.
        logger.LogInformation("Animal {Number} of {Date:d} in batch {BatchId} weighed cold: {Weight} g", 
            animal.Nummer, code.SlaughterDate, animal.Batch.Id, animal.GewichtKoud);

        return animal;
    }
}
