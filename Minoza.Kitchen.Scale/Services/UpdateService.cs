/*
 * Wraps Velopack's UpdateManager, building a new manager on each call from the configured update
 * URL. With no URL set, the version reads as a development build, CheckAsync returns null, and
 * installing throws.
 */
using Velopack;

namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// Checks the configured update feed and installs new versions. Without a feed, or when
/// the app is not installed, <see cref="CheckAsync"/> finds nothing.
/// </summary>
public class UpdateService
{
    private readonly AppConfig _config;

    public UpdateService(AppConfig config)
    {
        _config = config;
    }

    public string CurrentVersion
    {
        get
        {
            try
            {
                // No feed gives "Ontwikkelversie". Any exception while building or reading the
                // manager gives "Onbekend".
                return CreateManager()?.CurrentVersion?.ToString() ?? "Ontwikkelversie";
            }
            catch
            {
                return "Onbekend";
            }
        }
    }

    public async Task<UpdateInfo?> CheckAsync()
    {
        var manager = CreateManager();
        // When the app isn't installed, this returns null without contacting the feed.
        return manager?.IsInstalled == true ? await manager.CheckForUpdatesAsync() : null;
    }

    public async Task InstallAndRestartAsync(UpdateInfo update)
    {
        var manager = CreateManager() ?? throw new InvalidOperationException("Geen update-server ingesteld");
        await manager.DownloadUpdatesAsync(update);
        // The download must finish before applying, since ApplyUpdatesAndRestart works from the
        // downloaded package.
        manager.ApplyUpdatesAndRestart(update);
    }

    /// <summary>
    /// The {arch} placeholder is filled from the running process. For example, ".../win-{arch}"
    /// becomes ".../win-x64" in a 64-bit process and ".../win-x86" otherwise.
    /// </summary>
    public string? FeedUrl => string.IsNullOrWhiteSpace(_config.UpdateUrl)
        ? null
        : _config.UpdateUrl.Replace("{arch}", Environment.Is64BitProcess ? "x64" : "x86");

    private UpdateManager? CreateManager()
    {
        var feed = FeedUrl;
        return feed is null ? null : new UpdateManager(feed);
    }
}
