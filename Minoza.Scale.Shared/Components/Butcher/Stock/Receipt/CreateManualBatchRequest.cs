/*
 * Records a manual goods receipt. It checks the supplier batch number, then either reuses the
 * supplier's existing batch with that number or creates a new batch from the form data. It then
 * adds a delivery with one line linked to that batch and product. All changes are saved in one
 * SaveChangesAsync call on a connection made for this request, and the id of the new delivery line
 * is returned.
 */
using MediatR;
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public class ManualBatch
{
    public int SupplierId { get; set; }

    public string SupplierBatchNumber { get; set; } = string.Empty;

    public DateTime SlaughterDate { get; set; } = DateTime.Today;

    public int AnimalTypeId { get; set; }

    public string CountryBorn { get; set; } = "NL";
    public string CountryRaised { get; set; } = "NL";
    public string CountrySlaughtered { get; set; } = "NL";
    public string SlaughterhouseEgNumber { get; set; } = string.Empty;

    public string CountryCut { get; set; } = "NL";
    public string CuttingPlantEgNumber { get; set; } = string.Empty;

    public int ProductId { get; set; }
}

public record CreateManualBatchRequest(ManualBatch Batch) : IRequest<int>;

public class CreateManualBatchRequestHandler : IRequestHandler<CreateManualBatchRequest, int>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public CreateManualBatchRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<int> Handle(CreateManualBatchRequest request, CancellationToken cancellationToken)
    {
        var input = request.Batch;
        var batchNumber = input.SupplierBatchNumber.Trim();
        // A number made only of whitespace trims to empty and is rejected before any database
        // work.
        if (batchNumber.Length == 0)
        {
            throw new ArgumentException("Vul het batchnummer van de leverancier in");
        }

        using var con = _dbConnectionFactory.CreateButcherConnection();

        // SingleAsync throws when the supplier or product id matches no row, so unknown ids stop
        // the request before anything is added.
        var supplier = await con.Leveranciers.SingleAsync(i => i.Id == input.SupplierId, cancellationToken);
        var product = await con.Product.SingleAsync(i => i.Id == input.ProductId, cancellationToken);

        // Batches are matched on supplier and trimmed external number. When a match exists, the
        // form's slaughter date, animal type, countries and EG numbers are ignored.
        var batch = await con.Batch.FirstOrDefaultAsync(
            i => i.Leveracier.Id == supplier.Id && i.ExternBatchNummer == batchNumber, cancellationToken);

        if (batch == null)
        {
            batch = new Batch
            {
                Datum = input.SlaughterDate.Date,
                ExternBatchNummer = batchNumber,
                Leveracier = supplier,
                DierSoortId = input.AnimalTypeId,
                LandGeboren = input.CountryBorn,
                LandGemest = input.CountryRaised,
                LandGeslacht = input.CountrySlaughtered,
                EgNummerSlachthuis = input.SlaughterhouseEgNumber.Trim(),
                LandUitgebeend = input.CountryCut,
                EgNummerUitsnijderij = input.CuttingPlantEgNumber.Trim(),
                Boeren = new List<BatchBoer>()
            };
            con.Batch.Add(batch);
        }

        // The line always has quantity 1 and takes its description from the product name.
        var line = new LeveringRegel
        {
            Omschrijving = product.Naam,
            PartijNummer = batchNumber,
            Batch = batch,
            Product = product,
            Aantal = 1
        };

        // The packing slip number holds the current time only to the minute, so two manual
        // receipts saved in the same minute get the same number.
        con.Leveringen.Add(new Levering
        {
            Leverancier = supplier,
            PakbonNummer = $"Handmatig {DateTime.Now:dd-MM HH:mm}",
            Datum = DateTime.Today,
            AangemaaktOp = DateTime.Now,
            Regels = new List<LeveringRegel> { line }
        });

        await con.SaveChangesAsync(cancellationToken);

        // The id is read only after the save because it is filled in when the row is stored.
        return line.Id;
    }
}
