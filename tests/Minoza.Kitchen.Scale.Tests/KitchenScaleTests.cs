using System.Globalization;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components;
using Minoza.Kitchen.Scale.Components.Pages;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Hardware.Printer;

namespace Minoza.Kitchen.Scale.Tests;

/// The kitchen program's own services, built as MainWindow builds them (simulator loadcell and printer),
/// with the pages rendered by bunit.
public sealed class KitchenScaleTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private readonly string _dataDir = Directory.CreateTempSubdirectory("noa-keuken-").FullName;
    private readonly ServiceProvider _app;
    private readonly BunitContext _ui = new();
    private readonly KitchenStore _store;
    private readonly SimulatorWeightService _simulator;

    public KitchenScaleTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("nl-NL");
        File.WriteAllText(Path.Combine(_dataDir, "settings.json"), """{ "useSimulator": true }""");
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", _dataDir);
        _app = AppServices.Build();
        _ui.Services.AddFallbackServiceProvider(_app);
        _store = _app.GetRequiredService<KitchenStore>();
        _simulator = _app.GetRequiredService<SimulatorWeightService>();
        _app.GetRequiredService<WeightServiceFactory>().GetWeightService().StartWeight();
    }

    private static ProductDto Soup() => new()
    {
        Id = 1,
        Name = "Tomatensoep",
        ShelfLives = { new ShelfLifeDto { Storage = StorageType.Chilled, Value = 3, Unit = ShelfLifeUnit.Days } }
    };

    private void SetCatalog(Action<KitchenCatalog>? fill = null)
    {
        var catalog = new KitchenCatalog { GeneratedAt = DateTime.Now, BusinessName = "Keuken", Products = { Soup() } };
        fill?.Invoke(catalog);
        _store.SetCatalog(catalog);
    }

    [Fact]
    public async Task The_start_screen_is_routed_and_shows_an_unpaired_scale()
    {
        // LabelPreviewHost asks its own IServiceProvider, which under bunit is not the fallback.
        _ui.Services.AddSingleton(_app.GetRequiredService<ScaleHardwareOptions>());
        _ui.Services.AddSingleton(_app.GetRequiredService<SimulatorLabelPrinter>());
        await _app.GetRequiredService<SyncService>().SyncNowAsync();

        var shell = _ui.Render<Routes>();

        Assert.Contains("Nog geen producten", shell.Markup);
        Assert.Contains("Niet gekoppeld", shell.Find(".topbar .chip").TextContent);
    }

    [Fact]
    public async Task Printing_a_label_on_the_simulator_keeps_the_batch_in_history_and_outbox()
    {
        SetCatalog();
        var printed = 0;
        _app.GetRequiredService<SimulatorLabelPrinter>().LabelPrinted += label => { printed++; label.Dispose(); };
        var page = _ui.Render<LabelProduct>(p => p.Add(c => c.ProductId, 1));

        await page.Find("button.primary").ClickAsync(new MouseEventArgs());

        Assert.Equal(1, printed);
        var batch = Assert.Single(_store.History);
        Assert.Equal("Tomatensoep", batch.ProductName);
        Assert.Equal(DateTime.Today.AddDays(3).AddHours(23).AddMinutes(59), batch.UseBy);
        Assert.Equal(batch.Id, Assert.Single(_store.PeekOutbox()).Batch!.Id);
        Assert.Contains(_store.OpenBatches, b => b.Id == batch.Id);
    }

    [Fact]
    public void A_batch_used_up_on_the_expiring_page_leaves_the_open_batches()
    {
        _store.AddBatch(new BatchDto { Id = Guid.NewGuid(), Code = "100001", ProductId = 1, ProductName = "Tomatensoep", UseBy = DateTime.Now.AddHours(2) });
        var page = _ui.Render<Expiring>();

        page.Find("button.success").Click();

        Assert.Empty(_store.OpenBatches);
        Assert.Equal(BatchStatus.Used, _store.PeekOutbox().Last().Close!.Status);
    }

    [Fact]
    public void Free_weighing_shows_the_stable_weight_of_the_loadcell()
    {
        _simulator.PlateWeight = 1.234m;
        var page = _ui.Render<FreeWeigh>();

        page.WaitForAssertion(() =>
        {
            Assert.Equal("1,234 kg", page.Find(".free-weight .value").TextContent);
            Assert.Contains("Stabiel", page.Find(".free-weight .status").TextContent);
        }, Wait);
    }

    [Fact]
    public void A_recipe_weigh_step_is_on_target_within_tolerance_after_the_bowl_is_tared()
    {
        SetCatalog(c => c.Recipes.Add(new RecipeDto
        {
            Id = 7,
            Name = "Beslag",
            YieldQuantity = 1,
            YieldUnit = QuantityUnit.Piece,
            Ingredients = { new RecipeIngredientDto { Name = "Bloem", Quantity = 500, Unit = QuantityUnit.Gram, Weigh = true } }
        }));
        _simulator.PlateWeight = 0.300m;
        var page = _ui.Render<RecipeRun>(p => p.Add(c => c.RecipeId, 7));

        page.FindAll("button").Single(b => b.TextContent.Contains("Bak staat klaar")).Click();
        _simulator.PlateWeight = 0.805m;

        page.WaitForAssertion(() => Assert.Contains("Goed zo!", page.Find(".weight-panel .status").TextContent), Wait);
    }

    [Fact]
    public void The_kitchen_store_reads_back_its_catalog_and_outbox_files()
    {
        SetCatalog();
        var batch = new BatchDto { Id = Guid.NewGuid(), ProductId = 1, ProductName = "Tomatensoep", Storage = StorageType.Frozen, PreparedAt = DateTime.Now, UseBy = DateTime.Now.AddDays(30) };
        _store.AddBatch(batch);
        _store.CloseBatch(new CloseBatchRequest { BatchId = batch.Id, Status = BatchStatus.Discarded, Reason = "Over datum", ClosedAt = DateTime.Now });

        var reloaded = new KitchenStore(_app.GetRequiredService<AppConfig>());

        Assert.True(File.Exists(Path.Combine(_dataDir, "outbox.json")));
        Assert.Equal("Tomatensoep", Assert.Single(reloaded.Catalog.Products).Name);
        Assert.Equal(2, reloaded.PendingCount);
        Assert.Equal(BatchStatus.Discarded, Assert.Single(reloaded.History).Status);
        Assert.Empty(reloaded.OpenBatches);
    }

    public void Dispose()
    {
        _ui.Dispose();
        _app.GetRequiredService<SimulatorWeightService>().StopWeight();
        _app.Dispose();
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", null);
        Directory.Delete(_dataDir, true);
    }
}
