/*
 * Runs the kitchen scale program's pages and services end to end against a simulated loadcell and
 * printer, with all data in a temporary folder. The constructor sets the Dutch culture, writes a
 * settings file asking for the simulator and points NOA_DATA_DIR at the folder, and only then
 * builds the services, so the store and settings read from that folder. bunit falls back to the
 * same provider for page dependencies. Each test fills the shared KitchenStore, renders a page,
 * clicks it and checks the store, outbox, navigation or printed label. Dispose stops the loadcell
 * and deletes the folder.
 */
using System.Globalization;
using Bunit;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.AspNetCore.Components;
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
using SixLabors.ImageSharp;

namespace Minoza.Kitchen.Scale.Tests;

/// The kitchen program's own services, built as MainWindow builds them (simulator loadcell and printer),
/// with the pages rendered by bunit.
public sealed class KitchenScaleTests : IDisposable
{
    /// <summary>
    /// Upper bound for WaitForAssertion on values that come from the loadcell readings rather than
    /// at render time.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private readonly string _dataDir = Directory.CreateTempSubdirectory("noa-keuken-").FullName;
    private readonly ServiceProvider _app;
    private readonly BunitContext _ui = new();
    private readonly KitchenStore _store;
    private readonly SimulatorWeightService _simulator;

    public KitchenScaleTests()
    {
        // Weights and totals are asserted with a decimal comma ("1,234 kg"), which nl-NL supplies
        // for this thread and for new threads.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("nl-NL");
        File.WriteAllText(Path.Combine(_dataDir, "settings.json"), """{ "useSimulator": true }""");
        // Must be set before AppServices.Build, which takes the data folder from it.
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", _dataDir);
        _app = AppServices.Build();
        // Services that bunit does not know come from the app's provider, so pages and the test
        // share the same singletons.
        _ui.Services.AddFallbackServiceProvider(_app);
        _store = _app.GetRequiredService<KitchenStore>();
        _simulator = _app.GetRequiredService<SimulatorWeightService>();
        // Starts the loadcell readings that the weighing pages and the PlateWeight changes depend
        // on; StopWeight in Dispose ends them.
        _app.GetRequiredService<WeightServiceFactory>().GetWeightService().StartWeight();
    }

    /// <summary>
    /// One product with a single chilled shelf life of 3 days; the printing tests derive their
    /// use-by dates from it.
    /// </summary>
    private static ProductDto Soup() => new()
    {
        Id = 1,
        Name = "Tomatensoep",
        ShelfLives = { new ShelfLifeDto { Storage = StorageType.Chilled, Value = 3, Unit = ShelfLifeUnit.Days } }
    };

    private void SetCatalog(Action<KitchenCatalog>? fill = null)
    {
        // The optional fill adds recipes or employees before the catalog is handed to the store.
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
        // Sync runs with no server set, and the start screen then shows no products and an
        // unpaired scale.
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
        // Each printed label image is counted here and disposed, because the test takes it from
        // the event.
        _app.GetRequiredService<SimulatorLabelPrinter>().LabelPrinted += label => { printed++; label.Dispose(); };
        var page = _ui.Render<LabelProduct>(p => p.Add(c => c.ProductId, 1));

        // The primary button prints a label with the product's only shelf life.
        await page.Find("button.primary").ClickAsync(new MouseEventArgs());

        Assert.Equal(1, printed);
        var batch = Assert.Single(_store.History);
        Assert.Equal("Tomatensoep", batch.ProductName);
        // A chilled life of 3 days ends at 23:59 on the third day after today.
        Assert.Equal(DateTime.Today.AddDays(3).AddHours(23).AddMinutes(59), batch.UseBy);
        // The printed batch is in the history, is queued in the outbox for upload and stays open
        // until it is closed.
        Assert.Equal(batch.Id, Assert.Single(_store.PeekOutbox()).Batch!.Id);
        Assert.Contains(_store.OpenBatches, b => b.Id == batch.Id);
    }

    [Fact]
    public async Task A_later_copy_that_fails_still_keeps_the_batch_of_the_labels_printed_before_it()
    {
        SetCatalog();
        // Built by hand so that the printer can be one whose roll runs out, while the store,
        // settings and sync are the app's own.
        var printer = new LabelPrintService(new RollRunsOutPrinter(1), _app.GetRequiredService<IPrinterSettingsService>(), _store,
            _app.GetRequiredService<ScaleSettingsStore>(), _app.GetRequiredService<SyncService>(), NullLogger<LabelPrintService>.Instance);
        var soup = Soup();

        // Three copies are asked for, but the printer manages only one.
        var result = await printer.PrintAsync(new LabelRequest { Product = soup, ShelfLife = soup.ShelfLives[0], Copies = 3 });

        Assert.Equal(PrinterStatus.EndOfRoll, result.Status);
        // The batch is still recorded, with the count of labels that did print, and is queued
        // once.
        Assert.Equal(1, Assert.Single(_store.History).LabelCount);
        Assert.Single(_store.PeekOutbox());
    }

