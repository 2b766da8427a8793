using LibUsbDotNet;
using LibUsbDotNet.Main;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Hardware.Printer;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Minoza.Scale.Tests;

namespace Minoza.Scale.Hardware.Tests;

public class HardwareTests
{
    private static ServiceProvider Build(ScaleHardwareOptions options)
    {
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddScaleHardware(options);
        return services.BuildServiceProvider();
    }

    private static void WaitFor(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (!condition() && DateTime.UtcNow < deadline)
            Thread.Sleep(20);
        Assert.True(condition());
    }

    [Fact]
    public void Simulator_reports_weight_tare_null_and_load_limits()
    {
        var simulator = new SimulatorWeightService();
        var data = simulator.WeightData;
        simulator.StartWeight();
        try
        {
            simulator.PlateWeight = 2.5m;
            WaitFor(() => data.LoadcellStatus == LoadcellStatus.Stable && data.Weight == 2.5m);
            Assert.Equal(2500m, data.NettWeight);

            simulator.SetTarra();
            WaitFor(() => data.Weight == 0m && data.Tarra == 2.5m);

            simulator.SetNull();
            simulator.PlateWeight = 2.4m;
            WaitFor(() => data.LoadcellStatus == LoadcellStatus.Underloaded);

            simulator.PlateWeight = 20m;
            WaitFor(() => data.LoadcellStatus == LoadcellStatus.Overloaded);
        }
        finally
        {
            simulator.StopWeight();
        }
    }

    [Theory]
    [InlineData(ScaleType.Test, false, typeof(SimulatorWeightService))]
    [InlineData(ScaleType.UcHttM, false, typeof(UcWeightService))]
    [InlineData(ScaleType.UcCddtM, false, typeof(UcWeightService))]
    [InlineData(ScaleType.Drarevex, false, typeof(DrarevexWeightService))]
    [InlineData(ScaleType.DrarevexMax, false, typeof(DrarevexWeightService))]
    [InlineData(ScaleType.Drarevex, true, typeof(SimulatorWeightService))]
    public void Factory_picks_the_service_for_the_scale_type(ScaleType type, bool useSimulator, Type expected)
    {
        using var provider = Build(new ScaleHardwareOptions { ScaleType = type, UseSimulator = useSimulator });

        Assert.IsType(expected, provider.GetRequiredService<WeightServiceFactory>().GetWeightService());
    }

    [Fact]
    public void Factory_serves_every_scale_type_the_settings_page_offers()
    {
        foreach (var type in Enum.GetValues<ScaleType>())
        {
            using var provider = Build(new ScaleHardwareOptions { ScaleType = type });
            Assert.NotNull(provider.GetRequiredService<WeightServiceFactory>().GetWeightService());
        }
    }

    [Fact]
    public void Simulator_printer_shows_the_label_and_reports_success()
    {
        using var provider = Build(new ScaleHardwareOptions { UseSimulator = true });
        var printer = provider.GetRequiredService<ILabelPrinter>();
        Image? printed = null;
        ((SimulatorLabelPrinter)printer).LabelPrinted += label => printed = label;

        using var label = new Image<Rgba32>(432, 272);
        var status = printer.Print(label);

        Assert.Equal(PrinterStatus.Success, status);
        Assert.Equal(272, printed?.Height);
    }

    [Fact]
    public void Evo_printer_without_usb_device_reports_not_connected()
    {
        using var provider = Build(new ScaleHardwareOptions { ScaleType = ScaleType.Drarevex });
        var printer = provider.GetRequiredService<ILabelPrinter>();

        using var label = new Image<Rgba32>(432, 272);
        Assert.Equal(PrinterStatus.PrinterNotFoundError, printer.Print(label));
        Assert.Equal(PrinterStatus.NotConnected, printer.Feed());
        Assert.False(provider.GetRequiredService<IPrinterSettingsService>().SetOffset(12));
    }

    [Fact]
    public void Evo_printer_stops_and_reports_an_error_when_a_label_chunk_times_out()
    {
        // four commands, then the label's 14688 bytes in four chunks, of which the first times out
        var usb = new BenchPrinter(n => n == 5 ? ErrorCode.IoTimedOut : ErrorCode.None, []);
        var printer = new EvoLabelPrinter(NullLogger<EvoLabelPrinter>.Instance, usb);

        using var label = new Image<Rgba32>(432, 272);
        Assert.Equal(PrinterStatus.Error, printer.Print(label));
        Assert.Equal(5, usb.Written.Count);
    }
}
