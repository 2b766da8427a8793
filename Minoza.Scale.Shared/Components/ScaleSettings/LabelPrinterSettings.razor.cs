/*
 * Settings of the label printer: reads the printer's own settings (speed, sensor, motors, offset,
 * contrast, mode) over USB, writes a changed value straight back, and offers feed and calibrate.
 * Without a printer the list stays empty and a hint is shown.
 */
using Minoza.Scale.Hardware.Printer;
using Minoza.Scale.Shared.Components.ScaleSettings.Controls;
using Minoza.Scale.Shared.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

/// <summary>
/// State is the list read from the printer plus one message line. Every printer call runs through
/// Task.Run, so the render thread is not held while the printer answers, and each result is shown
/// only after its call returns.
/// </summary>
public class LabelPrinterSettings : ComponentBase
{
    [Inject] private IPrinterSettingsService PrinterSettingsService { get; set; } = null!;
    [Inject] private IPrinterService PrinterService { get; set; } = null!;

    private List<PrinterSetting> Settings { get; set; } = new();
    private string? Message { get; set; }
    /// <summary>
    /// True only while Load runs, which includes the first read. Feed, calibrate and reread are
    /// disabled for that time.
    /// </summary>
    private bool IsBusy { get; set; }

    protected override Task OnInitializedAsync() => Load();

    private async Task Load()
    {
        IsBusy = true;
        try
        {
            // A null result from the service is treated like an empty list.
            Settings = await Task.Run(() => PrinterSettingsService.GetAllPrinterSettings()) ?? new();
            // An empty list gets the same hint as a failed read in the catch below.
            Message = Settings.Count == 0 ? "Geen labelprinter gevonden" : null;
        }
        catch (Exception)
        {
            Settings = new();
            Message = "Geen labelprinter gevonden";
        }
        // This line runs after both success and failure, because the catch takes every exception.
        IsBusy = false;
    }

    /// <summary>
    /// Maps each known setting type to its Dutch label; any other value falls back to its enum
    /// name.
    /// </summary>
    private static string Name(PrinterSettingType type) => type switch
    {
        PrinterSettingType.Speed => "Snelheid",
        PrinterSettingType.TakeawaySensor => "Afpaksensor",
        PrinterSettingType.TakeupMotor => "Opwikkelmotor",
        PrinterSettingType.RewindMotor => "Terugspoelmotor",
        PrinterSettingType.Offset => "Offset",
        PrinterSettingType.Contrast => "Contrast",
        PrinterSettingType.Mode => "Modus",
        _ => type.ToString()
    };

    /// <summary>
    /// Only Speed, Offset, Contrast and Mode have a setter here. Any other int type yields false
    /// and so ends in the failure branch of Done.
    /// </summary>
    private async Task SetInt(PrinterIntSetting setting, int value)
    {
        var ok = await Task.Run(() => setting.Type switch
        {
            PrinterSettingType.Speed => PrinterSettingsService.SetPrinterSpeed(value),
            PrinterSettingType.Offset => PrinterSettingsService.SetOffset(value),
            PrinterSettingType.Contrast => PrinterSettingsService.SetContrast(value),
            PrinterSettingType.Mode => PrinterSettingsService.SetPrinterMode(value),
            _ => false
        });
        // ActiveValue changes only after the printer accepted the value, so the next render shows
        // what the printer holds.
        Done(ok, () => setting.ActiveValue = value);
    }

    private async Task SetBool(PrinterBoolSetting setting, bool value)
    {
        var ok = await Task.Run(() => setting.Type switch
        {
            PrinterSettingType.TakeawaySensor => PrinterSettingsService.SetTakeAwaySensor(value),
            PrinterSettingType.TakeupMotor => PrinterSettingsService.SetTakeawayMotor(value),
            PrinterSettingType.RewindMotor => PrinterSettingsService.SetRewindMotor(value),
            _ => false
        });
        Done(ok, () => setting.ActiveValue = value);
    }

    /// <summary>
    /// Shared ending for both setters. On success apply runs and any old message is cleared; on
    /// failure an error beep plays and the save-failed text replaces the message.
    /// </summary>
    private void Done(bool ok, Action apply)
    {
        if (ok)
        {
            apply();
            Message = null;
        }
        else
        {
            BeepService.ErrorBeep();
            Message = "Instelling kon niet worden opgeslagen";
        }
    }

    private async Task Feed()
    {
        var status = await Task.Run(() => PrinterService.FeedLabel());
        // Only a Normal status clears the message; any other status shows the feed-failed text.
        Message = status == PrinterUtils.PrinterStatus.Normal ? null : "Doorvoeren mislukt";
    }

    private async Task Calibrate()
    {
        var status = await Task.Run(() => PrinterService.CalibratePrinter());
        // Unlike Feed, a successful calibration leaves a confirmation message.
        Message = status == PrinterUtils.PrinterStatus.Normal ? "Printer gekalibreerd" : "Kalibreren mislukt";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        SettingsRender.Section(builder, "Labelprinter", "Instellingen van de printer zelf", "fa fa-print", content =>
        {
            if (Message != null)
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "setting-message");
                content.AddContent(2, Message);
                content.CloseElement();
            }

            foreach (var setting in Settings)
            {
                // Each setting gets its own region because SettingsRender.Row always numbers from
                // 0. Without it, consecutive rows of different kinds would share sequence numbers.
                content.OpenRegion(3);
                if (setting is PrinterIntSetting intSetting)
                {
                    // The trailing true stacks the row, which gives a line of choice buttons the
                    // wide layout.
                    SettingsRender.Row(content, Name(setting.Type), null, row =>
                    {
                        row.OpenComponent<ChoiceButtons<int>>(0);
                        row.AddAttribute(1, "Options", intSetting.Values.ToArray());
                        row.AddAttribute(2, "Value", intSetting.ActiveValue);
                        // The callback is bound to this component, so the component re-renders
                        // after SetInt finishes and shows the new value or the error message.
                        row.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int>(this, v => SetInt(intSetting, v)));
                        row.CloseComponent();
                    }, true);
                }
                else if (setting is PrinterBoolSetting boolSetting)
                {
                    SettingsRender.Row(content, Name(setting.Type), null, row =>
                    {
                        row.OpenComponent<ToggleSwitch>(0);
                        row.AddAttribute(1, "Value", boolSetting.ActiveValue);
                        row.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => SetBool(boolSetting, v)));
                        row.CloseComponent();
                    });
                }
                content.CloseRegion();
            }

            // This row is always rendered, even when no printer was found, so feed, calibrate and
            // reread stay available.
            SettingsRender.Row(content, "Etiketten", "Een leeg etiket doorvoeren of de sensor opnieuw afstellen", row =>
            {
                row.OpenRegion(0);
                SettingsRender.Button(row, this, "Doorvoeren", "fa fa-receipt", Feed, IsBusy);
                row.CloseRegion();
                row.OpenRegion(1);
                SettingsRender.Button(row, this, "Kalibreren", "fa fa-ruler-horizontal", Calibrate, IsBusy);
                row.CloseRegion();
                row.OpenRegion(2);
                // Reread calls Load again, which replaces the whole settings list and then sets or
                // clears the hint.
                SettingsRender.Button(row, this, "Opnieuw lezen", "fa fa-rotate", Load, IsBusy);
                row.CloseRegion();
            });
        });
    }
}
