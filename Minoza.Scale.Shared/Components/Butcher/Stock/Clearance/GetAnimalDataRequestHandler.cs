/*
 * Answers a request for animal data from a barcode. A barcode that does not parse as a carcass
 * barcode is logged as a warning and yields null. Otherwise the resolver runs in lookup mode
 * (create false) on a fresh butcher connection, which is disposed when the method returns.
 */
using Microsoft.Extensions.Logging;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public class GetAnimalDataRequestHandler(
    ILogger<GetAnimalDataRequestHandler> logger,
    IDbConnectionFactory dbConnectionFactory) : IRequestHandler<GetAnimalDataRequest, Dier?>
{
    public async Task<Dier?> Handle(GetAnimalDataRequest request, CancellationToken cancellationToken)
    {
        if (!AnimalBarcode.TryParse(request.Barcode, out var code))
        {
            logger.LogWarning("Barcode {Barcode} is not a carcass barcode", request.Barcode);
            return null;
        }

        using var con = dbConnectionFactory.CreateButcherConnection();
        return await AnimalBatchResolver.ResolveAsync(con, code, false);
    }
}
