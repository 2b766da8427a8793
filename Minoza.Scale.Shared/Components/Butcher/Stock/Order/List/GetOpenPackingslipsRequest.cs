/*
 * Open packing slips (not closed) with their customer and rows, newest first, for the order list.
 */
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.List;

public record GetOpenPackingslipsRequest : IRequest<Pakbon[]>;

public class GetOpenPackingslipsRequestHandler : IRequestHandler<GetOpenPackingslipsRequest, Pakbon[]>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetOpenPackingslipsRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    /// <summary>
    /// Rows are filtered inside the include, so only rows whose DeletedOn is null come back, and
    /// the row count on the order list leaves deleted rows out.
    /// </summary>
    public async Task<Pakbon[]> Handle(GetOpenPackingslipsRequest request, CancellationToken cancellationToken)
    {
        // The connection is disposed when Handle returns, so the query is read completely into an
        // array before that happens.
        using var con = _dbConnectionFactory.CreateButcherConnection();

        return await con.Pakbon
            .Include(i => i.Klant)
            .Include(i => i.Regels.Where(r => r.DeletedOn == null))
            .Where(i => !i.IsClosed)
            .OrderByDescending(i => i.Datum)
            .ToArrayAsync(cancellationToken);
    }
}
