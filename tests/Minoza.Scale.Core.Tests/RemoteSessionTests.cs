using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using Minoza.Scale.Core.Agent;
using Minoza.Scale.Core.RemoteSessions;

namespace Minoza.Scale.Core.Tests;

public class RemoteSessionTests
{
    [Theory]
    [InlineData("wss://remote.relay-host.example/session/1", false, true)]
    [InlineData("ws://127.0.0.1:5000/session", true, true)]
    [InlineData("ws://127.0.0.1:5000/session", false, false)]
    [InlineData("ws://remote.relay-host.example/session", true, false)]
    [InlineData("wss://remote.relay-host.example:8443/session", false, false)]
    [InlineData("wss://evil.example/session", true, false)]
    [InlineData("not a url", true, false)]
    public void Policy_accepts_only_the_tls_relay_or_allowed_loopback(string url, bool allowLoopback, bool allowed)
    {
        Assert.Equal(allowed, RemoteSessionPolicy.IsAllowedRelayUrl(url, allowLoopback, out var uri));
        Assert.Equal(allowed, uri != null);
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public async Task Bridge_copies_bytes_both_ways_between_relay_and_vnc()
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        var vnc = new TcpListener(IPAddress.Loopback, 0);
        vnc.Start();
        var relayPort = FreePort();
        using var relay = new HttpListener();
        relay.Prefixes.Add($"http://127.0.0.1:{relayPort}/");
        relay.Start();

        var bridge = RemoteSessionBridge.RunAsync(new Uri($"ws://127.0.0.1:{relayPort}/"), "127.0.0.1",
            ((IPEndPoint)vnc.LocalEndpoint).Port, timeout.Token);

        var context = await relay.GetContextAsync().WaitAsync(timeout.Token);
        using var relaySocket = (await context.AcceptWebSocketAsync(null)).WebSocket;
        using var vncClient = await vnc.AcceptTcpClientAsync(timeout.Token);
        var vncStream = vncClient.GetStream();

        await relaySocket.SendAsync("viewer"u8.ToArray(), WebSocketMessageType.Binary, true, timeout.Token);
        var buffer = new byte[64];
        var read = 0;
        while (read < 6) read += await vncStream.ReadAsync(buffer.AsMemory(read), timeout.Token);
        Assert.Equal("viewer", System.Text.Encoding.ASCII.GetString(buffer, 0, read));

        await vncStream.WriteAsync("RFB 003.008\n"u8.ToArray(), timeout.Token);
        var received = await relaySocket.ReceiveAsync(buffer, timeout.Token);
        Assert.Equal("RFB 003.008\n", System.Text.Encoding.ASCII.GetString(buffer, 0, received.Count));

        vncClient.Close();
        await bridge.WaitAsync(timeout.Token);
        vnc.Stop();
    }

    [Fact]
    public void Network_info_takes_the_route_to_the_probe_host_from_the_setting()
    {
        Environment.SetEnvironmentVariable("MINOZA_ROUTE_PROBE_HOST", "127.0.0.1");

        var (ip, _) = SystemInfo.GetPrimaryNetworkInfo();

        Assert.Equal("127.0.0.1", ip);
    }
}
