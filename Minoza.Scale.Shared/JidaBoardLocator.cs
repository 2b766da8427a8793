/*
 * Locates and opens a board through JidaWrapper. Open tries board names first and then opens
 * boards by index. It does not initialize the driver and leaves the returned handle open for the
 * caller. Scan is a diagnostic pass: it initializes the driver, opens, names and closes each
 * board, then uninitializes, returning the names it read. Both report progress in Dutch to an
 * optional LoadcellLog.
 */
using Minoza.Scale.Hardware.Board;
using System;
using System.Collections.Generic;

namespace Minoza.Scale.Shared;

public static class JidaBoardLocator
{
    /// <summary>
    /// Board used when nothing else is configured.
    /// </summary>
    public const string DefaultBoardName = "UUP6";

    /// <summary>
    /// Board names auto-detection tries, in order.
    /// </summary>
    public static readonly string[] KnownBoardNames = { "UUP6", "MNP1" };

    /// <summary>
    /// Opens a board by configured name, or (empty name) tries each known
    /// board name in turn, then falls back to scanning whatever boards are
    /// present and logging their identity.
    /// </summary>
    public static (nint Handle, string Name)? Open(string? configuredName, LoadcellLog? log = null)
    {
        // Null and whitespace-only names both become empty, which selects automatic detection.
        configuredName = (configuredName ?? "").Trim();
        // A configured name is the only name tried; KnownBoardNames are skipped, but the index
        // scan below still runs if that name fails.
        var attempts = configuredName.Length > 0 ? new[] { configuredName } : KnownBoardNames;
        log?.Add(configuredName.Length > 0
            ? $"Board zoeken: ingesteld op '{configuredName}'"
            : $"Board zoeken: automatisch, eerst {string.Join(", ", KnownBoardNames)}");

        foreach (var name in attempts)
        {
            if (TryOpenByName(name) is { } opened)
            {
                log?.Add($"Board '{name}' geopend");
                return (opened, name);
            }
            log?.Add($"Board '{name}' niet gevonden");
        }

        // Fallback: the first board by index that opens wins, and its name is read back. If the
        // count is 0 the loop is skipped and null is returned.
        var count = JidaWrapper.JidaBoardCount(null, 0);
        log?.Add($"Scannen: JIDA meldt {count} board(s)");
        for (int index = 0; index < count; index++)
        {
            nint handle = IntPtr.Zero;
            // Success needs both a true result and a non-zero handle.
            if (JidaWrapper.JidaBoardOpen(null, index, 0, ref handle) && handle != IntPtr.Zero)
            {
                var boardName = GetBoardName(handle);
                log?.Add($"Board #{index} '{boardName}' geopend");
                return (handle, boardName);
            }
            log?.Warning($"Board #{index} kon niet geopend worden");
        }

        log?.Error("Geen JIDA-board gevonden");
        return null;
    }

    /// <summary>
    /// Diagnostic scan: lists every board the driver can see and logs the
    /// identity of each one. Initializes and uninitializes the driver around it.
    /// </summary>
    public static IReadOnlyList<string> Scan(LoadcellLog? log = null)
    {
        var names = new List<string>();

        // The catch covers a missing DLL, a missing entry point or a wrong image format from any
        // call inside, and returns the names gathered so far.
        try
        {
            if (!JidaWrapper.JidaDllInitialize())
            {
                log?.Error("Scan: jida.dll kon niet geïnitialiseerd worden");
                return names;
            }

            try
            {
                log?.Add($"Scan: jida.dll versie {JidaVersion()}");
                // These per-class counts are only logged; the total below uses no class filter.
                foreach (var klass in new[] { "CPU", "VGA", "I2C" })
                    log?.Add($"Scan: {JidaWrapper.JidaBoardCount(klass, 0)} board(s) van klasse {klass}");

                int total = JidaWrapper.JidaBoardCount(null, 0);
                log?.Add($"Scan: {total} board(s) in totaal");

                for (int index = 0; index < total; index++)
                {
                    nint handle = IntPtr.Zero;
                    if (!JidaWrapper.JidaBoardOpen(null, index, 0, ref handle) || handle == IntPtr.Zero)
                    {
                        log?.Warning($"Scan: board #{index} kon niet geopend worden");
                        continue;
                    }

                    try
                    {
                        var name = GetBoardName(handle);
                        names.Add(name);
                        log?.Add($"Scan: board #{index} heet '{name}', {JidaWrapper.JidaI2CCount(handle)} I2C-bus(sen)");
                    }
                    finally
                    {
                        // Each board is closed even if reading its name throws, unlike Open, which
                        // keeps its handle.
                        JidaWrapper.JidaBoardClose(handle);
                    }
                }
            }
            finally
            {
                // Uninitialize runs only after a successful initialize, because the early return
                // above sits outside this try.
                JidaWrapper.JidaDllUninitialize();
            }
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
        {
            log?.Error($"Scan: jida.dll niet beschikbaar ({ex.Message})");
        }

        return names;
    }

    /// <summary>
    /// Falls back to a placeholder when the driver lacks JidaBoardGetNameA,
    /// rather than failing the whole read.
    /// </summary>
    public static string GetBoardName(nint handle)
    {
        try
        {
            // The capacity of 64 is passed as the buffer length. A false result or a missing entry
            // point yields "?".
            var buffer = new System.Text.StringBuilder(64);
            if (JidaWrapper.JidaBoardGetNameA(handle, buffer, buffer.Capacity))
                return buffer.ToString();
        }
        catch (EntryPointNotFoundException)
        {
        }

        return "?";
    }

    private static string JidaVersion()
    {
        var version = JidaWrapper.JidaDllGetVersion();
        // Splits the 32-bit value at 16 bits, e.g. 0x00020005 gives "2.5".
        return $"{version >> 16}.{version & 0xFFFF}";
    }

    /// <summary>
    /// Returns null when opening fails or the handle is zero.
    /// </summary>
    private static nint? TryOpenByName(string name)
    {
        nint handle = IntPtr.Zero;
        return JidaWrapper.JidaBoardOpenByNameA(name, ref handle) && handle != IntPtr.Zero
            ? handle
            : null;
    }
}
