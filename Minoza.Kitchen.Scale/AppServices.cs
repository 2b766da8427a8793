/*
 * Builds the application's dependency-injection container. It loads the configuration, makes sure
 * the data directory exists, and registers the Blazor web view, debug logging, scale hardware and
 * the app's own services as singletons.
 */
using Minoza.Kitchen.Scale.Components;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Loadcell;
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Minoza.Kitchen.Scale;

public static class AppServices
{
    // lifetime: the start's own; without one the WinForms window's (AppLifetime).
    public static ServiceProvider Build(IAppLifetime? lifetime = null)
    {
        var config = AppConfig.Load();
        // Runs before the settings store and services are created, so anything using the data
        // directory finds it in place.
        Directory.CreateDirectory(config.DataDirectory);

        var settingsStore = new ScaleSettingsStore(config);

        var services = new ServiceCollection();
        services.AddWindowsFormsBlazorWebView();
        services.AddLogging(logging => logging.AddDebug());
        // Scale type and simulator flag are copied from the stored settings at build time, so a
        // later settings change reaches the hardware registration only when the container is built
        // again.
        services.AddScaleHardware(new ScaleHardwareOptions
        {
            ScaleType = settingsStore.Current.ScaleType,
            UseSimulator = settingsStore.Current.UseSimulator,
        });

        services.AddSingleton(config);
        services.AddSingleton(settingsStore);
        services.AddSingleton<KitchenStore>();
        services.AddSingleton<KitchenApiClient>();
        services.AddSingleton<SyncService>();
        services.AddSingleton<LabelPrintService>();
        services.AddSingleton<KitchenSession>();
        services.AddSingleton<UpdateService>();
        // A lifetime passed in by the caller replaces the default AppLifetime.
        if (lifetime is null)
            services.AddSingleton<IAppLifetime, AppLifetime>();
        else
            services.AddSingleton(lifetime);
        services.AddSingleton<ToastService>();
        services.AddSingleton<ScaleAgentService>();
        // Passing true turns on scope validation, so resolving a scoped service from the root
        // provider throws.
        return services.BuildServiceProvider(true);
    }
}
