using System.Net.Sockets;
using System.Net.WebSockets;

namespace Minoza.Scale.Core.RemoteSessions;

/// <summary>
/// Bridges a store's outbound WebSocket to the local VNC server.
/// </summary>
public static class RemoteSessionBridge
{
    /// <summary>Default VNC host address for local bridge tests.</summary>
    public const string DefaultVncHost = "127.0.0.1";

    /// <summary>Default VNC TCP port for local bridge tests.</summary>
    public const int DefaultVncPort = 5900;

    /// <summary>
    /// Connects to the relay and the VNC server, then copies bytes both ways until either side closes or the
    /// cancellation token fires.
    /// </summary>
    /// <remarks>
    /// If the relay WebSocket drops while a session is active, callers are responsible for reconnecting later. This bridge only
    /// handles a single attempt and does not schedule its own retry loop.
    /// </remarks>
    public static async Task RunAsync(
        Uri relayUrl,
        string vncHost = DefaultVncHost,
        int vncPort = DefaultVncPort,
        CancellationToken cancellationToken = default)
    {
        using var webSocket = new ClientWebSocket();
        webSocket.Options.KeepAliveInterval = TimeSpan.FromSeconds(20);
        await webSocket.ConnectAsync(relayUrl, cancellationToken);

        using var tcp = new TcpClient { NoDelay = true };
        try
        {
            await tcp.ConnectAsync(vncHost, vncPort, cancellationToken);
        }
        catch (SocketException)
        {
            await webSocket.CloseAsync(
                WebSocketCloseStatus.EndpointUnavailable,
                "VNC server not reachable on the scale",
                cancellationToken);
            throw;
        }

        using var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        NetworkStream vnc = tcp.GetStream();
        // A clean shutdown in either direction should unwind the bridge. We do not try to keep one side half-open because
        // RFB framing from that point forward is undefined and would be misleading to the browser user.
        await Task.WhenAny(
            CopyVncToWebSocketAsync(vnc, webSocket, stop.Token),
            CopyWebSocketToVncAsync(webSocket, vnc, stop.Token));

        stop.Cancel();
        if (webSocket.State == WebSocketState.Open)
        {
            try
            {
                using var closeTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                await webSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Session ended", closeTimeout.Token);
            }
            catch
            {
                // Best-effort; the underlying stream is already tearing down.
            }
        }
    }

    private static async Task CopyVncToWebSocketAsync(NetworkStream vnc, WebSocket webSocket, CancellationToken cancellationToken)
    {
        var buffer = new byte[64 * 1024];
        try
        {
            int read;
            while ((read = await vnc.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await webSocket.SendAsync(buffer.AsMemory(0, read), WebSocketMessageType.Binary, true, cancellationToken);
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or IOException or WebSocketException)
        {
            // Peer disconnected; normal termination path.
        }
    }

    private static async Task CopyWebSocketToVncAsync(WebSocket webSocket, NetworkStream vnc, CancellationToken cancellationToken)
    {
        var buffer = new byte[64 * 1024];
        try
        {
            while (true)
            {
                var result = await webSocket.ReceiveAsync(buffer.AsMemory(), cancellationToken);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }

                await vnc.WriteAsync(buffer.AsMemory(0, result.Count), cancellationToken);
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or IOException or WebSocketException)
        {
            // Peer disconnected; normal termination path.
        }
    }
}
