/*
 * Adapts DrarevexLoadcell to WeightService. StartWeight opens one cell and starts a one-shot 120
 * ms timer. Each tick reads the cell, copies the result into the inherited WeightData and raises
 * OnChange when ShouldNotify allows. The tick then restarts the timer from its finally block.
 * StopWeight detaches and disposes the timer, then closes and drops the cell under _readLock, the
 * same lock each read holds.
 */
using Minoza.Scale.Hardware.Loadcell;
using System;
using Minoza.Scale.Data;
using Microsoft.Extensions.Logging;

namespace Minoza.Scale.Shared;

public class DrarevexWeightService : WeightService
{
    private readonly ILogger<DrarevexWeightService> _logger;

    /// <summary>
    /// Non-null means started. StartWeight ignores further requests until StopWeight or a failed
    /// open sets it back to null.
    /// </summary>
    private DrarevexLoadcell? _drarevexLoadcell;

    public DeviceSettings DeviceSettings { get; set; } = new DeviceSettings();

    private System.Timers.Timer _timer = new System.Timers.Timer();

    // Held by each read and by the close, so the cell is never closed or cleared during a read
    private readonly object _readLock = new();

    public DrarevexWeightService(ILogger<DrarevexWeightService> logger)
    {
        _logger = logger;

    }

    public override event Action? OnChange;
    private void NotifyStateChanged() => OnChange?.Invoke();

    public override void StartWeight(bool isDebug)
    {
        _logger.LogInformation("Try to open new Drarevex weight service");

        if (_drarevexLoadcell != null)
        {
            _logger.LogInformation("Already openen a Drarevex weigth service instance, ignore request");
            return;
        }
        try
        {
            _drarevexLoadcell = new DrarevexLoadcell();
            _drarevexLoadcell.Open(isDebug);

            _timer = new System.Timers.Timer();
            _timer.Interval = 120;
            // One-shot, so the next read is scheduled only when the handler finishes. A slow
            // driver call delays polling instead of stacking overlapping reads.
            _timer.AutoReset = false;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(GetWeightHandler);
            _timer.Start();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something go wrong when open Drarevex loadcell");
            Console.WriteLine(ex.StackTrace);
            Console.WriteLine(ex.InnerException);
            // Not running, so a later start tries again
            _drarevexLoadcell = null;

        }
    }

    public override void StopWeight()
    {
        try
        {
            // Removal works with a fresh delegate, because delegates compare equal by target and
            // method.
            _timer.Elapsed -= new System.Timers.ElapsedEventHandler(GetWeightHandler);
            _timer.Stop();
            _timer.Dispose();

            // Waits for any read in progress to finish before the cell is closed and dropped.
            lock (_readLock)
            {
                _drarevexLoadcell?.Close();
                _drarevexLoadcell = null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
            _logger.LogError(ex, "Something go wrong when close Drarevex loadcell");
        }
    }

    public override void SetNull()
    {
        Console.WriteLine("Set Null");
        // Requires a started service. Before StartWeight or after StopWeight the field is null and
        // this call throws.
        _drarevexLoadcell.SetNull();
    }

    public override void SetTarra()
    {
        Console.WriteLine("Set Tarra");
        _drarevexLoadcell.SetTare();
    }

    public override WeightData GetSerialValue()
    {
        return this.WeightData;
    }

    private void GetWeightHandler(object sender, EventArgs e)
    {
        try
        {
            DrarevexWeightResult loadcellResult;
            lock (_readLock)
            {
                // Stopped while this tick waited
                if (_drarevexLoadcell == null) return;
                loadcellResult = _drarevexLoadcell.GetWeight();
            }

            // The raw integer is divided by 1000 for Weight and Tarra but kept as is in
            // NettWeight. For example, raw 1234 gives Weight 1.234 and NettWeight 1234.
            WeightData.Weight = (decimal)loadcellResult.Weight / 1000;
            WeightData.NettWeight = loadcellResult.Weight;
            WeightData.Tarra = (decimal)loadcellResult.Tare / 1000;
            WeightData.LoadcellStatus = MapDrarevexStatus(loadcellResult.State);
            if (ShouldNotify()) NotifyStateChanged();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
            _logger.LogError(ex, "Something go wrong when get weight from Drarevex loadcell");

            // On failure, subscribers are told without consulting ShouldNotify, and WeightData
            // keeps its previous values.
            NotifyStateChanged();
        }
        finally
        {
            // Runs after the early return too. Once StopWeight has disposed the timer, Start
            // throws ObjectDisposedException, which is swallowed, and polling ends.
            try { _timer.Start(); } catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// Any state other than the three named ones maps to Unstable.
    /// </summary>
    private LoadcellStatus MapDrarevexStatus(DrarevexLoadcellState state) => state switch
    {
        DrarevexLoadcellState.Stabel => LoadcellStatus.Stable,
        DrarevexLoadcellState.Overloaded => LoadcellStatus.Overloaded,
        DrarevexLoadcellState.Underloaded => LoadcellStatus.Underloaded,
        _ => LoadcellStatus.Unstable
    };

}
