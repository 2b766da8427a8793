namespace Minoza.Scale.Agent.Client;

/// <summary>
/// Starts the app when the user logs on: an internet shortcut (.url) to the app's exe in the user's Startup
/// folder. Windows only.
/// </summary>
public static class StartupShortcut
{
    public static void Ensure(string installDirectory, string shortcutName)
    {
        if (!OperatingSystem.IsWindows())
            return;

        var exe = Path.Combine(installDirectory, Path.GetFileName(Environment.ProcessPath ?? string.Empty));
        File.WriteAllText(PathOf(shortcutName),
            $"[InternetShortcut]{Environment.NewLine}URL={new Uri(exe).AbsoluteUri}{Environment.NewLine}");
    }

    public static void Remove(string shortcutName)
    {
        if (!OperatingSystem.IsWindows())
            return;

        File.Delete(PathOf(shortcutName));
    }

    private static string PathOf(string shortcutName) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), shortcutName + ".url");
}
