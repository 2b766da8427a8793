/*
 * Reads the Drarevex loadcell on a one-shot 120 ms timer that re-arms itself after each read, so
 * reads never overlap. StartWeight opens the cell and starts the timer, and StopWeight disposes
 * the timer before closing the cell, which waits for a read in progress. Each tick copies the
 * cell's reading into the shared WeightData and raises OnChange when the base class says a
 * notification is due. Null and tare are passed straight to the cell and show up in the next
 * tick's reading.
 */
using Microsoft.Extensions.Logging;

namespace Minoza.Scale.Hardware.Loadcell;

public class DrarevexWeightService : WeightService
{
    private readonly ILogger<DrarevexWeightService> _logger;

    private System.Timers.Timer? _timer = null;

    private DrarevexLoadcell? _drarevexLoadcell;

    /// <summary>Held by each read and by the close, so the cell is never closed during a read.</summary>
    private readonly object _readLock = new();

    public DrarevexWeightService(ILogger<DrarevexWeightService> logger)
        => _logger = logger;

    public override event Action? OnChange;

    public override void StartWeight()
    {
        // A non-null cell means the service is already running, so a second start does nothing.
        if (_drarevexLoadcell != null)
            return;

        try
        {
            _drarevexLoadcell = new DrarevexLoadcell();
            _drarevexLoadcell.Open(false);

            // With AutoReset off the timer fires once and OnTimerTick restarts it in its finally
            // block, so a slow read delays the next one instead of overlapping it.
            _timer = new System.Timers.Timer(120)
            {
                AutoReset = false,
            };

            _timer.Elapsed += (_, _) => OnTimerTick();
            _timer.Start();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not open the Drarevex loadcell");
            // Not running, so a later start tries again.
            _drarevexLoadcell = null;
        }
    }

    public override void StopWeight()
    {
        try
        {
            // The timer is disposed first so that no new tick starts reading from a cell that is
            // being closed; a tick already reading holds the lock until its read is done.
            _timer?.Dispose();
            _timer = null;

            lock (_readLock)
            {
                _drarevexLoadcell?.Close();
                _drarevexLoadcell = null;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not close the Drarevex loadcell");
        }
    }

    public override void SetNull()
        => _drarevexLoadcell?.SetNull();

    public override void SetTarra()
        => _drarevexLoadcell?.SetTare();

    private void OnTimerTick()
    {
        try
        {
            DrarevexWeightResult result;
            lock (_readLock)
            {
                // Under the lock StopWeight cannot close the cell or clear the field until the read
                // is done; a tick after StopWeight finds the field null.
                var loadcell = _drarevexLoadcell;
                if (loadcell == null)
                {
                    return;
                }

                result = loadcell.GetWeight();
            }
            // Weight and tare are divided by 1000 for Weight and Tarra, so 1250 becomes 1.25,
            // while NettWeight keeps the raw integer 1250.
            WeightData.Weight = result.Weight / 1000m;
            WeightData.NettWeight = result.Weight;
            WeightData.Tarra = result.Tare / 1000m;
            // Any state other than the three listed ones, including unnamed values, reads as
            // Unstable.
            WeightData.LoadcellStatus = result.State switch
            {
                DrarevexLoadcellState.Stabel => LoadcellStatus.Stable,
                DrarevexLoadcellState.Overloaded => LoadcellStatus.Overloaded,
                DrarevexLoadcellState.Underloaded => LoadcellStatus.Underloaded,
                _ => LoadcellStatus.Unstable,
            };
            if (ShouldNotify())
                OnChange?.Invoke();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not read the Drarevex loadcell");
        }
        finally
        {
            try
            {
                // The timer is re-armed even after a failed read; if StopWeight disposed it in the
                // meantime, Start throws ObjectDisposedException, which is ignored.
                _timer?.Start();
            }
            catch (ObjectDisposedException)
            {
                // closed while the tick was running
            }
        }
    }
}
