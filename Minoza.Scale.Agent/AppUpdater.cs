using System.Diagnostics;
using System.Xml.Linq;
using Velopack;
using Velopack.Locators;

namespace Minoza.Scale.Agent;

/// <summary>
/// Updates the scale app through Velopack. The app reports where it is installed and which feed it updates
/// from, and the agent — registered as a service — asks that installation for updates and applies them when a
/// new build exists.
/// </summary>
public class AppUpdater(AppController _app, ILogger<AppUpdater> _logger)
{
    private readonly SemaphoreSlim _lock = new(1, 1);

    public async Task UpdateAsync(CancellationToken cancellationToken)
    {
        var status = _app.Status;

        if (status is null || string.IsNullOrWhiteSpace(status.UpdateUrl) || !File.Exists(status.ExePath))
        {
            _logger.LogWarning("Can't update: the scale app has not reported where it is installed yet");
            return;
        }

        if (!await _lock.WaitAsync(0, cancellationToken))
        {
            _logger.LogInformation("An update is already running");
            return;
        }

        try
        {
            var locator = CreateLocator(status.ExePath);
            var manager = new UpdateManager(status.UpdateUrl, logger: _logger, locator: locator);

            var update = await manager.CheckForUpdatesAsync();

            if (update is null)
            {
                _logger.LogInformation("Scale app is up to date");
                return;
            }

            _logger.LogInformation("Downloading scale app {Version}", update.TargetFullRelease.Version);
            await manager.DownloadUpdatesAsync(update, cancelToken: cancellationToken);

            var wasRunning = _app.IsRunning;
            await _app.StopAsync(TimeSpan.FromSeconds(20));

            var packageFile = Path.Combine(locator.PackagesDir, update.TargetFullRelease.FileName);

            using var apply = Process.Start(new ProcessStartInfo(locator.UpdateExePath)
            {
                ArgumentList = { "apply", "--silent", "--package", packageFile },
                UseShellExecute = false,
                CreateNoWindow = true,
            })!;

            using var applyTimeout = new CancellationTokenSource(TimeSpan.FromMinutes(10));
            try
            {
                await apply.WaitForExitAsync(applyTimeout.Token);
            }
            catch (OperationCanceledException)
            {
                apply.Kill(true); // Update.exe hangs: stop it; the scale app is started again below
                await apply.WaitForExitAsync();
            }

            if (apply.ExitCode == 0)
            {
                _logger.LogInformation("Scale app updated to {Version}", update.TargetFullRelease.Version);
            }
            else
            {
                _logger.LogError("Updating the scale app failed (Update.exe exit code {ExitCode})", apply.ExitCode);
            }

            if (wasRunning)
            {
                _app.Start(null); // relaunch the (new) version into the user's session
            }
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            _logger.LogError(e, "Updating the scale app failed");
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Finds the Velopack installation the scale app was installed with, from the exe path the app reported and
    /// the manifest (<c>sq.version</c>) beside it.
    /// </summary>
    private TestVelopackLocator CreateLocator(string appExePath)
    {
        var currentDir = Path.GetDirectoryName(appExePath)!;
        var rootDir = Path.GetDirectoryName(currentDir)!;    // where the setup installed Velopack

        var manifest = XDocument.Load(Path.Combine(currentDir, "sq.version"));
        string? Metadata(string name) => manifest.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value;

        var packagesDir = Path.Combine(rootDir, "packages");
        Directory.CreateDirectory(packagesDir); // Velopack expects it to exist

        return new TestVelopackLocator(
            Metadata("id")!,
            Metadata("version")!,
            packagesDir,
            currentDir,
            rootDir,
            Path.Combine(rootDir, "Update.exe"),
            Metadata("channel"),
            _logger);
    }
}
