namespace Minoza.Scale.Agent.Client;

/// <summary>What the scale app reports to the agent: who it is, where it is installed and where it updates from.</summary>
public class AppStatus
{
    public string AppName { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public string Architecture { get; set; } = string.Empty;
    public string? UpdateUrl { get; set; }
    public string ExePath { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
    public int? DepartmentId { get; set; }
    public int? ScaleType { get; set; }
    public string? BoardName { get; set; }
    public string? BoardSerial { get; set; }
    public string? VncHost { get; set; }
    public int? VncPort { get; set; }
}
