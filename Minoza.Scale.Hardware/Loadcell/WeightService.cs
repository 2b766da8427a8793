/*
 * Base for the loadcell services: each subclass writes readings into the WeightData it owns and
 * calls ShouldNotify to decide whether to raise OnChange. ShouldNotify remembers the last values
 * it reported, passes status changes at once, throttles weight and tarra changes, and forces a
 * heartbeat when nothing changes.
 */
namespace Minoza.Scale.Hardware.Loadcell;

public abstract class WeightService
{
    private static readonly TimeSpan NotifyHeartbeat = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MinNotifyInterval = TimeSpan.FromMilliseconds(100);

    public WeightData WeightData { get; } = new();

    private decimal _lastWeight = decimal.MinValue;
    private decimal _lastTarra = decimal.MinValue;
    private LoadcellStatus _lastStatus;
    private DateTime _lastNotify = DateTime.MinValue;

    public abstract event Action? OnChange;

    public abstract void StartWeight();
    public abstract void StopWeight();
    public abstract void SetNull();
    public abstract void SetTarra();

    /// <summary>
    /// The services read the loadcell every 20 to 120 ms. This returns true
    /// when the status changed, when the weight or tarra changed and the
    /// minimum interval has passed, or when a heartbeat is due.
    /// </summary>
    protected bool ShouldNotify()
    {
        var now = DateTime.UtcNow;
        var elapsed = now - _lastNotify;
        var statusChanged = WeightData.LoadcellStatus != _lastStatus;
        var changed = WeightData.Weight != _lastWeight
            || WeightData.Tarra != _lastTarra;

        // For example, a weight change 60 ms after the last notification is held back until 100 ms
        // have passed, a status change notifies at once, and an unchanged reading notifies once a
        // second; the first call always notifies because _lastNotify starts at MinValue.
        if (!statusChanged && !(changed && elapsed >= MinNotifyInterval) && elapsed < NotifyHeartbeat)
            return false;

        _lastWeight = WeightData.Weight;
        _lastTarra = WeightData.Tarra;
        _lastStatus = WeightData.LoadcellStatus;
        _lastNotify = now;

        return true;
    }
}
