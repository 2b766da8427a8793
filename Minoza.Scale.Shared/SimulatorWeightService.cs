using Minoza.Scale.Hardware.Loadcell;
using System;

namespace Minoza.Scale.Shared;

/// <summary>
/// In-memory loadcell simulation: the plate weight is set from outside, and the
/// weight service reads it like any other source — including settling to a
/// stable value after each change.
/// </summary>
public class SimulatorWeightService : WeightService
{
    public override event Action? OnChange;

    /// <summary>Fires when the simulator's own state changes (zero/tare) without new weight.</summary>
    public event Action? OnSimulatorStateChanged;

    public const decimal MaxWeight = 15m;
    private static readonly TimeSpan SettleTime = TimeSpan.FromMilliseconds(800);

    private readonly object _lock = new();
    private readonly Random _random = new();

    private System.Timers.Timer? _timer;
    private decimal _plateWeight;
    private decimal _zeroOffset;
    private decimal _tare;
    private DateTime _settledAt = DateTime.MinValue;

    /// <summary>Gross weight currently on the plate, kg.</summary>
    public decimal PlateWeight
    {
        get { lock (_lock) return _plateWeight; }
        set
        {
            lock (_lock)
            {
                if (_plateWeight == value) return;
                _plateWeight = value;
                _settledAt = DateTime.UtcNow + SettleTime;
            }
        }
    }

    /// <summary>When true the simulator never settles.</summary>
    public bool ForceUnstable { get; set; }

    public decimal ZeroOffset
    {
        get { lock (_lock) return _zeroOffset; }
    }

    public override void StartWeight(bool useSimulator)
    {
        lock (_lock)
        {
            if (_timer != null) return;
            _timer = new System.Timers.Timer(120);
            _timer.Elapsed += (_, _) => Tick();
            _timer.Start();
        }
    }

    public override void StopWeight()
    {
        lock (_lock)
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    public override void SetNull()
    {
        lock (_lock)
        {
            _zeroOffset = _plateWeight;
            _tare = 0;
        }
        OnSimulatorStateChanged?.Invoke();
    }

    public override void SetTarra()
    {
        lock (_lock)
        {
            var net = _plateWeight - _zeroOffset;
            _tare = net > 0 ? net : 0;
        }
        OnSimulatorStateChanged?.Invoke();
    }

    public override WeightData GetSerialValue()
    {
        return WeightData;
    }

    private void Tick()
    {
        lock (_lock)
        {
            var brutto = _plateWeight - _zeroOffset;
            var unstable = ForceUnstable || DateTime.UtcNow < _settledAt;

            // Simulate scale vibration while unstable / unsettled by very small noise.
            var noise = unstable && brutto != 0
                ? (decimal)(_random.NextDouble() - 0.5) * 0.02m
                : 0m;

            WeightData.Weight = Math.Round(brutto + noise - _tare, 3);
            WeightData.NettWeight = WeightData.Weight * 1000;
            WeightData.Tarra = _tare;

            if (brutto > MaxWeight) WeightData.LoadcellStatus = LoadcellStatus.Overloaded;
            else if (brutto < -0.02m) WeightData.LoadcellStatus = LoadcellStatus.Underloaded;
            else if (unstable) WeightData.LoadcellStatus = LoadcellStatus.Unstable;
            else WeightData.LoadcellStatus = LoadcellStatus.Stable;
        }

        if (ShouldNotify()) OnChange?.Invoke();
    }
}
