/*
 * Saves appointments to the local database and loads one for editing. GetAppointmentById turns a
 * stored appointment into an AddOrEditAppointment that carries its Id. Sending that command back
 * to the handler updates the same row, while a command without an Id inserts a new one.
 */
using MediatR;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using Unit = MediatR.Unit;

namespace Minoza.Scale.Shared.Components.Appointments;

//Command: saves an appointment; a new one when Id has no value, else the one with that Id.
public class AddOrEditAppointment : IRequest
{
    public int? Id { get; set; }
    public string? CustomerName { get; set; }
    public string? PhoneNumber { get; set; }
    public string? EmailAddress { get; set; }
    public string? Comment { get; set; }
    /// <summary>
    /// Defaults to today at the start of the current hour, so at 14:37 it holds today 14:00.
    /// </summary>
    public DateTime Date { get; set; } = DateTime.Today.AddHours(DateTime.Now.Hour);
    public AppoimentStatus Status { get; set; }
}

//Handler
public class AddOrEditAppointmentHandler(IDbConnectionFactory dbConnectionFactory) : IRequestHandler<AddOrEditAppointment>
{
    public async Task<Unit> Handle(AddOrEditAppointment request, CancellationToken cancellationToken)
    {
        var db = await dbConnectionFactory.GetLocalDbAsync();
        // A new entity is built from every field, so an update writes all columns from the
        // command. A null CustomerName is stored as an empty string, while the other texts may
        // stay null.
        var appointment = new Appointment
        {
            Date = request.Date,
            CustomerName = request.CustomerName ?? string.Empty,
            PhoneNumber = request.PhoneNumber,
            EmailAddress = request.EmailAddress,
            Comment = request.Comment,
            Status = request.Status
        };

        if (request.Id.HasValue)
        {
            appointment.Id = request.Id.Value;
            await db.UpdateAsync(appointment);
        }
        else
        {
            await db.InsertAsync(appointment);
        }

        return Unit.Value;
    }
}

//Query: the stored appointment as an edit command (with its Id), or a new command when it is gone.
public record GetAppointmentById(int Id) : IRequest<AddOrEditAppointment>;

public class GetAppointmentByIdHandler(IDbConnectionFactory dbConnectionFactory) : IRequestHandler<GetAppointmentById, AddOrEditAppointment>
{
    public async Task<AddOrEditAppointment> Handle(GetAppointmentById request, CancellationToken cancellationToken)
    {
        var db = await dbConnectionFactory.GetLocalDbAsync();
        var appointment = await db.Table<Appointment>().Where(i => i.Id == request.Id).FirstOrDefaultAsync();
        if (appointment == null)
        {
            // This command has no Id, so saving it inserts a new appointment rather than restoring
            // the missing one.
            return new AddOrEditAppointment();
        }

        return new AddOrEditAppointment
        {
            Id = appointment.Id,
            CustomerName = appointment.CustomerName,
            PhoneNumber = appointment.PhoneNumber,
            EmailAddress = appointment.EmailAddress,
            Comment = appointment.Comment,
            Date = appointment.Date,
            Status = appointment.Status
        };
    }
}
