using System.Globalization;
using Bunit;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Minoza.Scale.Data;
using Minoza.Scale.Shared;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.Appointments;
using Minoza.Scale.Tests;
using Minoza.Scale.Shared.Components.Labeling;
using Minoza.Scale.Shared.Components.ScaleSettings;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Minoza.Scale.Shared.Tests;

// The shop jobs through the composition root's real services (simulator loadcell, no USB printer), with a
// fresh SQLite file per test; only the window is left out (bUnit renders the components).
[Collection("SHOP_DB_PATH")]
public class ShopJobTests : BunitContext, IAsyncLifetime
{
    // The bus (EasyNetQ) only disposes asynchronously.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
    async Task IAsyncLifetime.DisposeAsync() => await base.DisposeAsync();

    private sealed class Lifetime : IAppLifetimeService
    {
        public void Exit() { }
    }

    private readonly IDbConnectionFactory _db;

    public ShopJobTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("nl-NL");
        Environment.SetEnvironmentVariable("SHOP_DB_PATH", Path.Combine(Directory.CreateTempSubdirectory().FullName, "db", "data.db"));
        Environment.SetEnvironmentVariable("TELSAFEN_DB", "server=127.0.0.1;port=3307;user=root;password=;database=caspos");
        Environment.SetEnvironmentVariable("SHOP_PROBE_HOST", "127.0.0.1");
        Services.AddScaleShared(new LoadcellSimulatorOptions { Enabled = true });
        Services.AddSingleton<IAppLifetimeService, Lifetime>();
        JSInterop.Mode = JSRuntimeMode.Loose;
        _db = Services.GetRequiredService<IDbConnectionFactory>();
    }

    private void Seed()
    {
        Services.GetRequiredService<IMediator>().Send(new GetDeviceSettings()).Wait();
        using var db = _db.GetLocalDb();
        db.Insert(new Department { Id = 1, Name = "Winkel" });
        db.Insert(new ProductGroup { Id = 1, DepartmentId = 1, Name = "Vlees", Order = 1 });
        db.Insert(new Product { Id = 1, Name = "Kipfilet", Price = 14.95m, DepartmentId = 1, IsActive = true, ProductGroupId = 1, PluCode = 102, LabelId = 1, Unit = Data.Unit.Kilogram });
        db.Insert(new Product { Id = 2, Name = "Goudse kaas", Price = 16.80m, DepartmentId = 1, IsActive = true, ProductGroupId = 1, PluCode = 201, LabelId = 1, Unit = Data.Unit.Kilogram });
        db.Insert(new Label { Id = 1, Width = 432, Height = 200 });
        db.Insert(new LabelItem { LabelId = 1, Type = ItemType.Text, Content = "[PRODUCT_NAME] [SCALE_PRICE]", FontSize = 24, IsMainItem = true, Left = 10, Top = 10, MaxChars = 40, MaxRows = 1, RowHeight = 30 });
    }

    [Fact]
    public void First_start_on_an_empty_db_creates_the_settings_row_and_shows_the_home_screen()
    {
        var cut = Render<Routes>();

        cut.WaitForAssertion(() => Assert.Contains("Kies een product", cut.Markup), TimeSpan.FromSeconds(10));
        using var db = _db.GetLocalDb();
        Assert.Equal(1, db.Table<DeviceSettings>().Count());
    }

    [Fact]
    public void A_weighed_product_is_priced_and_its_label_shown_by_the_printer_simulator()
    {
        Seed();
        var cut = Render<Routes>();
        cut.WaitForAssertion(() => Assert.Contains("Kipfilet", cut.Markup), TimeSpan.FromSeconds(10));
        Services.GetRequiredService<SimulatorWeightService>().PlateWeight = 0.5m;

        cut.WaitForAssertion(() => cut.FindAll("button.product-item").First(b => b.TextContent.Contains("Kipfilet")).Click(), TimeSpan.FromSeconds(10));
        cut.WaitForAssertion(() => Assert.Contains("7,48", cut.Markup), TimeSpan.FromSeconds(10));
        Assert.Equal("Kipfilet", Services.GetRequiredService<ProductDataService>().ProductData.Product.Name);
        cut.WaitForAssertion(() => Assert.Contains("readout weight stable", cut.Markup), TimeSpan.FromSeconds(10));
        cut.WaitForAssertion(() => cut.FindAll("button.print").Single(b => !b.HasAttribute("disabled")).Click(), TimeSpan.FromSeconds(10));

        cut.WaitForAssertion(() => Assert.Contains("data:image/png;base64,", cut.Markup), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task A_failing_print_reports_its_failure()
    {
        using (var db = _db.GetLocalDb()) // a label, but no settings row for its offsets yet
            db.Insert(new Label { Id = 1, Width = 432, Height = 200 });

        await Assert.ThrowsAnyAsync<Exception>(() => Services.GetRequiredService<IMediator>().Send(
            new PrintLabelRequest { LabelId = 1, Product = new Product { Name = "Kipfilet" }, Weight = 0.5m }));
    }

    [Fact]
    public async Task A_department_change_shows_the_groups_of_the_new_department()
    {
        Seed();
        using (var db = _db.GetLocalDb())
        {
            for (var id = 2; id <= 5; id++)
                db.Insert(new ProductGroup { Id = id, DepartmentId = 1, Name = "Groep " + id, Order = id });
            db.Insert(new Department { Id = 2, Name = "Kaas" });
            db.Insert(new ProductGroup { Id = 6, DepartmentId = 2, Name = "Zuivel", Order = 1 });
        }
        var cut = Render<Routes>();
        cut.WaitForAssertion(() => Assert.Contains("Kipfilet", cut.Markup), TimeSpan.FromSeconds(10));
        cut.WaitForAssertion(() => cut.FindAll(".group-page-selector").Last().Click()); // the second page of groups
        cut.WaitForAssertion(() => Assert.Contains("Groep 5", cut.Markup));

        var mediator = Services.GetRequiredService<IMediator>();
        var settings = await mediator.Send(new GetDeviceSettings());
        settings.ScaleDepartment = 2;
        await mediator.Send(new UpdateDeviceSettings(settings));

        cut.WaitForAssertion(() => Assert.Contains("Zuivel", cut.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void The_settings_screen_opens_with_the_pin_of_its_setting()
    {
        Environment.SetEnvironmentVariable("SHOP_SETTINGS_PIN", "1234");
        try
        {
            var cut = Render<Components.Settings.Settings>();
            foreach (var key in "1234")
                cut.FindAll("button.key").First(b => b.TextContent.Trim() == key.ToString()).Click();
            cut.Find("button.enter").Click();

            cut.WaitForAssertion(() => Assert.Contains("settings-nav", cut.Markup));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SHOP_SETTINGS_PIN", null);
        }
    }

    [Fact]
    public void Search_filters_the_products_by_the_typed_text()
    {
        Seed();
        var cut = Render<Search>();
        cut.WaitForElement("button");

        foreach (var key in "KAA")
            cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == key.ToString()).Click());

        cut.WaitForAssertion(() =>
        {
            Assert.Contains("Goudse", cut.Markup, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain("Kipfilet", cut.Markup, StringComparison.OrdinalIgnoreCase);
        });
    }

    [Fact]
    public async Task Appointments_are_added_edited_and_deleted()
    {
        var mediator = Services.GetRequiredService<IMediator>();
        var day = DateTime.Today.AddHours(10);

        await mediator.Send(new AddOrEditAppointment { CustomerName = "Jansen", Date = day });
        var saved = Assert.Single(await mediator.Send(new GetAppoiments(DateTime.Today, DateTime.Today.AddDays(4))));
        var edit = await mediator.Send(new GetAppointmentById(saved.Id));
        edit.CustomerName = "De Vries";
        await mediator.Send(edit);
        Assert.Equal("De Vries", Assert.Single(await mediator.Send(new GetAppoiments(DateTime.Today, DateTime.Today.AddDays(4)))).CustomerName);

        await mediator.Send(new DeleteAppointment(saved.Id));
        Assert.Empty(await mediator.Send(new GetAppoiments(DateTime.Today, DateTime.Today.AddDays(4))));
    }

    [Fact]
    public async Task General_settings_are_saved_in_the_settings_row()
    {
        var mediator = Services.GetRequiredService<IMediator>();
        var settings = await mediator.Send(new GetDeviceSettings());

        settings.UseSelfService = true;
        settings.TopOffset = 12;
        await mediator.Send(new UpdateDeviceSettings(settings));

        var stored = await mediator.Send(new GetDeviceSettings());
        Assert.True(stored.UseSelfService);
        Assert.Equal(12, stored.TopOffset);
    }

    [Fact]
    public void A_scan_goes_to_the_claiming_page_else_routes_by_length()
    {
        var claimed = new List<string>();
        var cut = Render<BarcodeScanner>();
        var navigation = Services.GetRequiredService<NavigationManager>();

        cut.Find("input").Change("123456789012345678");
        Assert.EndsWith("/butcher/stock/clearance/123456789012345678", navigation.Uri);

        using (Services.GetRequiredService<ScanService>().TakeOver(code => { claimed.Add(code); return Task.FromResult(true); }))
            cut.Find("input").Change("1234567890");
        Assert.Equal(["1234567890"], claimed);
        Assert.EndsWith("/butcher/stock/clearance/123456789012345678", navigation.Uri);
    }
    [Fact]
    public void Without_a_settings_row_the_printer_is_reported_missing_and_an_offset_is_not_applied()
    {
        Assert.Throws<InvalidOperationException>(() => Services.GetRequiredService<Minoza.Scale.Hardware.Printer.IUsbDeviceFactory>().OpenUsbDevice());
        Assert.False(Services.GetRequiredService<IPrinterSettingsService>().SetOffset(12));
    }

    [Fact]
    public void A_Drarevex_loadcell_whose_driver_does_not_open_reports_no_weights()
    {
        var loadcell = Services.GetRequiredService<DrarevexWeightService>();
        var changes = 0;
        loadcell.OnChange += () => changes++;

        // the reading ticks every 120 ms once started; the first may take a moment in a fresh process
        loadcell.StartWeight(false);
        Thread.Sleep(1500);
        loadcell.StopWeight();

        Assert.Equal(0, changes);
    }

    [Fact]
    public async Task The_label_printer_reports_a_busy_chunk_and_an_empty_roll_instead_of_printing_on()
    {
        using var label = new Image<Rgba32>(432, 272);
        // four commands, then the label's 14688 bytes in four chunks, of which the first finds the printer busy
        var busy = new BenchPrinter(n => n == 5 ? ErrorCode.Device_Busy : ErrorCode.None, []);
        Assert.Equal(PrinterUtils.PrinterStatus.Error, new PrinterService(NullLogger<PrinterService>.Instance, null!, null!, busy).PrintLabel(label));
        Assert.Equal(5, busy.Written.Count);

        var endOfRoll = new BenchPrinter(_ => ErrorCode.None, [0x31, 0x15, 0xBE]);
        var printer = new PrinterService(NullLogger<PrinterService>.Instance, null!, null!, endOfRoll);
        await printer.PrintLabelListAsync([label, label]).WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0, printer.PrintedCount);
        Assert.Equal(8, endOfRoll.Written.Count);
    }
}
