/*
 * Loads the choices for the manual batch form: active suppliers and all animal types, each sorted
 * by name. Both lists are read untracked through one connection opened for the call, and the two
 * queries run one after the other.
 */
using MediatR;
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public record GetManualBatchOptionsRequest : IRequest<ManualBatchOptions>;

public class ManualBatchOptions
{
    public List<Leverancier> Suppliers { get; set; } = new();
    public List<DierSoort> AnimalTypes { get; set; } = new();
}

public class GetManualBatchOptionsRequestHandler : IRequestHandler<GetManualBatchOptionsRequest, ManualBatchOptions>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetManualBatchOptionsRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<ManualBatchOptions> Handle(GetManualBatchOptionsRequest request, CancellationToken cancellationToken)
    {
        using var con = _dbConnectionFactory.CreateButcherConnection();

        return new ManualBatchOptions
        {
            Suppliers = await con.Leveranciers.AsNoTracking()
                .Where(i => i.IsActive)
                .OrderBy(i => i.Naam)
                .ToListAsync(cancellationToken),
            AnimalTypes = await con.DierSoorten.AsNoTracking()
                .OrderBy(i => i.Naam)
                .ToListAsync(cancellationToken)
        };
    }
}
