/*
 * Picks and configures the scale service from the first DeviceSettings row in the local database
 * and gets every instance from the service provider. When simulator options are registered and
 * enabled, the simulator is used whatever scale type is stored. RestartWeightService first stops
 * every registered implementation, then chooses one and starts it.
 */
using System;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared;
using Microsoft.Extensions.DependencyInjection;

using System.Linq;

namespace Minoza.Scale.Shared;

public class WeightFactory
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public WeightFactory(IDbConnectionFactory dbConnectionFactory, IServiceProvider serviceProvider)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _serviceProvider = serviceProvider;
    }

    public WeightService GetWeightService()
    {
        using var liteDbConnection = _dbConnectionFactory.GetLocalDb();
        // Only the first row counts; when the table is empty a new DeviceSettings stands in, whose
        // default type picks the simulator below.
        var settings = liteDbConnection.Table<DeviceSettings>().FirstOrDefault() ?? new DeviceSettings();

        // Met de simulator ingeschakeld wordt het ingestelde type genegeerd
        if (_serviceProvider.GetService<LoadcellSimulatorOptions>()?.Enabled == true)
        {
            var simulator = _serviceProvider.GetRequiredService<SimulatorWeightService>();
            simulator.DeviceSettings = settings ?? new DeviceSettings();
            return simulator;
        }

        // Both Fresh types map to the Drarevex service and both UC types to UcWeightService; any
        // other type throws.
        return settings.ScaleType switch
        {
            ScaleType.Fresh or ScaleType.Fresh2 => CreateFresh(settings),
            ScaleType.UC or ScaleType.UcGeit => CreateUc(settings),
            // No loadcell chosen yet (the first start's default row) or a model without its own
            // driver here: the simulator, so the program starts and the type can be chosen.
            ScaleType.LibScaleService or ScaleType.LibScaleService_64 or ScaleType.Edge => CreateSimulator(settings),
            _ => throw new Exception("No weight service implemented!")
        };
    }

    private SimulatorWeightService CreateSimulator(DeviceSettings settings)
    {
        var service = _serviceProvider.GetRequiredService<SimulatorWeightService>();
        service.DeviceSettings = settings;
        return service;
    }

    private DrarevexWeightService CreateFresh(DeviceSettings settings)
    {
        var service = _serviceProvider.GetRequiredService<DrarevexWeightService>();
        service.DeviceSettings = settings;
        return service;
    }

    private UcWeightService CreateUc(DeviceSettings settings)
    {
        var service = _serviceProvider.GetRequiredService<UcWeightService>();
        // The settings must be assigned before starting, because UcWeightService reads the scale
        // type and board name from them when it starts and when it scales readings.
        service.DeviceSettings = settings;
        return service;
    }

    public WeightService RestartWeightService()
    {
        // GetService returns null for unregistered types, so only registered implementations are
        // stopped.
        _serviceProvider.GetService<SimulatorWeightService>()?.StopWeight();
        _serviceProvider.GetService<UcWeightService>()?.StopWeight();
        _serviceProvider.GetService<DrarevexWeightService>()?.StopWeight();

        var weightService = GetWeightService();
        // Started with false, which for UcWeightService means the real port and board are opened.
        weightService.StartWeight(false);
        return weightService;
    }
}
