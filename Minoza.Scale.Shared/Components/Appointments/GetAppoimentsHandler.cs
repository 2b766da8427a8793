/*
 * Returns the local appointments whose Date lies between StartDate and EndDate with both ends
 * included, so an appointment exactly at EndDate is returned.
 */
using System.Runtime.CompilerServices;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;

namespace Minoza.Scale.Shared.Components.Appointments;

public class GetAppoimentsHandler(
    IDbConnectionFactory dbConnectionFactory) :
    IRequestHandler<GetAppoiments, Data.Appointment[]>
{
    public async Task<Appointment[]> Handle(GetAppoiments request, CancellationToken cancellationToken)
    {
        var db = await dbConnectionFactory.GetLocalDbAsync();
        return await db.Table<Appointment>().Where(i => i.Date >= request.StartDate && i.Date <= request.EndDate).ToArrayAsync();
    }
}
