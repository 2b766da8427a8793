// Stands in for the kitchen scale's WinForms start (Program.Main and MainWindow.OnShown), which needs Windows:
// it builds the program's services as MainWindow does, starts the weight service, sync and agent link, and shows
// Routes in a browser through stubs/WebViewHost. POST /simulator/plate?kg=1.234[&unstable=true] does what the
// simulator window does to the simulator loadcell. Exit (settings page, agent) stops the host and ends the process;
// Restart ends it with exit code 3 and asks for a new start.
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Kitchen.Scale;
using Minoza.Kitchen.Scale.Components;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Hardware.Loadcell;
using Velopack;

VelopackApp.Build()
    .OnBeforeUninstallFastCallback(_ =>
    {
        AgentInstaller.Uninstall();
        StartupShortcut.Remove("Noa. keuken");
    })
    .Run();

var dutch = CultureInfo.GetCultureInfo("nl-NL");
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = dutch;
CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = dutch;

using var stop = new CancellationTokenSource();
using var services = AppServices.Build(new HostLifetime(stop));
var weight = services.GetRequiredService<WeightServiceFactory>().GetWeightService();
weight.StartWeight();
services.GetRequiredService<SyncService>().Start();
services.GetRequiredService<ScaleAgentService>().Start();

var port = int.Parse(Environment.GetEnvironmentVariable("KITCHEN_PORT") ?? "5100");
var wwwroot = Path.Combine(AppContext.BaseDirectory, "wwwroot");
Console.WriteLine($"Noa. keuken: http://127.0.0.1:{port}/");
await WebViewHost.BrowserHost.RunAsync(services, wwwroot, "index.html", typeof(Routes), "#app", port,
    app => app.MapPost("/simulator/plate", (decimal kg, bool? unstable) =>
    {
        var simulator = services.GetRequiredService<SimulatorWeightService>();
        simulator.PlateWeight = kg;
        simulator.ForceUnstable = unstable ?? false;
        return Results.Ok();
    }), stop.Token);
weight.StopWeight();

class HostLifetime(CancellationTokenSource stop) : IAppLifetime
{
    public void Exit() => stop.Cancel();

    public void Restart()
    {
        Console.WriteLine("Herstarten: start het programma opnieuw.");
        Environment.ExitCode = 3;
        stop.Cancel();
    }
}
