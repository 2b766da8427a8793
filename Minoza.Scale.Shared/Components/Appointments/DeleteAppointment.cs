/*
 * Removes one appointment, chosen by id, from the local database as a MediatR command whose
 * handler deletes synchronously and returns a completed Unit.
 */
using System.Runtime.CompilerServices;
using MediatR;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Appointments;

//Command
public record DeleteAppointment(int Id):IRequest<Unit>;

//Handler
public class DeleteAppointmentHandler(IDbConnectionFactory dbConnectionFactory) : IRequestHandler<DeleteAppointment, Unit>
{
    public Task<Unit> Handle(DeleteAppointment request, CancellationToken cancellationToken)
    {
        // The using declaration disposes the connection when Handle returns, after the delete has
        // run.
        using var db = dbConnectionFactory.GetLocalDb();
        db.Delete<Data.Appointment>(request.Id);
        return Task.FromResult(Unit.Value);

    }
}
