/*
 * Connects the app to the local scale agent: it reports the app's status, follows remote-session
 * changes and exits when the agent asks. The constructor wires the agent events and pushes a fresh
 * status whenever settings are saved. Start opens the connection and, on a background task,
 * installs the agent and the startup shortcut.
 */
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Hardware.Printer;

namespace Minoza.Kitchen.Scale.Services;

public class ScaleAgentService : IDisposable
{
    public const string ShortcutName = "Noa. keuken";
    public const string MessagingScope = "kitchen";

    public static string InstallDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Minoza", "Kitchen");

    private readonly AgentConnection _connection = new();
    private readonly ScaleSettingsStore _settings;
    private readonly UpdateService _updates;
    private readonly IAppLifetime _lifetime;

    public ScaleAgentService(ScaleSettingsStore settings, UpdateService updates, IAppLifetime lifetime)
    {
        _settings = settings;
        _updates = updates;
        _lifetime = lifetime;
        _connection.RemoteSessionChanged += active =>
        {
            RemoteSessionActive = active;
            Changed?.Invoke();
        };
        _connection.ExitRequested += _lifetime.Exit;
        _settings.Changed += () => _connection.SendStatusAsync();
    }

    public bool RemoteSessionActive { get; private set; }

    public event Action? Changed;

    public void Start()
    {
        // The status callback builds a new AppStatus per request, so it reflects the current
        // settings and version.
        _connection.Start(() => Task.FromResult(Status()));
        _ = Task.Run(() =>
        {
            AgentInstaller.EnsureInstalled(MessagingScope);
            StartupShortcut.Ensure(InstallDirectory, ShortcutName);
        });
    }

    public Task StopRemoteSessionAsync() => _connection.StopRemoteSessionAsync();

    /// <summary>
    /// DepartmentName combines the fixed app label with the device name, so device K1 gives "Noa.
    /// keuken – K1".
    /// </summary>
    private AppStatus Status() => new()
    {
        AppName = ShortcutName,
        AppVersion = _updates.CurrentVersion,
        Architecture = Environment.Is64BitProcess ? "x64" : "x86",
        UpdateUrl = _updates.FeedUrl,
        ExePath = Environment.ProcessPath ?? string.Empty,
        DepartmentName = $"Noa. keuken – {_settings.Current.DeviceName}",
        ScaleType = (int)_settings.Current.ScaleType
    };

    public void Dispose() => _connection.Dispose();
}
