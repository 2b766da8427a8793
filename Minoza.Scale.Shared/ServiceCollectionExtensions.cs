using Blazored.Modal;
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Hardware.Board;
using Minoza.Scale.Shared.Hardware.Board.Drarevex;
using Minoza.Scale.Shared.Hardware.Board.Jida;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using Microsoft.Extensions.DependencyInjection;

namespace Minoza.Scale.Shared;

public static class ServiceCollectionExtensions
{
    // What the shop/butcher screens inject and the handlers take. Loadcell, settings broadcast and the
    // customer-screen feed are singletons so every window shares them; what holds the window's modal
    // host (printer, toasts, page title, scanner) is scoped. IAppLifetimeService comes from the start.
    public static IServiceCollection AddScaleShared(
        this IServiceCollection services,
        LoadcellSimulatorOptions simulatorOptions)
    {
        services.AddBlazorWebView();
        services.AddLogging();
        services.AddMediatR(typeof(Routes).Assembly);
        services.AddBlazoredModal();

        services.AddSingleton(simulatorOptions);
        services.AddSingleton<IDbConnectionFactory, DbConnectionFactory>();
        services.AddSingleton<IInternetService, InternetService>();
        services.AddSingleton<UcWeightService>();
        services.AddSingleton<DrarevexWeightService>();
        services.AddSingleton<SimulatorWeightService>();
        services.AddSingleton<WeightFactory>();

        services.AddTransient<Minoza.Scale.Hardware.Printer.IUsbDeviceFactory, UsbDeviceFactory>();
        services.AddScoped<IPrinterService, PrinterService>();
        services.AddTransient<IPrinterSettingsService, PrinterSettingsService>();
        services.AddSingleton<LabelService>();

        services.AddScoped<AlertService>();
        services.AddScoped<PageStateService>();
        services.AddScoped<ScanService>();
        services.AddSingleton<SettingsChangeService>();
        services.AddSingleton<ProductDataService>();
        services.AddSingleton<AuthorizationStateService>();

        services.AddSingleton<ICloudStorageService, CloudStorageService>();
        services.AddSingleton<ITelsaFenClient>(_ => new TelsaFenClient(new HttpClient()));
        services.AddSingleton<ScaleJobSubscriberService>();
        EasyNetQ.RabbitHutch.AddEasyNetQ(services, ScaleJobSubscriberService.ConnectionString);
        services.AddSingleton<AgentConnection>();
        services.AddSingleton<RemoteSessionService>();

        // The board that goes with the chosen loadcell; none for the simulator or a type without one.
        services.AddSingleton<IBoardService>(sp =>
        {
            using var db = sp.GetRequiredService<IDbConnectionFactory>().GetLocalDb();
            return db.Table<DeviceSettings>().FirstOrDefault()?.ScaleType switch
            {
                ScaleType.Fresh or ScaleType.Fresh2 => new KeapiBoardService(sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<KeapiBoardService>>()),
                ScaleType.UC or ScaleType.UcGeit => new JidaBoardService(sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<JidaBoardService>>()),
                _ => null!
            };
        });
        return services;
    }

    // The agent link, started as Minoza.Kitchen.Scale's ScaleAgentService does: the app's status (GetAppStatus) goes to the agent on
    // every (re)connect and after a settings change; the agent's exit request closes the app.
    public static void StartScaleAgent(this IServiceProvider provider)
    {
        var agent = provider.GetRequiredService<AgentConnection>();
        agent.ExitRequested += provider.GetRequiredService<IAppLifetimeService>().Exit;
        provider.GetRequiredService<SettingsChangeService>().OnChange += () => _ = agent.SendStatusAsync();
        agent.Start(() => provider.GetRequiredService<IMediator>().Send(new Minoza.Scale.Shared.Components.Layout.GetAppStatus()));
    }
}
