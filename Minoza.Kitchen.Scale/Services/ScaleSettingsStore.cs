/*
 * Holds the device settings and the app's startup configuration. AppConfig.Load reads
 * appsettings.json beside the executable and lets environment variables override it.
 * ScaleSettingsStore then loads settings.json from that data directory, fills gaps from the
 * config, and saves the shared Current instance on request.
 */
using System.Text.Json;
using Minoza.Kitchen.Core.Labels;
using Minoza.Scale.Hardware;

namespace Minoza.Kitchen.Scale.Services;

public class ScaleSettings
{
    public string ServerUrl { get; set; } = string.Empty;
    public string? ApiKey { get; set; }
    public string DeviceName { get; set; } = Environment.MachineName;
    public ScaleType ScaleType { get; set; } = ScaleType.Test;
    public int LabelHeight { get; set; } = LabelRenderer.DefaultHeight;
    public int SyncIntervalMinutes { get; set; } = 2;
    public bool UseSimulator { get; set; }

    /// <summary>
    /// Pairing needs both an API key and a server URL, and an empty string counts as missing.
    /// </summary>
    public bool IsPaired => !string.IsNullOrEmpty(ApiKey) && !string.IsNullOrEmpty(ServerUrl);
}

public class AppConfig
{
    /// Waar de data op het apparaat wordt opgeslagen.
    public string DataDirectory { get; set; } = @"C:\ScaleApp\Kitchen";
    public string ServerUrl { get; set; } = string.Empty;

    /// Waar de nieuwe versie vandaan wordt gehaald.
    public string UpdateUrl { get; set; } = string.Empty;

    public static AppConfig Load()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var config = File.Exists(path)
            ? JsonSerializer.Deserialize<AppConfig>(File.ReadAllText(path), JsonFile.Options) ?? new()
            : new AppConfig();
        // Een omgevingsvariabele gaat voor de instelling uit het bestand.
        config.ServerUrl = Environment.GetEnvironmentVariable("NOA_SERVER_URL") ?? config.ServerUrl;
        config.DataDirectory = Environment.GetEnvironmentVariable("NOA_DATA_DIR") ?? config.DataDirectory;
        return config;
    }
}

public class ScaleSettingsStore
{
    private readonly string _path;
    private readonly object _lock = new();

    public ScaleSettingsStore(AppConfig config)
    {
        _path = Path.Combine(config.DataDirectory, "settings.json");
        Current = JsonFile.Read<ScaleSettings>(_path) ?? new ScaleSettings { ServerUrl = config.ServerUrl };
        // Migrated values stay in memory only until Save writes them.
        if (Current.LabelHeight == OldDefaultLabelHeight) Current.LabelHeight = LabelRenderer.DefaultHeight;
        // A saved empty URL is replaced by the configured one on every start.
        if (string.IsNullOrEmpty(Current.ServerUrl)) Current.ServerUrl = config.ServerUrl;
    }

    /// De vroegere standaardhoogte van een etiket; wordt omgezet naar de huidige.
    private const int OldDefaultLabelHeight = 400;

    public ScaleSettings Current { get; }

    /// Wordt gemeld na elke wijziging.
    public event Action? Changed;

    public void Save()
    {
        // Callers change Current in place and then call Save; Changed fires after the write,
        // outside the lock.
        lock (_lock) JsonFile.Write(_path, Current);
        Changed?.Invoke();
    }
}
