/*
 * Turns a label request into a batch record, renders it and sends it to the label printer, then
 * stores and syncs the batch when at least one copy came out. PrintAsync builds the batch with
 * CreateBatch and prints through PrintBatchAsync, which serializes jobs with a semaphore and runs
 * the blocking printer calls on the thread pool. Each copy goes through PrintWithRetry, and a
 * partial run lowers LabelCount so that PrintAsync still records it. ReprintAsync reuses an
 * existing batch without storing it, and PrinterMessages turns a printer status into a message for
 * the user.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Core.Labels;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Printer;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;
using Image = SixLabors.ImageSharp.Image;

namespace Minoza.Kitchen.Scale.Services;

/// De details die het keukenapparaat kent; de rest komt uit het product.
public class LabelRequest
{
    public required ProductDto Product { get; init; }
    public required ShelfLifeDto ShelfLife { get; init; }
    public int? RecipeId { get; init; }
    public decimal? WeightKg { get; init; }
    public DateTime PreparedAt { get; init; } = DateTime.Now;
    public int Copies { get; init; } = 1;
    public EmployeeDto? Employee { get; init; }
    public Guid? SourceBatchId { get; init; }
}

public record PrintResult(PrinterStatus Status, BatchDto? Batch)
{
    /// <summary>
    /// Success is also false for partial runs, even though Batch is then set.
    /// </summary>
    public bool Success => Status == PrinterStatus.Normal;
}

/// Print een label en legt de batch vast.
public class LabelPrintService
{
    private readonly ILabelPrinter _printer;
    private readonly IPrinterSettingsService _printerSettings;
    private readonly KitchenStore _store;
    private readonly ScaleSettingsStore _settings;
    private readonly SyncService _sync;
    private readonly ILogger<LabelPrintService> _logger;
    private readonly Lazy<LabelRenderer> _renderer = new(() => new LabelRenderer());
    private readonly SemaphoreSlim _printing = new(1, 1);

    public LabelPrintService(
        ILabelPrinter printer,
        IPrinterSettingsService printerSettings,
        KitchenStore store,
        ScaleSettingsStore settings,
        SyncService sync,
        ILogger<LabelPrintService> logger)
    {
        _printer = printer;
        _printerSettings = printerSettings;
        _store = store;
        _settings = settings;
        _sync = sync;
        _logger = logger;
    }

    public BatchDto CreateBatch(LabelRequest request)
    {
        var id = Guid.NewGuid();
        // MayContain keeps only the bits not already in Allergens, so allergens 0b0011 and
        // may-contain 0b0110 give 0b0100. RecipeId falls back to the product's recipe when the
        // request has none.
        var allergens = request.Product.Allergens;
        return new BatchDto
        {
            Id = id,
            Code = BatchCode.FromId(id),
            ProductId = request.Product.Id,
            ProductName = request.Product.Name,
            RecipeId = request.RecipeId ?? request.Product.RecipeId,
            Storage = request.ShelfLife.Storage,
            PreparedAt = request.PreparedAt,
            UseBy = ShelfLife.CalculateUseBy(request.PreparedAt, request.ShelfLife.Value, request.ShelfLife.Unit),
            WeightKg = request.WeightKg,
            LabelCount = request.Copies,
            EmployeeId = request.Employee?.Id,
            EmployeeInitials = request.Employee?.Initials,
            Allergens = allergens,
            // Wat sowieso op het etiket staat, hoeft er niet nog een keer bij.
            MayContain = request.Product.MayContain & ~allergens,
            DeviceName = _settings.Current.DeviceName,
            SourceBatchId = request.SourceBatchId
        };
    }

    public async Task<PrintResult> PrintAsync(LabelRequest request)
    {
        var batch = CreateBatch(request);
        var status = await PrintBatchAsync(batch, request.ShelfLife.Unit, request.Copies);
        // There are three outcomes. If all copies printed, the batch is stored. If only some
        // printed, LabelCount is below Copies, so the batch is stored with the failure status. If
        // none printed, LabelCount still equals Copies and nothing is stored. Example: with Copies
        // 3 and a failed third copy, LabelCount becomes 2 and the batch is kept.
        if (status != PrinterStatus.Normal && batch.LabelCount == request.Copies) return new PrintResult(status, null);

        _store.AddBatch(batch);
        // The batch is already queued in the store's outbox before the sync is triggered.
        _sync.TriggerSync();
        return new PrintResult(status, batch);
    }

    /// Herdruk zonder op te slaan — zelfde label, zelfde batchnummer.
    public Task<PrinterStatus> ReprintAsync(BatchDto batch)
    {
        // The unit is not stored on the batch, so it is inferred: a use-by time of exactly 23:59
        // counts as day-based, and anything else as hours.
        var unit = batch.UseBy.TimeOfDay == new TimeSpan(23, 59, 0)
            ? ShelfLifeUnit.Days : ShelfLifeUnit.Hours;
        return PrintBatchAsync(batch, unit, 1);
    }

    public Image Render(BatchDto batch, ShelfLifeUnit unit)
    {
        // The label height setting is clamped to 100–999, so 1200 renders at 999 and 50 at 100.
        return _renderer.Value.Render(new LabelContent
        {
            BusinessName = _store.Catalog.BusinessName,
            Footer = _store.Catalog.LabelFooter,
            ProductName = batch.ProductName,
            PreparedAt = batch.PreparedAt,
            UseBy = batch.UseBy,
            ShelfLifeUnit = unit,
            Storage = batch.Storage,
            WeightKg = batch.WeightKg,
            EmployeeInitials = batch.EmployeeInitials,
            Allergens = batch.Allergens,
            MayContain = batch.MayContain,
            BatchCode = batch.Code
        }, Math.Clamp(_settings.Current.LabelHeight, 100, 999), null);
    }

    /// Serialiseert het printen: drukken op "Print" tijdens "Printing" kan de printerstatus in de war sturen.
    private async Task<PrinterStatus> PrintBatchAsync(BatchDto batch, ShelfLifeUnit unit, int copies)
    {
        await _printing.WaitAsync();
        try
        {
            // Task.Run keeps the blocking printer calls and the Thread.Sleep retries off the
            // caller's thread while the semaphore is held.
            return await Task.Run(() =>
            {
                using var label = Render(batch, unit);
                // Bij meerdere exemplaren de wegneemsensor tijdelijk uit.
                var sensorOff = copies > 1 && TurnOffTakeAwaySensor();
                try
                {
                    // Math.Max makes a copy count of zero or less still print one label.
                    for (var i = 0; i < Math.Max(1, copies); i++)
                    {
                        var status = PrintWithRetry(label);
                        // A failed copy ends the loop at once, and the remaining copies are not
                        // attempted.
                        if (status != PrinterStatus.Normal)
                        {
                            // De eerdere exemplaren zijn geprint: de batch telt die en wordt toch vastgelegd.
                            if (i > 0) batch.LabelCount = i;
                            return status;
                        }
                    }
                }
                finally
                {
                    // The sensor is restored only when this call switched it off, so a sensor that
                    // was already off stays off.
                    if (sensorOff) SetTakeAwaySensor(true);
                }

                // One success beep sounds for the whole job, after every copy has printed.
                Beep.Success();
                return PrinterStatus.Normal;
            });
        }
        finally
        {
            _printing.Release();
        }
    }

    /// Zet de wegneemsensor uit als die aan staat; geeft aan of hij daarna weer aan moet.
    private bool TurnOffTakeAwaySensor()
    {
        // De simulator kent geen sensor.
        if (_printer is SimulatorLabelPrinter) return false;
        try
        {
            // Returns true only if the display sensor setting is on and switching it off
            // succeeded, which tells the caller to turn it back on.
            var sensorOn = _printerSettings.GetAllPrinterSettings()
                .OfType<PrinterBoolSetting>()
                .Any(s => s.Type == PrinterSettingType.DisplaySensor && s.ActiveValue);
            return sensorOn && SetTakeAwaySensor(false);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not read the take-away sensor of the label printer");
            return false;
        }
    }

    /// Niet kritiek: zonder kan je nog steeds printen.
    private bool SetTakeAwaySensor(bool on)
    {
        // Exceptions are logged and reported as false, so printing goes on.
        try { return _printerSettings.SetTakeAwaySensor(on); }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not turn the take-away sensor of the label printer {State}",
                on ? "on" : "off");
            return false;
        }
    }

    /// Bij "Take Label" opnieuw proberen, tot 30 seconden lang.
    private PrinterStatus PrintWithRetry(Image label)
    {
        // The deadline counts from the first attempt, in UTC. A label left on the printer is
        // retried every 300 ms until then, about 100 attempts, and any other status returns at
        // once.
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (true)
        {
            var status = _printer.Print(label);
            if (status != PrinterStatus.RemoveLabel || DateTime.UtcNow > deadline)
            {
                if (status != PrinterStatus.Normal) Beep.Error();
                return status;
            }
            Thread.Sleep(300);
        }
    }
}

public static class PrinterMessages
{
    /// <summary>
    /// Statuses that are not listed fall back to a generic retry message.
    /// </summary>
    public static string Describe(PrinterStatus status) => status switch
    {
        PrinterStatus.Normal => "Geprint",
        PrinterStatus.RemoveLabel => "Haal eerst het vorige etiket van de printer.",
        PrinterStatus.EndOfRoll => "De etiketrol is op. Plaats een nieuwe rol.",
        PrinterStatus.NotConnected => "De printer is niet gevonden. Staat hij aan?",
        PrinterStatus.Cancelled => "Printen geannuleerd.",
        _ => "Printen is mislukt. Probeer het opnieuw."
    };
}
