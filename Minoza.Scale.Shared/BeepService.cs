/*
 * Plays console beeps on thread-pool tasks so callers never wait. A shared lock makes overlapping
 * beeps play one after another, and any failure to beep is ignored.
 */
using System;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared;

public static class BeepService
{
    private static readonly object _lock = new object();

    public static void ErrorBeep()
    {
        Play(3000, 400);
    }

    public static void SuccessBeep()
    {
    }

    public static void KeyBeep()
    {
        Play(500, 100);
    }

    private static void Play(int frequency, int duration)
    {
        // Fire-and-forget: the task is not awaited.
        Task.Run(() =>
        {
            lock (_lock)
            {
                try
                {
                    Console.Beep(frequency, duration);
                }
                catch
                {
                    // system silent or sound card unavailable → ignore
                }
            }
        });
    }
}
