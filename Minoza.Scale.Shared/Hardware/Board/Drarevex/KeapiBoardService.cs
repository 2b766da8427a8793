/*
 * Wraps the native KEAPI board library behind IBoardService: it reads board details, reads the
 * display backlight as a percentage and sets it. Every call goes through TryRun. TryRun holds one
 * lock, initializes the library once on first use and then runs the native call, so calls are
 * serialized and initialization never races. Failures come back as null or false instead of
 * exceptions. Non-zero result codes are logged as warnings, and a missing or unloadable DLL is
 * logged and swallowed.
 */
using Minoza.Scale.Hardware.Board;
using Minoza.Scale.Core;
using Microsoft.Extensions.Logging;

namespace Minoza.Scale.Shared.Hardware.Board.Drarevex;

/// <summary>
/// Reads board and display information from KEAPI (Drarevex's <c>keapi.dll</c>).
/// </summary>
public class KeapiBoardService : IBoardService
{
    /// <summary>
    /// Full-scale raw backlight value; percentages map linearly onto 0..255.
    /// </summary>
    private const int BrightnessMax = 255;
    private const int DisplayNr = 0;

    private readonly ILogger<KeapiBoardService> _logger;
    /// <summary>
    /// Set only after KEApiLibInitialize returns 0, so a failed initialization is tried again on
    /// the next call. Read and written only inside the lock.
    /// </summary>
    private bool _initialized;
    private readonly object _lock = new();

    public KeapiBoardService(ILogger<KeapiBoardService> logger)
    {
        _logger = logger;
    }

    public BoardDetails? GetBoardDetails()
    {
        // Stays null if initialization, the library load or the info call fails, because the
        // lambda assigns it only on success.
        BoardDetails? details = null;
        TryRun(() =>
        {
            var result = KEApiCS.KEApiGetBoardInfo(out var info);
            if (result != 0)
            {
                _logger.LogWarning("KEApiGetBoardInfo failed: 0x{Result:X8}", result);
                return;
            }

            // The boot count is optional: a failing call or a negative counter gives null instead
            // of failing the whole result.
            int? bootCount = KEApiCS.KEApiGetBootCounter(out var bootCounter) == 0 && bootCounter >= 0
                ? bootCounter
                : null;

            details = new BoardDetails(
                Board: info.boardName,
                Manufacturer: info.boardManufacturer,
                SerialNumber: info.boardSerialNumber,
                HardwareVersion: info.hardwareVersion,
                FirmwareVersion: info.firmwareVersion,
                ManufacturingDate: ToDate(info.manufacturingDate),
                BootCount: bootCount,
                RunningHours: null);
        });
        return details;
    }

    public DisplayState? GetDisplayState()
    {
        DisplayState? state = null;
        TryRun(() =>
        {
            var result = KEApiCS.KEApiGetBacklightValue(DisplayNr, out var value);
            if (result != 0)
            {
                _logger.LogWarning("KEApiGetBacklightValue failed: 0x{Result:X8}", result);
                return;
            }

            // Example: raw 128 gives 128 * 100 / 255 = 50.2, rounded to 50. A raw value of 0
            // reports the display as off.
            var percent = (int)Math.Round(value * 100.0 / BrightnessMax);
            state = new DisplayState(percent, value > 0);
        });
        return state;
    }

    public bool SetBrightness(int percent)
    {
        // Clamps to 0..100 first, then scales. For 50%, 50 * 255 / 100 = 127.5, which Math.Round
        // rounds to even, giving 128.
        var value = (int)Math.Round(Math.Clamp(percent, 0, 100) * BrightnessMax / 100.0);
        // Starts non-zero, so a call that TryRun skips (no DLL or failed initialization) counts as
        // failure and returns false.
        var result = uint.MaxValue;
        TryRun(() => result = KEApiCS.KEApiSetBacklightValue(DisplayNr, value));

        if (result != 0)
        {
            _logger.LogWarning("Could not set the backlight to {Value}: 0x{Result:X8}", value, result);
        }

        return result == 0;
    }

    /// <summary>
    /// Runs a KEAPI call on an initialized library. A missing or unloadable library is logged and skipped.
    /// </summary>
    private void TryRun(Action action)
    {
        // The lock also covers the native call itself, so KEAPI is never entered from two threads
        // at once.
        lock (_lock)
        {
            try
            {
                if (!_initialized)
                {
                    var result = KEApiCS.KEApiLibInitialize();
                    if (result != 0)
                    {
                        _logger.LogWarning("KEAPI could not be initialized: 0x{Result:X8}", result);
                        // Returns without running the action, so callers keep their null or false
                        // default.
                        return;
                    }
                    _initialized = true;
                }

                action();
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
            {
                // No KEAPI driver or keapi.dll on this machine.
                _logger.LogInformation("keapi.dll not available: {Message}", ex.Message);
            }
        }
    }

    /// <summary>
    /// Converts Unix seconds to the local calendar date and drops the time of day; zero or a
    /// negative value means no date.
    /// </summary>
    private static DateTime? ToDate(long timestamp) =>
        timestamp > 0 && timestamp < 253402300800 // ignore out-of-range timestamps like year 0 or 10000
            ? DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime.Date
            : null;
}
