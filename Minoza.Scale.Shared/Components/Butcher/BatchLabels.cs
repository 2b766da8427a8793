/*
 * Turns a Batch into the BatchData of one stock item and product, adding this shop's own EG
 * number. GetOwnEgNumberAsync loads that number from the company data on first use and keeps it in
 * a static field for the rest of the process.
 */
using Minoza.Scale.Core;
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher;

public static class BatchLabels
{
    private const string OurCountry = "NL";

    private static string? _ownEgNumber;

    public static BatchData Create(Batch batch, int voorraadId, int productId, string ownEgNumber)
    {
        // The slaughter date is written as two-digit day, month and year, and the farmer is the
        // first linked one or null. The cutting country falls back to NL when blank, and the link
        // ends in the batch number and productId.
        return new BatchData
        {
            VoorraadId = voorraadId,
            BatchNumber = batch.VerzamelBatctNummer,
            ExternBatchNummer = batch.ExternBatchNummer,
            SlachtDatum = batch.Datum.ToString("dd-MM-yy"),
            Ras = batch.Ras?.Naam,
            Leverancier = batch.Leveracier?.Naam,
            Boer = batch.Boeren?.FirstOrDefault()?.Boer?.Naam,
            EGSlachterij = batch.EgNummerSlachthuis,
            EGUitnsijderij = batch.EgNummerUitsnijderij,
            EGSlagerij = ownEgNumber,
            LandVanHerkomst = batch.LandGeboren,
            LandGeboren = batch.LandGeboren,
            LandGemest = batch.LandGemest,
            LandGeslacht = batch.LandGeslacht,
            LandUitgesneden = string.IsNullOrWhiteSpace(batch.LandUitgebeend) ? OurCountry : batch.LandUitgebeend,
            URL = $"https://www.butcher-shop.example/herkomst-van-ons-vlees/{batch.VerzamelBatctNummer}/product/{productId}"
        };
    }

    public static async Task<string> GetOwnEgNumberAsync(IDbConnectionFactory dbConnectionFactory)
    {
        // Once the value is set, even to an empty string, it is returned without a query.
        if (_ownEgNumber != null)
        {
            return _ownEgNumber;
        }

        using var con = dbConnectionFactory.CreateButcherConnection();
        // Takes the company row with the lowest Id; no row or no EG number gives an empty string.
        _ownEgNumber = (await con.Bedrijfsgegevens.AsNoTracking().OrderBy(i => i.Id).FirstOrDefaultAsync())?.EgNummer ?? string.Empty;

        return _ownEgNumber;
    }
}
