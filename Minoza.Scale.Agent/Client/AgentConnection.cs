using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Minoza.Scale.Agent.Client;

/// <summary>
/// The app's end of the channel to the agent service. It keeps trying to reach the agent, sends the app's status
/// on every (re)connect and when asked, and passes on what the agent asks of the app.
/// </summary>
public sealed class AgentConnection : IDisposable
{
    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

    private readonly CancellationTokenSource _stop = new();
    private readonly SemaphoreSlim _writeLock = new(1, 1);
    private Func<Task<AppStatus>>? _statusProvider;
    private StreamWriter? _writer;

    public event Action<bool>? RemoteSessionChanged;

    public event Action? ExitRequested;

    public void Start(Func<Task<AppStatus>> statusProvider)
    {
        _statusProvider = statusProvider;
        _ = Task.Run(RunAsync);
    }

    public async Task SendStatusAsync()
    {
        if (_statusProvider is null)
            return;

        await SendAsync(new AgentMessage(AgentMessage.StatusType, await _statusProvider()));
    }

    public Task StopRemoteSessionAsync() => SendAsync(new AgentMessage(AgentMessage.StopRemoteSessionType));

    private async Task RunAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync(IPAddress.Loopback, AgentMessage.Port, _stop.Token);
                await using var stream = client.GetStream();
                using var reader = new StreamReader(stream, Encoding.UTF8);
                _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };

                await SendStatusAsync();

                while (await reader.ReadLineAsync(_stop.Token) is { } line)
                {
                    Handle(AgentMessage.Parse(line));
                }
            }
            catch (Exception)
            {
                // No agent (yet), or it went away: try again (unless disposed).
            }
            finally
            {
                _writer = null;
            }

            try
            {
                await Task.Delay(RetryDelay, _stop.Token);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    private void Handle(AgentMessage? message)
    {
        switch (message?.Type)
        {
            case AgentMessage.RemoteSessionType:
                RemoteSessionChanged?.Invoke(message.Active ?? false);
                break;
            case AgentMessage.ExitType:
                ExitRequested?.Invoke();
                break;
        }
    }

    private async Task SendAsync(AgentMessage message)
    {
        await _writeLock.WaitAsync();
        try
        {
            // Without an agent there is no one to tell; the status goes out again on the next connect.
            if (_writer is { } writer)
                await writer.WriteLineAsync(message.ToJson());
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
            // The agent went away; the connection loop reconnects.
        }
        finally
        {
            _writeLock.Release();
        }
    }

    public void Dispose()
    {
        _stop.Cancel();
    }
}