    private sealed class RollRunsOutPrinter(int labels) : ILabelPrinter
    {
        private int _left = labels;
        /// <summary>
        /// Post-decrement: with labels = 1 the first call sees 1 &gt; 0 and succeeds, and each
        /// later call sees 0 or less and returns EndOfRoll.
        /// </summary>
        public PrinterStatus Print(Image label) => _left-- > 0 ? PrinterStatus.Success : PrinterStatus.EndOfRoll;
        public PrinterStatus Feed() => PrinterStatus.Normal;
        public PrinterStatus Calibrate() => PrinterStatus.Normal;
    }

    [Fact]
    public void A_batch_used_up_on_the_expiring_page_leaves_the_open_batches()
    {
        // A use-by two hours ahead puts the batch on the expiring page.
        _store.AddBatch(new BatchDto { Id = Guid.NewGuid(), Code = "100001", ProductId = 1, ProductName = "Tomatensoep", UseBy = DateTime.Now.AddHours(2) });
        var page = _ui.Render<Expiring>();

        // The success button marks the batch as used, which adds a close request at the end of the
        // outbox.
        page.Find("button.success").Click();

        Assert.Empty(_store.OpenBatches);
        Assert.Equal(BatchStatus.Used, _store.PeekOutbox().Last().Close!.Status);
    }

    [Fact]
    public void Free_weighing_shows_the_stable_weight_of_the_loadcell()
    {
        // The simulated plate reports 1.234 kg, which is shown with three decimals once the
        // reading is stable.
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
        // The 0.300 kg on the plate stands for the empty bowl.
        _simulator.PlateWeight = 0.300m;
        var page = _ui.Render<RecipeRun>(p => p.Add(c => c.RecipeId, 7));

        // "Bak staat klaar" tares the bowl, so later readings count from 0.300 kg.
        page.FindAll("button").Single(b => b.TextContent.Contains("Bak staat klaar")).Click();
        // Net 0.505 kg is 505 g against 500 g of flour, inside the ±10 g band that the rules give
        // for 500 g.
        _simulator.PlateWeight = 0.805m;

        page.WaitForAssertion(() => Assert.Contains("Goed zo!", page.Find(".weight-panel .status").TextContent), Wait);
    }

    [Fact]
    public void An_instruction_timer_of_an_hour_or_more_shows_its_hours()
    {
        // 90 minutes is an hour or more, so the timer is shown as h:mm:ss.
        SetCatalog(c => c.Recipes.Add(new RecipeDto { Id = 8, Name = "Brood", YieldQuantity = 1, YieldUnit = QuantityUnit.Piece, Steps = { new RecipeStepDto { Instruction = "Bakken", TimerMinutes = 90 } } }));

        var page = _ui.Render<RecipeRun>(p => p.Add(c => c.RecipeId, 8));

        Assert.Contains("1:30:00", page.Markup);
    }

    [Fact]
    public void The_kitchen_store_reads_back_its_catalog_and_outbox_files()
    {
        SetCatalog();
        var batch = new BatchDto { Id = Guid.NewGuid(), ProductId = 1, ProductName = "Tomatensoep", Storage = StorageType.Frozen, PreparedAt = DateTime.Now, UseBy = DateTime.Now.AddDays(30) };
        _store.AddBatch(batch);
        // The add and the close each queue one outbox entry, which is why two are pending after
        // the reload.
        _store.CloseBatch(new CloseBatchRequest { BatchId = batch.Id, Status = BatchStatus.Discarded, Reason = "Over datum", ClosedAt = DateTime.Now });

        // A second store on the same AppConfig sees only what the first one wrote to disk.
        var reloaded = new KitchenStore(_app.GetRequiredService<AppConfig>());

        Assert.True(File.Exists(Path.Combine(_dataDir, "outbox.json")));
        Assert.Equal("Tomatensoep", Assert.Single(reloaded.Catalog.Products).Name);
        Assert.Equal(2, reloaded.PendingCount);
        Assert.Equal(BatchStatus.Discarded, Assert.Single(reloaded.History).Status);
        Assert.Empty(reloaded.OpenBatches);
    }

    [Fact]
    public void Choosing_an_employee_sets_the_session_and_returns_to_the_page_that_asked()
    {
        SetCatalog(c => c.Employees.Add(new EmployeeDto { Id = 3, Name = "Sanne de Vries", Initials = "SV" }));
        var navigation = _ui.Services.GetRequiredService<NavigationManager>();
        // The return path is URL-encoded in the terug query; choosing an employee leads back to it
        // in decoded form.
        navigation.NavigateTo("medewerker?terug=etiket%2F1");
        var page = _ui.Render<EmployeeSelection>();

        // The only tile is the one employee in the catalog.
        page.Find("button.tile").Click();

        Assert.Equal("SV", _app.GetRequiredService<KitchenSession>().Employee!.Initials);
        Assert.Equal("etiket/1", navigation.ToBaseRelativePath(navigation.Uri));
    }

