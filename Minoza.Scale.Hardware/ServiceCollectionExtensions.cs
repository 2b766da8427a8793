/*
 * Registers the scale hardware services for dependency injection. The given options instance, the
 * weight services and their factory, the USB device factory, both printers and the board service
 * are singletons, while the printer settings service is transient. ILabelPrinter resolves to
 * either the simulator or the USB printer, according to UseSimulator.
 */
using Minoza.Scale.Hardware.Board;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Hardware.Printer;
using Microsoft.Extensions.DependencyInjection;

namespace Minoza.Scale.Hardware;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddScaleHardware(
        this IServiceCollection services,
        ScaleHardwareOptions options)
    {
        // This same instance is injected into UsbDeviceFactory and anything else that asks for the
        // options.
        services.AddSingleton(options);
        services.AddSingleton<UcWeightService>();
        services.AddSingleton<DrarevexWeightService>();
        services.AddSingleton<SimulatorWeightService>();
        services.AddSingleton<WeightServiceFactory>();
        services.AddSingleton<IUsbDeviceFactory, UsbDeviceFactory>();
        services.AddSingleton<EvoLabelPrinter>();
        services.AddSingleton<SimulatorLabelPrinter>();
        // UseSimulator is read from the options object captured here, and because both printers
        // are singletons, ILabelPrinter returns the same instance as resolving the concrete
        // printer type.
        services.AddSingleton<ILabelPrinter>(sp => options.UseSimulator
            ? sp.GetRequiredService<SimulatorLabelPrinter>()
            : sp.GetRequiredService<EvoLabelPrinter>());
        // Transient, so each resolution gets a new settings service.
        services.AddTransient<IPrinterSettingsService, PrinterSettingsService>();
        services.AddSingleton<DrarevexBoardService>();
        return services;
    }
}
