/*
 * Handles a CloseDeliveryRequest by loading the Levering with the given DeliveryId in a new
 * butcher database context. It sets IsOntvangen to true and saves.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public record CloseDeliveryRequest(int DeliveryId) : IRequest;

public class CloseDeliveryRequestHandler : IRequestHandler<CloseDeliveryRequest>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public CloseDeliveryRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Unit> Handle(CloseDeliveryRequest request, CancellationToken cancellationToken)
    {
        using (MySqlContext con = _dbConnectionFactory.CreateButcherConnection())
        {
            // SingleAsync throws if no Levering matches, or more than one does, so an unknown
            // DeliveryId fails the request and nothing is saved.
            Levering levering = await con.Leveringen.SingleAsync(i => i.Id == request.DeliveryId, cancellationToken);
            levering.IsOntvangen = true;
            await con.SaveChangesAsync(cancellationToken);
            return Unit.Value;
        }
    }
}
