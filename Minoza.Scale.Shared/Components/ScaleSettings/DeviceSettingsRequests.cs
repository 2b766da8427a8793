/*
 * MediatR requests against the local database. One handler reads every Department row sorted by
 * name; the other writes a DeviceSettings row and then calls TriggerSettingsChange.
 */
using MediatR;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using Unit = MediatR.Unit;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

/// <summary>The departments synced from the back office, by name.</summary>
public record GetDepartments : IRequest<IEnumerable<Department>>;

public class GetDepartmentsHandler(IDbConnectionFactory dbConnectionFactory) : IRequestHandler<GetDepartments, IEnumerable<Department>>
{
    public async Task<IEnumerable<Department>> Handle(GetDepartments request, CancellationToken cancellationToken)
    {
        var db = await dbConnectionFactory.GetLocalDbAsync();
        // The whole table is read into a list, so an empty table yields an empty list.
        return await db.Table<Department>().OrderBy(i => i.Name).ToListAsync();
    }
}

/// <summary>Stores the edited settings row (the one GetDeviceSettings loaded) and tells the listeners.</summary>
public record UpdateDeviceSettings(DeviceSettings DeviceSettings) : IRequest;

public class UpdateDeviceSettingsHandler(IDbConnectionFactory dbConnectionFactory, SettingsChangeService settingsChangeService) : IRequestHandler<UpdateDeviceSettings>
{
    public async Task<Unit> Handle(UpdateDeviceSettings request, CancellationToken cancellationToken)
    {
        var db = await dbConnectionFactory.GetLocalDbAsync();
        await db.UpdateAsync(request.DeviceSettings);
        // Listeners are notified only after the awaited update, so any of them that reload
        // settings get the stored values.
        settingsChangeService.TriggerSettingsChange();
        return Unit.Value;
    }
}
