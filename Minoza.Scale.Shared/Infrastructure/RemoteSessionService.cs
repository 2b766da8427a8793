using Minoza.Scale.Agent.Client;
using Minoza.Scale.Core.RemoteSessions;

namespace Minoza.Scale.Shared.Infrastructure;

/// <summary>
/// Holds an outbound relay tunnel while a remote session is active and forwards it
/// to the local VNC service. A session may also be run by the agent; both are
/// reported through <see cref="IsActive"/>.
/// </summary>
public class RemoteSessionService
{
    // Loopback relay endpoints (ws://127.0.0.1:...) are accepted only with the setting
    // MINOZA_REMOTE_ALLOW_LOOPBACK=1, for a local relay in tests.
    private static readonly bool AllowLoopbackRelay = Environment.GetEnvironmentVariable("MINOZA_REMOTE_ALLOW_LOOPBACK") == "1";
    private readonly AgentConnection _agent;
    private readonly object _lock = new();
    private CancellationTokenSource? _current;
    private bool _localActive;
    private bool _agentActive;

    public RemoteSessionService(AgentConnection agent)
    {
        _agent = agent;
        _agent.RemoteSessionChanged += active =>
        {
            _agentActive = active;
            Changed?.Invoke();
        };
    }
    public bool IsActive => _localActive || _agentActive;

    /// <summary>Raised when the tunnel is established or ended; the UI shows a remote-session banner while active.</summary>
    public event Action? Changed;

    /// <summary>Start relaying to the given relay endpoint (wss://... or ws://...). Returns false for an invalid endpoint.</summary>
    public bool Start(string relayUrl)
    {
        if (!RemoteSessionPolicy.IsAllowedRelayUrl(relayUrl, AllowLoopbackRelay, out var uri))
            return false;

        // Replace any previous run.
        var cancel = new CancellationTokenSource();
        lock (_lock)
        {
            _current?.Cancel();
            _current = cancel;
        }
        _ = RunAsync(uri!, cancel);
        return true;
    }

    /// <summary>End the current relay tunnel, if any.</summary>
    public void Stop()
    {
        // Ask the agent only when its event says it actually owns a session.
        if (_agentActive)
            _ = _agent.StopRemoteSessionAsync();

        lock (_lock)
        {
            _current?.Cancel();
        }
    }

    private async Task RunAsync(Uri relayUrl, CancellationTokenSource cancellation)
    {
        SetLocalActive(true);
        try
        {
            await RemoteSessionBridge.RunAsync(relayUrl, "127.0.0.1", RemoteSessionBridge.DefaultVncPort, cancellation.Token);
        }
        catch
        {
            // Cancellation ends the tunnel — that is the intended way out.
        }
        finally
        {
            // Only clear if we are still the current tunnel — a quick Stop + Start must
            // not wipe the newer tunnel's handle (and with it the "in progress" banner).
            lock (_lock)
            {
                if (ReferenceEquals(_current, cancellation))
                    _current = null;
            }
            cancellation.Dispose();
            SetLocalActive(_current is not null);
        }
    }

    private void SetLocalActive(bool active)
    {
        _localActive = active;
        Changed?.Invoke();
    }
}
