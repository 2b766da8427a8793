/*
 * Creates a packing slip for an existing customer. The customer is looked up by id, and null comes
 * back without any write when none exists. Otherwise a new Pakbon linked to that customer and
 * stamped with the current UTC time is saved. The id assigned on save is returned.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Create;

public class CreatePackingslipRequestHandler : IRequestHandler<CreatePackingslipRequest, int?>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public CreatePackingslipRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<int?> Handle(CreatePackingslipRequest request, CancellationToken cancellationToken)
    {
        using var con = _dbConnectionFactory.CreateButcherConnection();
        var customer = await con.Klanten.FirstOrDefaultAsync(i => i.Id == request.CustomerId);

        if (customer is null)
        {
            return null;
        }

        var packingslip = new Pakbon
        {
            Klant = customer,
            Datum = DateTime.UtcNow,
        };
        // Update on an entity whose key is unset marks it as added, so the save inserts a new row.
        con.Update(packingslip);
        await con.SaveChangesAsync();

        return packingslip.Id;
    }
}
