/*
 * Picks the weight service from the options: the simulator whenever UseSimulator is set, whatever
 * the scale type, otherwise the service for ScaleType; Test and DRAREVEX_SIM have no loadcell and get
 * the simulator too. Each service comes from the container, so its lifetime follows its registration there.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Minoza.Scale.Hardware.Loadcell;

public class WeightServiceFactory
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ScaleHardwareOptions _options;

    public WeightServiceFactory(IServiceProvider serviceProvider, ScaleHardwareOptions options)
    {
        _serviceProvider = serviceProvider;
        _options = options;
    }

    public WeightService GetWeightService()
    {
        if (_options.UseSimulator)
            return _serviceProvider.GetRequiredService<SimulatorWeightService>();

        // An unknown scale type throws NotSupportedException; there is no fallback service.
        return _options.ScaleType switch
        {
            ScaleType.Test or ScaleType.DRAREVEX_SIM => _serviceProvider.GetRequiredService<SimulatorWeightService>(),
            ScaleType.Drarevex or ScaleType.DrarevexMax or ScaleType.DRAREVEX_FA_300 => _serviceProvider.GetRequiredService<DrarevexWeightService>(),
            ScaleType.UcHttM or ScaleType.UC_CDDT_S or ScaleType.UcCddtM => _serviceProvider.GetRequiredService<UcWeightService>(),
            _ => throw new NotSupportedException($"No weight service for scale type {_options.ScaleType}"),
        };
    }
}
