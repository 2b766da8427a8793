/*
 * Simulates a loadcell from a plate weight set in code. A repeating 120 ms timer calls Tick, which
 * works out the reading from plate weight, zero offset and tare under one lock, adds jitter while
 * the reading is unstable, and writes WeightData. Changing PlateWeight opens a settle window
 * during which readings count as unstable. SetNull and SetTarra only change the offsets and raise
 * OnSimulatorStateChanged, and the next tick shows the result.
 */
namespace Minoza.Scale.Hardware.Loadcell;

/// <summary>
/// Weight service without a loadcell; the weight on the plate is set in code.
/// </summary>
public class SimulatorWeightService : WeightService
{
    /// <summary>Max load of the simulated loadcell, in kg.</summary>
    public static readonly decimal MaxWeight = 15m;

    /// <summary>
    /// Time after a load is placed that the reading is still considered
    /// not stable.
    /// </summary>
    private static readonly TimeSpan SettleTime = TimeSpan.FromMilliseconds(800);

    /// <summary>
    /// Guards the plate, offset, tare and settle fields and the timer, since timer ticks run on
    /// thread-pool threads and may overlap.
    /// </summary>
    private readonly object _lock = new();
    private readonly Random _random = new();

    private System.Timers.Timer? _timer = null;

    private decimal _plateWeight = 0;
    private decimal _zeroOffset = 0;
    private decimal _tare = 0;
    private DateTime _settledAt = DateTime.MinValue;

    public override event Action? OnChange;

    /// <summary>Raised when the Null or Tarra button is pressed.</summary>
    public event Action? OnSimulatorStateChanged;

    /// <summary>The weight of the simulated load, in kg.</summary>
    public decimal PlateWeight
    {
        get { lock (_lock) { return _plateWeight; } }
        set
        {
            lock (_lock)
            {
                // Setting the same value leaves the settle window as it is, so a steady load stays
                // stable.
                if (_plateWeight == value)
                    return;

                _plateWeight = value;
                // For example, a load placed now reads as unstable for the next 800 ms.
                _settledAt = DateTime.UtcNow + SettleTime;
            }
        }
    }

    /// <summary>Keeps the weight reading unstable, like a moving load.</summary>
    public bool ForceUnstable { get; set; } = false;

    /// <summary>Weight that the Null button subtracts from the plate weight.</summary>
    public decimal ZeroOffset { get { lock (_lock) { return _zeroOffset; } } }

    public override void StartWeight()
    {
        lock (_lock)
        {
            if (_timer != null)
                return;

            // AutoReset keeps its default here, so this timer repeats, and the lock in Tick makes
            // overlapping ticks run one after another.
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
            // After Null the current plate weight reads as zero, and any tare is cleared.
            _zeroOffset = _plateWeight;
            _tare = 0;
        }

        OnSimulatorStateChanged?.Invoke();
    }

    public override void SetTarra()
    {
        lock (_lock)
        {
            var nett = _plateWeight - _zeroOffset;
            // Tare is the net weight above zero and is never negative: plate 2 with offset 0.5
            // gives tare 1.5, and a plate below the offset gives 0.
            _tare = nett > 0 ? nett : 0;
        }

        OnSimulatorStateChanged?.Invoke();
    }

    private void Tick()
    {
        lock (_lock)
        {
            var net = _plateWeight - _zeroOffset;
            var unstable = ForceUnstable || DateTime.UtcNow < _settledAt;

            // while settling or moving the reading jitters, but only while
            // a load is on the plate
            var display = net;
            // NextDouble minus 0.5 times 0.02 keeps the jitter within plus or minus 0.01, and an
            // exact net of 0 is never jittered.
            if (unstable && net != 0)
                display += (decimal)(_random.NextDouble() - 0.5) * 0.02m;

            // For example, net 2.0 with tare 1.5 shows 0.5, which gives NettWeight 500.
            var weight = Math.Round(display - _tare, 3);

            WeightData.Weight = weight;
            WeightData.NettWeight = weight * 1000;
            WeightData.Tarra = _tare;
            // Checks run in order: net above 15 is overloaded, net below -0.02 is underloaded,
            // then settling or ForceUnstable decides between unstable and stable; both limits use
            // net, not net minus tare.
            WeightData.LoadcellStatus = net > MaxWeight ? LoadcellStatus.Overloaded
                : net < -0.02m ? LoadcellStatus.Underloaded : unstable ? LoadcellStatus.Unstable : LoadcellStatus.Stable;
        }

        // Runs outside the lock, so OnChange listeners never run while the lock is held.
        if (ShouldNotify())
            OnChange?.Invoke();
    }
}
