/*
 * Installs the agent exe from the app's base directory as an auto-start Windows service through
 * sc.exe and starts it, or stops and deletes that service. Off Windows both calls do nothing, and
 * installing also does nothing when the exe is missing.
 */
using System.Diagnostics;

namespace Minoza.Scale.Agent.Client;

/// <summary>
/// Installs and starts the agent as a Windows service from the agent exe shipped beside the app. Nothing to do on
/// other systems.
/// </summary>
public static class AgentInstaller
{
    public const string ServiceName = "MinozaScaleAgent";
    public const string AgentExe = "Minoza.Scale.Agent.exe";

    public static void EnsureInstalled(string messagingScope)
    {
        if (!OperatingSystem.IsWindows())
            return;

        var exe = Path.Combine(AppContext.BaseDirectory, AgentExe);
        if (!File.Exists(exe))
            return;

        // A nonzero query exit means there is no such service, so an existing service keeps its
        // binPath and scope, and start runs either way.
        if (Sc("query", ServiceName) != 0)
        {
            Sc("create", ServiceName, "binPath=", $"\"{exe}\" --scope {messagingScope}", "start=", "auto");
        }

        Sc("start", ServiceName);
    }

    public static void Uninstall()
    {
        if (!OperatingSystem.IsWindows())
            return;

        Sc("stop", ServiceName);
        Sc("delete", ServiceName);
    }

    private static int Sc(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("sc.exe") { UseShellExecute = false, CreateNoWindow = true };
        foreach (var argument in arguments)
            startInfo.ArgumentList.Add(argument);

        using var process = Process.Start(startInfo)!;
        process.WaitForExit();
        return process.ExitCode;
    }
}
