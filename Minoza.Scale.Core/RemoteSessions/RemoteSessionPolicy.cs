namespace Minoza.Scale.Core.RemoteSessions;

/// <summary>
/// URL validation rules for working-session relay configuration.
/// </summary>
public static class RemoteSessionPolicy
{
    public const string RelayHost = "remote.relay-host.example";

    /// <summary>
    /// Validates relay URLs accepted by the scale bridge. Production/store traffic must use TLS; loopback plaintext is
    /// allowed only for local bridge tests.
    /// </summary>
    public static bool IsAllowedRelayUrl(string relayUrl, bool allowLoopback, out Uri? uri)
    {
        uri = null;
        if (string.IsNullOrWhiteSpace(relayUrl) || !Uri.TryCreate(relayUrl, UriKind.Absolute, out var parsed))
        {
            return false;
        }

        var secure = parsed.Scheme == "wss" && parsed.IsDefaultPort &&
                     string.Equals(parsed.Host, RelayHost, StringComparison.OrdinalIgnoreCase);
        var loopback = allowLoopback && parsed.Scheme == "ws" && parsed.IsLoopback;
        if (!secure && !loopback)
        {
            return false;
        }

        uri = parsed;
        return true;
    }
}
