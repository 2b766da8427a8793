/*
 * Answers a packing-slip search by querying the butcher database, loading each slip with its lines
 * and customer. A selected customer takes precedence over the date; otherwise only closed slips
 * from the given day onward are returned.
 */
using MediatR;
using Dommel;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Archief;

public class SearchForPackingslipsRequestHandler : IRequestHandler<SearchForPackingslipsRequest, Pakbon[]>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public SearchForPackingslipsRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        this._dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Pakbon[]> Handle(SearchForPackingslipsRequest request, CancellationToken cancellationToken)
    {
        using var con = this._dbConnectionFactory.CreateButcherConnection();

        // With a customer chosen, the date is ignored and every slip of that customer comes back,
        // latest delivery first.
        if (request.selectedCustomer is not null)
            return (await con.Pakbon
                .Include(i => i.Regels)
                .Include(i => i.Klant)
                .Where(i => i.Klant.Id == request.selectedCustomer.Id)
                .OrderByDescending(i => i.Aflevertijd)
                .ToListAsync())
            .ToArray();
        
        // Date drops the time, so a request at 14:30 still includes slips from midnight that day;
        // this branch applies no ordering.
        return (await con.Pakbon
            .Include(i => i.Regels)
            .Include(i => i.Klant)
            .Where(i => i.Aflevertijd >= request.date.Date && i.IsClosed == true)
            .ToListAsync())
            .ToArray();
    }
}