    [Fact]
    public void Thawing_a_frozen_batch_closes_it_and_opens_the_label_page_for_its_product()
    {
        SetCatalog();
        var frozen = new BatchDto { Id = Guid.NewGuid(), Code = "100002", ProductId = 1, ProductName = "Tomatensoep", Storage = StorageType.Frozen, PreparedAt = DateTime.Now.AddDays(-5), UseBy = DateTime.Now.AddDays(55) };
        _store.AddBatch(frozen);
        var page = _ui.Render<Freezer>();

        // Thawing closes the frozen batch as Ontdooid and opens the label page with the old batch
        // id in bron.
        page.Find("button.primary").Click();

        Assert.Equal(BatchStatus.Ontdooid, _store.PeekOutbox().Last().Close!.Status);
        Assert.Empty(_store.OpenBatches);
        var navigation = _ui.Services.GetRequiredService<NavigationManager>();
        Assert.Equal($"etiket/1?bron={frozen.Id}", navigation.ToBaseRelativePath(navigation.Uri));
    }

    [Fact]
    public void Stock_adds_up_the_open_batches_of_a_product_and_storage()
    {
        SetCatalog();
        // Two open chilled batches of 1.5 kg each, with different use-by dates, still make one
        // stock line.
        for (var i = 0; i < 2; i++)
            _store.AddBatch(new BatchDto { Id = Guid.NewGuid(), ProductId = 1, ProductName = "Tomatensoep", Storage = StorageType.Chilled, WeightKg = 1.5m, UseBy = DateTime.Now.AddDays(2 + i) });

        var line = Assert.Single(_ui.Render<Stock>().FindAll(".stock-line"));

        Assert.Equal("2×", line.QuerySelector(".count")!.TextContent);
        // 2 × 1.5 kg is shown as 3,000 kg.
        Assert.Contains("3,000 kg", line.TextContent);
    }

    [Fact]
    public async Task Reprint_prints_a_batch_from_the_history_again_with_its_code_and_stores_nothing()
    {
        SetCatalog();
        // 1439 minutes after midnight is 23:59, two days from today.
        _store.AddBatch(new BatchDto { Id = Guid.NewGuid(), Code = "123456", ProductId = 1, ProductName = "Tomatensoep", Storage = StorageType.Chilled, PreparedAt = DateTime.Now.AddDays(-1), UseBy = DateTime.Today.AddDays(2).AddMinutes(1439), LabelCount = 1 });
        var printed = 0;
        _app.GetRequiredService<SimulatorLabelPrinter>().LabelPrinted += label => { printed++; label.Dispose(); };
        var page = _ui.Render<Reprint>();

        await page.Find(".row-item button.btn").ClickAsync(new MouseEventArgs());

        Assert.Equal(1, printed);
        // A reprint adds no batch to the history.
        Assert.Single(_store.History);
        Assert.Equal("Opnieuw geprint · 123456", _app.GetRequiredService<ToastService>().Message);
    }

    [Fact]
    public async Task The_settings_page_stores_the_label_height_prints_a_test_label_at_it_and_finds_no_update()
    {
        SetCatalog();
        var height = 0;
        _app.GetRequiredService<SimulatorLabelPrinter>().LabelPrinted += label => { height = label.Height; label.Dispose(); };
        var page = _ui.Render<ScaleSettingsPage>();

        // The last stepper button raises the label height, and the test label is then printed at
        // the stored value.
        page.FindAll(".stepper button").Last().Click();
        await page.FindAll("button").Single(b => b.TextContent.Contains("Testetiket")).ClickAsync(new MouseEventArgs());

        Assert.Equal(280, height);
        // The height is written to settings.json in the data folder.
        Assert.Contains("\"labelHeight\": 280", File.ReadAllText(Path.Combine(_dataDir, "settings.json")));
        await page.FindAll("button").Single(b => b.TextContent.Contains("Zoek updates")).ClickAsync(new MouseEventArgs());
        Assert.Equal("Je hebt de nieuwste versie", _app.GetRequiredService<ToastService>().Message);
    }

    public void Dispose()
    {
        // The bunit context is disposed first, before the services its pages resolved; the
        // variable is cleared so the other test class can set its own folder.
        _ui.Dispose();
        _app.GetRequiredService<SimulatorWeightService>().StopWeight();
        _app.Dispose();
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", null);
        // The recursive delete also removes the catalog, outbox and settings files written during
        // the test.
        Directory.Delete(_dataDir, true);
    }
}
