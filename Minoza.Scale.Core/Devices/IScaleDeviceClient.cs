/*
 * Declares the asynchronous operations on scale devices: listing them, syncing, updating,
 * restarting the app, querying the latest version per architecture and opening a remote session.
 */
namespace Minoza.Scale.Core.Devices;

public interface IScaleDeviceClient
{
    Task<IReadOnlyList<ScaleDevice>> GetDevicesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// deviceId may be null here and in UpdateAsync.
    /// </summary>
    Task SyncAsync(string? deviceId = null, CancellationToken cancellationToken = default);

    Task UpdateAsync(string? deviceId = null, CancellationToken cancellationToken = default);

    Task RestartAppAsync(string deviceId, CancellationToken cancellationToken = default);

    Task<string?> GetLatestVersionAsync(string architecture, CancellationToken cancellationToken = default);
    Task<RemoteSession> StartRemoteSessionAsync(
        string deviceId,
        string user,
        CancellationToken cancellationToken = default);
}
