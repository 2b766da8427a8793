/*
 * Loads department choices through the mediator when the component initializes. Save applies a
 * given change to the cascaded device settings and then sends the whole settings object in an
 * update request.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.ScaleSettings.Controls;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

public partial class General
{
    // Offset-opties
    private static readonly IReadOnlyList<KeyValuePair<int, string>> TopOffsetOptions =
        ValueStepper.Range(0, 79);
    private static readonly IReadOnlyList<KeyValuePair<int, string>> LeftOffsetOptions =
        ValueStepper.Range(0, 39);

    /// <summary>
    /// Supplied by an ancestor component; the new() default stays only if no ancestor cascades a
    /// value.
    /// </summary>
    [CascadingParameter]
    DeviceSettings DeviceSettings { get; set; } = new();

    [Inject] private IMediator Mediator { get; set; } = null!;

    // Afdelingen ophalen bij init
    KeyValuePair<int, string>[] DepartmentOptions { get; set; } = Array.Empty<KeyValuePair<int, string>>();

    protected override async Task OnInitializedAsync()
    {
        var departments = await Mediator.Send(new GetDepartments());
        DepartmentOptions = departments
            .Select(d => new KeyValuePair<int, string>(d.Id, d.Name))
            .ToArray();
    }

    async Task Save(Action change)
    {
        // The mutation must run before sending, or the update request would carry the old values.
        change();
        await Mediator.Send(new UpdateDeviceSettings(DeviceSettings));
    }
}
