namespace Minoza.Scale.Core.Devices;

/// <summary>A started remote session: the relay URL to connect to (checked with RemoteSessionPolicy.IsAllowedRelayUrl).</summary>
public sealed record RemoteSession(string RelayUrl);
