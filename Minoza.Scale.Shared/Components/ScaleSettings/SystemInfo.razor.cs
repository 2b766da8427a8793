/*
 * System information: app, version, department and scale type (GetDeviceInfo), the operating
 * system, uptime and network address, and the board (IBoardService, when one is registered) with
 * its boot counter, running hours and display brightness, which can be set here.
 */
using Minoza.Scale.Shared.Components.ScaleSettings.Controls;
using Minoza.Scale.Shared.Hardware.Board;
using Minoza.Scale.Shared.Infrastructure.Devices;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using CoreSystemInfo = Minoza.Scale.Core.Agent.SystemInfo;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

public class SystemInfo : ComponentBase
{
    /// <summary>
    /// Ten choices from 10 to 100 in steps of 10, each labelled with its percentage, e.g. key 30
    /// with "30%".
    /// </summary>
    private static readonly IReadOnlyList<KeyValuePair<int, string>> BrightnessOptions =
        Enumerable.Range(1, 10).Select(i => new KeyValuePair<int, string>(i * 10, $"{i * 10}%")).ToArray();

    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private IServiceProvider ServiceProvider { get; set; } = null!;

    private DeviceInfo Info { get; set; } = new();
    private BoardDetails? Board { get; set; }
    private DisplayState? Display { get; set; }
    private string? Ip { get; set; }
    private string? Mac { get; set; }
    /// <summary>
    /// Null when no IBoardService is registered. In that case SetBrightness does nothing, and the
    /// board section shows only a placeholder row because Board also stays null.
    /// </summary>
    private IBoardService? BoardService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        Info = await Mediator.Send(new GetDeviceInfo());
        (Ip, Mac) = CoreSystemInfo.GetPrimaryNetworkInfo();

        // GetService returns null instead of failing, so the component still works where no board
        // service is registered.
        BoardService = ServiceProvider.GetService<IBoardService>();
        if (BoardService != null)
        {
            // Both board reads run together on the thread pool, so the render thread is not held
            // while the board answers.
            await Task.Run(() =>
            {
                Board = BoardService.GetBoardDetails();
                Display = BoardService.GetDisplayState();
            });
        }
    }

    private async Task SetBrightness(int percent)
    {
        if (BoardService == null) return;
        // Runs the board call off the render thread. If it returns false, an error beep plays and
        // Display keeps its old brightness.
        var ok = await Task.Run(() => BoardService.SetBrightness(percent));
        if (!ok)
        {
            BeepService.ErrorBeep();
            return;
        }
        // On success the displayed state follows the new percent: a new DisplayState when none was
        // read, otherwise a copy with only BrightnessPercent changed.
        Display = Display == null ? new DisplayState(percent, true) : Display with { BrightnessPercent = percent };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The two sections get separate regions because SettingsRender.Section numbers from 0 each
        // time.
        builder.OpenRegion(0);
        SettingsRender.Section(builder, "Systeem", "Gegevens van deze weegschaal", "fa fa-circle-info", content =>
        {
            // Uptime is read again on every render, e.g. 93784 seconds shows as "1 d 2 u 3 m";
            // leftover seconds are dropped.
            var uptime = TimeSpan.FromSeconds(CoreSystemInfo.GetUptimeSeconds());
            // Null values pass through to SettingsRender.Text, which shows them as "-".
            var rows = new (string, string?)[]
            {
                ("App", Info.AppName),
                ("Versie", Info.AppVersion),
                ("Architectuur", Info.Architecture),
                ("Afdeling", Info.DepartmentName),
                ("Weegschaaltype", Info.ScaleType?.ToString()),
                ("Besturingssysteem", CoreSystemInfo.GetOsFriendlyName()),
                ("Aan sinds", $"{(int)uptime.TotalDays} d {uptime.Hours} u {uptime.Minutes} m"),
                ("IP-adres", Ip),
                ("MAC-adres", Mac),
                ("Computernaam", Environment.MachineName)
            };
            foreach (var (label, value) in rows)
            {
                // One region per row, since each Text call restarts at sequence 0.
                content.OpenRegion(1);
                SettingsRender.Text(content, label, value);
                content.CloseRegion();
            }
        });
        builder.CloseRegion();

        builder.OpenRegion(2);
        SettingsRender.Section(builder, "Moederbord", "Het bord in de weegschaal en het scherm", "fa fa-microchip", content =>
        {
            // Without board details the section shows a single placeholder row and returns early,
            // which also hides the brightness control.
            if (Board == null)
            {
                content.OpenRegion(3);
                SettingsRender.Text(content, "Bord", "Geen bordgegevens beschikbaar");
                content.CloseRegion();
                return;
            }

            // Nullable board fields become null strings here and show as "-". The production date
            // is formatted day-month-year.
            var rows = new (string, string?)[]
            {
                ("Bord", Board.Board),
                ("Fabrikant", Board.Manufacturer),
                ("Serienummer", Board.SerialNumber),
                ("Hardwareversie", Board.HardwareVersion),
                ("Firmwareversie", Board.FirmwareVersion),
                ("Productiedatum", Board.ManufacturingDate?.ToString("dd-MM-yyyy")),
                ("Keer opgestart", Board.BootCount?.ToString()),
                ("Draaiuren", Board.RunningHours?.ToString())
            };
            foreach (var (label, value) in rows)
            {
                content.OpenRegion(4);
                SettingsRender.Text(content, label, value);
                content.CloseRegion();
            }

            // The brightness row appears only once a display state has been read or set.
            if (Display != null)
            {
                content.OpenRegion(5);
                SettingsRender.Row(content, "Helderheid scherm", null, row =>
                {
                    row.OpenComponent<ValueStepper>(0);
                    row.AddAttribute(1, "Options", BrightnessOptions);
                    // Rounds down to a multiple of ten so the value lines up with the
                    // BrightnessOptions keys, e.g. 57 becomes 50.
                    row.AddAttribute(2, "Value", Display.BrightnessPercent / 10 * 10);
                    // The stepper's new value goes straight to SetBrightness, and the re-render
                    // after it shows the result.
                    row.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<int>(this, SetBrightness));
                    row.CloseComponent();
                });
                content.CloseRegion();
            }
        });
        builder.CloseRegion();
    }
}
