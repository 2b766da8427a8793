/*
 * Answers a GetAppStatus request by sending GetDeviceInfo through the mediator and copying the
 * device fields into an AppStatus. It adds the update feed address, chosen by the bitness of the
 * running process, and the path of the running executable. The injected mediator is the only state
 * the handler holds.
 */
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Shared.Components.Update;
using Minoza.Scale.Shared.Infrastructure.Devices;

namespace Minoza.Scale.Shared.Components.Layout;

public class GetAppStatusHandler : IRequestHandler<GetAppStatus, AppStatus>
{
    private readonly IMediator _mediator;

    public GetAppStatusHandler(IMediator mediator)
    {
        _mediator = mediator;
    }

    public async Task<AppStatus> Handle(GetAppStatus request, CancellationToken cancellationToken)
    {
        var device = await _mediator.Send(new GetDeviceInfo(), cancellationToken);

        return new AppStatus
        {
            AppName = device.AppName,
            AppVersion = device.AppVersion,
            Architecture = device.Architecture,
            UpdateUrl = UpdateFeed.Url(Environment.Is64BitProcess
                ? "https://updates.vendor-updates.example/scale_x64/"
                : "https://updates.vendor-updates.example/scale/"),
            ExePath = Environment.ProcessPath ?? string.Empty,
            DepartmentName = device.DepartmentName,
            DepartmentId = device.DepartmentId,
            ScaleType = (int?)device.ScaleType,
            BoardName = device.BoardName,
            BoardSerial = device.BoardSerial,
            VncHost = device.VncHost,
            VncPort = device.VncPort
        };
    }
}
