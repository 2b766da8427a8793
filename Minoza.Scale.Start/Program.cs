/*
 * Starts the scale application: it sets Dutch culture for the current and all later threads, makes
 * the local data folders and builds a service container with the shared scale services, console
 * logging and an app lifetime tied to one cancellation source. Optional flags create the butcher
 * database and then seed the local one before the scale agent starts, and the browser host then
 * runs with an extra simulator endpoint until Exit cancels its token.
 */
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Minoza.Scale.Data;
using Minoza.Scale.Shared;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Infrastructure;
using Newtonsoft.Json;
using Velopack;

namespace Minoza.Scale.Start;

static class Program
{
    static async Task Main(string[] args)
    {
        // Called before any other start-up work so that the update library can handle its install
        // and update hooks first.
        VelopackApp.Build().Run();

        var dutch = CultureInfo.GetCultureInfo("nl-NL");
        CultureInfo.CurrentCulture = dutch;
        // The default-thread settings also cover threads created later, so numbers there use a
        // comma as well: 12.5 is formatted as "12,5".
        CultureInfo.DefaultThreadCurrentCulture = dutch;
        CultureInfo.CurrentUICulture = dutch;
        CultureInfo.DefaultThreadCurrentUICulture = dutch;

        var scale = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "scale");
        Directory.CreateDirectory(Path.Combine(scale, "images"));
        Directory.CreateDirectory(Path.Combine(scale, "promotions"));

        using var stop = new CancellationTokenSource();
        var services = new ServiceCollection();
        // The simulator is on only when the variable is exactly "1"; leaving it unset or giving
        // any other value keeps it off.
        services.AddScaleShared(new LoadcellSimulatorOptions
        {
            Enabled = Environment.GetEnvironmentVariable("SHOP_SIMULATOR") == "1"
        });
        services.AddLogging(logging => logging.AddConsole());
        services.AddSingleton<IAppLifetimeService>(new AppLifetime(stop));
        await using var provider = services.BuildServiceProvider();

        // The butcher database from Slagerij.Core.Data's model (all tables + seed), as no migration makes the later tables.
        if (args.Contains("--create-butcher-db"))
        {
            using var butcher = provider.GetRequiredService<IDbConnectionFactory>().CreateButcherConnection();
            Console.WriteLine(butcher.Database.EnsureCreated() ? "Slagerij-database aangemaakt" : "Slagerij-database bestond al");
        }

        if (args.Contains("--seed"))
            Seed(provider.GetRequiredService<IDbConnectionFactory>(), Path.Combine(AppContext.BaseDirectory, "seed.json"));

        provider.StartScaleAgent();

        // A non-numeric SHOP_PORT makes int.Parse throw, so start-up ends before the host runs.
        var port = int.Parse(Environment.GetEnvironmentVariable("SHOP_PORT") ?? "5200");
        Console.WriteLine($"Weegschaal: http://127.0.0.1:{port}/");
        await WebViewHost.BrowserHost.RunAsync(provider, Path.Combine(AppContext.BaseDirectory, "wwwroot"), "index.html",
            typeof(Routes), "#app", port,
            app => app.MapPost("/simulator/plate", (decimal kg, bool? unstable) =>
            {
                // Resolved again on each request. For example, POST /simulator/plate?kg=1.25 sets
                // a plate weight of 1.25, and because unstable is left out, ForceUnstable becomes
                // false.
                var simulator = provider.GetRequiredService<SimulatorWeightService>();
                simulator.PlateWeight = kg;
                simulator.ForceUnstable = unstable ?? false;
                return Results.Ok();
            }), stop.Token);
    }

    // Tries without a back office: the rows of seed.json (department, group, products, label) into the local db.
    private static void Seed(IDbConnectionFactory factory, string file)
    {
        // A missing seed.json throws here, which ends Main before the host starts.
        var seed = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(file))!;
        using var db = factory.GetLocalDb();
        // InsertOrReplace writes each row by its key, so running --seed again overwrites those
        // rows instead of adding duplicates.
        foreach (var rows in new System.Collections.IEnumerable[] { seed.Departments, seed.ProductGroups, seed.Products, seed.Labels, seed.LabelItems })
            foreach (var row in rows)
                db.InsertOrReplace(row);
        Console.WriteLine($"Seed: {seed.Products.Count} producten in {file}");
    }

    /// <summary>
    /// The lists start empty, so a list that seed.json leaves out is simply skipped by the loop.
    /// </summary>
    private class SeedData
    {
        public List<Department> Departments { get; set; } = new();
        public List<ProductGroup> ProductGroups { get; set; } = new();
        public List<Product> Products { get; set; } = new();
        public List<Label> Labels { get; set; } = new();
        public List<LabelItem> LabelItems { get; set; } = new();
    }

    // Exit ends the run here by stopping the host; on Windows it would close the window.
    private class AppLifetime(CancellationTokenSource stop) : IAppLifetimeService
    {
        public void Exit() => stop.Cancel();
    }
}
