/*
 * Reads board identity, counters and backlight state, and sets brightness, through a native
 * driver. Every operation runs inside TryInitialized, which holds a lock, initializes the driver,
 * runs the work and uninitializes it afterwards. Reads go through TryRun, which uses the first
 * board of a class and otherwise one found by the locator. WithBoard closes each opened handle
 * when the work is done. Brightness is converted between percent and a 0–255 driver range. If the
 * library is missing, results come back null or false.
 */
using Minoza.Scale.Hardware.Board;
using System;
using Microsoft.Extensions.Logging;

namespace Minoza.Scale.Shared.Hardware.Board.Jida
{
    /// <summary>
    /// Hardware access through the Jida driver (jida.dll).
    /// </summary>
    public class JidaBoardService : IBoardService
    {
        private readonly ILogger<JidaBoardService> _logger;
        /// <summary>
        /// Serializes initialize, work and uninitialize, so one caller's uninitialize cannot end
        /// the driver session while another caller is still using it.
        /// </summary>
        private readonly object _lock = new object();

        public JidaBoardService(ILogger<JidaBoardService> logger)
        {
            _logger = logger;
        }

        public BoardDetails? GetBoardDetails()
        {
            // Stays null if the driver is unavailable, no board opens, or the info call fails.
            BoardDetails? details = null;

            TryRun("CPU", handle =>
            {
                var info = new JidaBoardInfo
                {
                    Size = System.Runtime.InteropServices.Marshal.SizeOf<JidaBoardInfo>()
                };

                if (!JidaWrapper.JidaBoardGetInfoA(handle, ref info))
                {
                    _logger.LogWarning("JidaBoardGetInfo failed");
                    return;
                }

                int bootCounter = 0;
                int runningHours = 0;

                // The boot counter and running hours each become null when their own call fails,
                // so one failing counter does not discard the other details.
                details = new BoardDetails(
                    info.Board,
                    info.Manufacturer,
                    info.SerialNumber,
                    Revision(info.HardwareRevision),
                    Revision(info.FirmwareRevision),
                    ToDate(info.ManufacturingDate),
                    JidaWrapper.JidaBoardGetBootCounter(handle, ref bootCounter) ? bootCounter : null,
                    JidaWrapper.JidaBoardGetRunningTimeMeter(handle, ref runningHours) ? runningHours : null);
            });

            return details;
        }

        public DisplayState? GetDisplayState()
        {
            DisplayState? state = null;

            TryRun("VGA", handle =>
            {
                int backlight = 0;
                int enabled = 0;

                if (!JidaWrapper.JidaVgaGetBacklight(handle, ref backlight))
                {
                    _logger.LogWarning("JidaVgaGetBacklight failed");
                    return;
                }

                // If reading the enable flag fails, the backlight is reported as on; only a
                // successful read of 0 reports it as off.
                bool backlightOn = !JidaWrapper.JidaVgaGetBacklightEnable(handle, ref enabled) || enabled != 0;

                // Scales the raw 0–255 value to percent, e.g. 128 * 100 / 255 = 50.2, which rounds
                // to 50.
                state = new DisplayState((int)Math.Round(backlight * 100.0 / 255.0), backlightOn);
            });

            return state;
        }

        public bool SetBrightness(int percent)
        {
            // Clamps to 0..100 and then scales to 0..255. For example, 50 gives 127.5, which
            // Math.Round's to-even rounding makes 128, and 150 clamps to 100 and gives 255.
            int value = (int)Math.Round(Math.Clamp(percent, 0, 100) * 255 / 100.0);
            bool success = false;

            TryInitialized(() =>
            {
                int vgaCount = JidaWrapper.JidaBoardCount("VGA", 0);
                _logger.LogInformation("JIDA boards: {Total} in total, {Vga} VGA, {Cpu} CPU",
                    JidaWrapper.JidaBoardCount(null, 0), vgaCount,
                    JidaWrapper.JidaBoardCount("CPU", 0));

                // Tries each VGA board index in turn and stops at the first board whose backlight
                // was set.
                for (int i = 0; i < vgaCount && !success; i++)
                {
                    success = WithBoard(() => OpenByClass("VGA", i), handle => TrySetBacklight(handle, value));
                }

                // Falls back to CPU board index 0, then to the locator, and uses the locator only
                // if the CPU attempt failed.
                if (!success)
                {
                    success = WithBoard(() => OpenByClass("CPU", 0), handle => TrySetBacklight(handle, value))
                        || WithBoard(OpenByName, handle => TrySetBacklight(handle, value));
                }
            });

            if (!success)
            {
                _logger.LogWarning("Could not set the backlight to {Value} on any JIDA board", value);
            }

            return success;
        }

