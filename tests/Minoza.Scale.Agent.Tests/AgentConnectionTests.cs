/*
 * Tests AgentConnection against a fake agent listening on loopback. The fake sets the agent port
 * variable when it starts listening, so it is created before Start, except in the late-start test,
 * which sets a free port first and opens the listener while the connection is already trying.
 * Messages go both ways as single lines of JSON: the app sends status and stop requests, and the
 * agent sends remote-session changes and exit.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Minoza.Scale.Agent.Client;

namespace Minoza.Scale.Agent.Tests;

public class AgentConnectionTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Status_is_sent_on_connect_and_on_SendStatusAsync()
    {
        using var agent = new FakeAgent();
        var department = "Keuken";
        using var connection = new AgentConnection();
        // The status factory runs at each send, so it reads department as it is at that moment.
        connection.Start(() => Task.FromResult(new AppStatus { AppName = "Noa. keuken", DepartmentName = department }));

        await agent.AcceptAsync();
        var first = await agent.ReadAsync();
        Assert.Equal(AgentMessage.StatusType, first.Type);
        Assert.Equal("Noa. keuken", first.Status!.AppName);

        // Changing the captured variable shows that SendStatusAsync builds a new status instead of
        // resending the first one.
        department = "Bakkerij";
        await connection.SendStatusAsync();
        Assert.Equal("Bakkerij", (await agent.ReadAsync()).Status!.DepartmentName);
    }

    [Fact]
    public async Task Remote_session_and_exit_from_the_agent_reach_the_app()
    {
        using var agent = new FakeAgent();
        using var connection = new AgentConnection();
        var sessions = new List<bool>();
        var exit = new TaskCompletionSource();
        connection.RemoteSessionChanged += sessions.Add;
        connection.ExitRequested += () => exit.TrySetResult();
        connection.Start(() => Task.FromResult(new AppStatus()));

        await agent.AcceptAsync();
        // Skips the status the app sends on connect.
        await agent.ReadAsync();
        await agent.SendAsync(new AgentMessage(AgentMessage.RemoteSessionType, Active: true));
        await agent.SendAsync(new AgentMessage(AgentMessage.RemoteSessionType, Active: false));
        await agent.SendAsync(new AgentMessage(AgentMessage.ExitType));

        // Exit is sent last, so once it fires both session changes have arrived, in the order they
        // were sent.
        await exit.Task.WaitAsync(Timeout);
        Assert.Equal([true, false], sessions);
    }

    [Fact]
    public async Task StopRemoteSessionAsync_reaches_the_agent()
    {
        using var agent = new FakeAgent();
        using var connection = new AgentConnection();
        connection.Start(() => Task.FromResult(new AppStatus()));

        await agent.AcceptAsync();
        await agent.ReadAsync();
        await connection.StopRemoteSessionAsync();

        Assert.Equal(AgentMessage.StopRemoteSessionType, (await agent.ReadAsync()).Type);
    }

    [Fact]
    public async Task Connects_when_the_agent_starts_later()
    {
        // Binds port 0, reads the port that was picked and releases it, so the connection aims at
        // a port where nothing listens yet.
        var port = FakeAgent.FreePort();
        Environment.SetEnvironmentVariable(AgentMessage.PortVariable, port.ToString());
        using var connection = new AgentConnection();
        connection.Start(() => Task.FromResult(new AppStatus { AppName = "Noa. keuken" }));

        // The connection keeps trying; 1.5 s later the agent appears and still gets the first
        // status.
        await Task.Delay(1500);
        using var agent = new FakeAgent(port);
        await agent.AcceptAsync();

        Assert.Equal("Noa. keuken", (await agent.ReadAsync()).Status!.AppName);
    }

    /// <summary>The agent's end of the channel on a loopback port; points <see cref="AgentMessage.Port"/> at it.</summary>
    private sealed class FakeAgent : IDisposable
    {
        private readonly TcpListener _listener;
        private TcpClient? _client;
        private StreamReader? _reader;
        private StreamWriter? _writer;

        public FakeAgent(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            // Connections made after this take the port from the variable.
            Environment.SetEnvironmentVariable(AgentMessage.PortVariable,
                ((IPEndPoint)_listener.LocalEndpoint).Port.ToString());
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public async Task AcceptAsync()
        {
            // Waits at most Timeout for the app to connect.
            _client = await _listener.AcceptTcpClientAsync().WaitAsync(Timeout);
            _reader = new StreamReader(_client.GetStream(), Encoding.UTF8);
            // No byte order mark, and each line is sent as soon as it is written.
            _writer = new StreamWriter(_client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        }

        public async Task<AgentMessage> ReadAsync() =>
            AgentMessage.Parse((await _reader!.ReadLineAsync().WaitAsync(Timeout))!)!;

        public Task SendAsync(AgentMessage message) => _writer!.WriteLineAsync(message.ToJson());

        public void Dispose()
        {
            _client?.Dispose();
            _listener.Stop();
        }
    }
}
