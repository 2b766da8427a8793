/*
 * Base class for scale services. It holds the current WeightData and DeviceSettings and decides
 * when subclasses raise OnChange. Subclasses update WeightData on each read and then call
 * ShouldNotify, which stores the last weight, tare, status and time it reported. It returns true
 * on a status change, on a weight or tare change at least 100 ms after the last notice, or after
 * one second in any case.
 */
using Minoza.Scale.Hardware.Loadcell;
using System;
using Minoza.Scale.Data;

namespace Minoza.Scale.Shared;

public abstract class WeightService
{
    // Alleen wijzigingen melden (hoogstens elke 100 ms); een ongewijzigd gewicht wordt
    // wel elke seconde opnieuw gemeld
    private static readonly TimeSpan NotifyHeartbeat = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MinNotifyInterval = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// The -1 values and DateTime.MinValue make the first ShouldNotify call always return true.
    /// </summary>
    private decimal _lastWeight = -1;
    private decimal _lastTarra = -1;
    private LoadcellStatus _lastStatus;
    private DateTime _lastNotify = DateTime.MinValue;

    protected bool ShouldNotify()
    {
        var now = DateTime.UtcNow;
        var elapsed = now - _lastNotify;

        var statusChanged = WeightData.LoadcellStatus != _lastStatus;
        var weightChanged = WeightData.Weight != _lastWeight || WeightData.Tarra != _lastTarra;

        // Example: last notice at 0 ms. A changed weight at 50 ms is held back, and because the
        // stored values are not updated, it still counts as changed at the next poll and is
        // notified at 100 ms or later. An unchanged weight is notified again at 1 s, and a status
        // change is notified at once.
        if (!statusChanged && (!weightChanged || elapsed < MinNotifyInterval) && elapsed < NotifyHeartbeat)
        {
            return false;
        }

        _lastWeight = WeightData.Weight;
        _lastTarra = WeightData.Tarra;
        _lastStatus = WeightData.LoadcellStatus;
        _lastNotify = now;
        return true;
    }

    public WeightData WeightData { get; set; } = new();

    public DeviceSettings DeviceSettings { get; set; } = new();

    public abstract event Action? OnChange;

    public abstract void StartWeight(bool useSimulator);

    public abstract void StopWeight();

    public abstract void SetNull();

    public abstract void SetTarra();

    public abstract WeightData GetSerialValue();
}       
