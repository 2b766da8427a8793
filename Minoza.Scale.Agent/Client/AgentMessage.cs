using System.Text.Json;
using System.Text.Json.Serialization;

namespace Minoza.Scale.Agent.Client;

/// <summary>
/// One line on the local channel between the scale app and the agent: a JSON object per line over a TCP
/// connection on 127.0.0.1.
/// </summary>
public record AgentMessage(string Type, AppStatus? Status = null, bool? Active = null)
{
    /// <summary>app → agent: <see cref="Status"/> holds the app's status.</summary>
    public const string StatusType = "status";

    /// <summary>app → agent: stop the remote session.</summary>
    public const string StopRemoteSessionType = "stop-remote-session";

    /// <summary>agent → app: a remote session is (<see cref="Active"/>) or is no longer running.</summary>
    public const string RemoteSessionType = "remote-session";

    /// <summary>agent → app: close the app (e.g. before an update).</summary>
    public const string ExitType = "exit";

    /// <summary>Environment variable with the agent's loopback port.</summary>
    public const string PortVariable = "MINOZA_AGENT_PORT";

    public const int DefaultPort = 47600;

    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    public static int Port =>
        int.TryParse(Environment.GetEnvironmentVariable(PortVariable), out var port) ? port : DefaultPort;

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    public static AgentMessage? Parse(string line) => JsonSerializer.Deserialize<AgentMessage>(line, Json);
}