        /// <summary>
        /// The name and current value are read only for logging, so a failure to read them does not
        /// stop the set attempt.
        /// </summary>
        private bool TrySetBacklight(IntPtr handle, int value)
        {
            var name = new System.Text.StringBuilder(32);
            JidaWrapper.JidaBoardGetNameA(handle, name, name.Capacity);

            int current = 0;
            bool readable = JidaWrapper.JidaVgaGetBacklight(handle, ref current);

            if (JidaWrapper.JidaVgaSetBacklight(handle, value))
            {
                _logger.LogInformation("Backlight of board {Board} set from {Current} to {Value}",
                    name, current, value);
                return true;
            }

            // Captured before the retry calls, so the logged error belongs to the first set
            // attempt.
            int lastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();

            // The backlight may be switched off, in which case the brightness has to be set
            // after enabling it again
            if (JidaWrapper.JidaVgaSetBacklightEnable(handle, 1) && JidaWrapper.JidaVgaSetBacklight(handle, value))
            {
                _logger.LogInformation("Backlight of board {Board} set to {Value} after enabling it", name, value);
                return true;
            }

            _logger.LogWarning(
                "JidaVgaSetBacklight({Value}) failed on board {Board} (current {Current}, readable {Readable}), Win32 error {Error}",
                value, name, current, readable, lastError);

            return false;
        }

        /// <summary>
        /// Runs the action on at most one board. Because the action always returns true, the
        /// locator is used only when opening the class board at index 0 fails.
        /// </summary>
        private void TryRun(string boardClass, Action<IntPtr> action)
        {
            TryInitialized(() =>
            {
                bool found = WithBoard(() => OpenByClass(boardClass, 0), handle =>
                {
                    action(handle);
                    return true;
                }) || WithBoard(OpenByName, handle =>
                {
                    action(handle);
                    return true;
                });

                if (!found)
                {
                    _logger.LogWarning("No JIDA board of class {Class} found", boardClass);
                }
            });
        }

        /// <summary>
        /// Uninitialize runs only after a successful initialize, even if the action throws.
        /// </summary>
        private void TryInitialized(Action action)
        {
            lock (_lock)
            {
                try
                {
                    if (!JidaWrapper.JidaDllInitialize())
                    {
                        _logger.LogWarning("JIDA driver could not be initialized");
                        return;
                    }

                    try
                    {
                        action();
                    }
                    finally
                    {
                        JidaWrapper.JidaDllUninitialize();
                    }
                }
                catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
                {
                    _logger.LogInformation("jida.dll not available: {Message}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns false without calling the action when opening yields no handle. Otherwise it
        /// returns the action's result and closes the handle even if the action throws.
        /// </summary>
        private static bool WithBoard(Func<IntPtr?> open, Func<IntPtr, bool> action)
        {
            if (open() is not IntPtr handle)
            {
                return false;
            }

            try
            {
                return action(handle);
            }
            finally
            {
                JidaWrapper.JidaBoardClose(handle);
            }
        }

        private static IntPtr? OpenByClass(string boardClass, int index)
        {
            var handle = IntPtr.Zero;
            // The handle is returned only when the open call reports success; otherwise the result
            // is null.
            return JidaWrapper.JidaBoardOpen(boardClass, index, 0, ref handle) ? handle : null;
        }

        private static IntPtr? OpenByName()
        {
            // Null when the locator finds nothing.
            return JidaBoardLocator.Open(null, null)?.Handle;
        }

        /// <summary>
        /// Jida revisions are stored as one byte for the major part, and another one
        /// for the minor part
        /// </summary>
        private static string Revision(ushort revision)
        {
            // For example, 0x0102 shifts to a major part of 1 and masks to a minor part of 2,
            // giving "1.2".
            return $"{revision >> 8}.{revision & 0xFF}";
        }

        private static DateTime? ToDate(JidaSystemTime time)
        {
            try
            {
                // A year of 0 yields no date. A month or day that is out of range throws
                // ArgumentOutOfRangeException, which is caught below and also gives null.
                return time.Year > 0 ? new DateTime(time.Year, time.Month, time.Day) : null;
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }
    }
}
