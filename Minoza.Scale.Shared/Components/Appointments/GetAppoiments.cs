using MediatR;

namespace Minoza.Scale.Shared.Components.Appointments;

/// <summary>
/// The appointments whose Date lies between StartDate and EndDate (both inclusive).
/// </summary>
public record GetAppoiments(DateTime StartDate, DateTime EndDate) : IRequest<Data.Appointment[]>;
