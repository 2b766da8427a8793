/*
 * Looks up one stock piece from a scanned barcode, returning null when the piece cannot be found.
 * A barcode that is not exactly ten characters long or does not parse as an int gives null without
 * touching the database. A valid barcode such as "0000001234" becomes id 1234.
 */
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Mix;

public record GetMixSourceRequest(string Barcode) : IRequest<Voorraad>;

public class GetMixSourceRequestHandler : IRequestHandler<GetMixSourceRequest, Voorraad>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetMixSourceRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Voorraad?> Handle(GetMixSourceRequest request, CancellationToken cancellationToken)
    {
        if (request.Barcode.Length != 10 || !int.TryParse(request.Barcode, out var id)) return null;

        using var con = _dbConnectionFactory.CreateButcherConnection();

        // The row is loaded untracked, together with its product and its batch's animal species
        // and supplier, and is null when no row has that id.
        return await con.Voorrraad.AsNoTracking()
            .Include(i => i.Product)
            .Include(i => i.Batch)
            .ThenInclude(i => i.DierSoort)
            .Include(i => i.Batch)
            .ThenInclude(i => i.Leveracier)
            .SingleOrDefaultAsync(i => i.Id == id, cancellationToken);
    }
}
