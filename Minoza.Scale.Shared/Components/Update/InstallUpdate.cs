/*
 * Handles the install request. It points a Velopack UpdateManager at the update feed, where a
 * 64-bit process uses the separate x64 feed, downloads the release described by UpdateInfo, and
 * then applies it with a restart of the app.
 */
using MediatR;
using Velopack;
using Velopack.Sources;

namespace Minoza.Scale.Shared.Components.Update;

public record InstallUpdate(UpdateInfo UpdateInfo) : IRequest;

public class InstallUpdateHandler : IRequestHandler<InstallUpdate>
{
    public async Task<Unit> Handle(InstallUpdate request, CancellationToken cancellationToken)
    {
        var url = "https://updates.vendor.example/scale/";
        if (Environment.Is64BitProcess) url = "https://updates.vendor.example/scale_x64/";

        var mgr = new UpdateManager(UpdateFeed.Url(url));

        await mgr.DownloadUpdatesAsync(request.UpdateInfo);
        mgr.ApplyUpdatesAndRestart(request.UpdateInfo.TargetFullRelease);
        return Unit.Value;
    }
}
