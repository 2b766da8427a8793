/*
 * Two MediatR requests backed by Velopack's UpdateManager: one asks the update feed for a newer
 * release, the other reports the installed version. Both handlers choose the feed by process
 * bitness, with a separate feed for 64-bit processes, so the two choices must stay in step.
 */
using MediatR;
using Velopack;

namespace Minoza.Scale.Shared.Components.Update;

/// <summary>
/// Setting MINOZA_UPDATE_URL: the Velopack feed for checks, installs and the agent. Without it each place keeps the
/// feed the code names.
/// </summary>
public static class UpdateFeed
{
    public const string Variable = "MINOZA_UPDATE_URL";

    public static string Url(string codeValue) =>
        Environment.GetEnvironmentVariable(Variable) is { Length: > 0 } url ? url : codeValue;
}

public record CheckForUpdates : IRequest<UpdateInfo>;
public record GetCurrentVersion : IRequest<string>;

public class CheckForUpdatesHandler : IRequestHandler<CheckForUpdates, UpdateInfo>
{
    public async Task<UpdateInfo?> Handle(CheckForUpdates request, CancellationToken cancellationToken)
    {
        var repository = "https://updates.example/scale/";
        if (Environment.Is64BitProcess)
        {
            repository = "https://updates.example/scale_x64/";
        }
        // Checks against the feed chosen above; a null result means no newer release is available.
        var mgr = new UpdateManager(UpdateFeed.Url(repository));
        return await mgr.CheckForUpdatesAsync();
    
    }
}

public class GetCurrentVersionHandler : IRequestHandler<GetCurrentVersion, string>
{
    public async Task<string> Handle(GetCurrentVersion request, CancellationToken cancellationToken)
    {
        var repository = "https://updates.example/scale/";
        if (Environment.Is64BitProcess)
        {
            repository = "https://updates.example/scale_x64/";
        }

        try
        {
            var mgr = new UpdateManager(UpdateFeed.Url(repository));
            // A null CurrentVersion gives "Ontwikkelversie", and any exception while creating the
            // manager or reading the version gives "Onbekend".
            return mgr.CurrentVersion?.ToString() ?? "Ontwikkelversie";
        }
        catch (Exception)
        {
            return "Onbekend";
        }
    
    }
}
