/*
 * Plays one of three fixed tones (success, error, key press) through the console speaker on
 * Windows, does nothing elsewhere, and swallows any exception the beep throws.
 */
using System.Runtime.Versioning;

namespace Minoza.Scale.Hardware;

public static class Beep
{
    public static void Success()
    {
        Play(2000, 120);
    }

    public static void Error()
    {
        Play(3000, 400);
    }

    public static void Key()
    {
        Play(500, 100);
    }

    /// <summary>
    /// Frequency is in hertz and duration in milliseconds, as Console.Beep takes them.
    /// </summary>
    private static void Play(int frequency, int duration)
    {
        // Console.Beep is Windows-only; skip on other platforms
        if (!OperatingSystem.IsWindows())
            return;

        try
        {
            Console.Beep(frequency, duration);
        }
        catch
        {
            // ignore
        }
    }
}
