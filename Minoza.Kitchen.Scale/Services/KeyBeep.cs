using Minoza.Scale.Hardware;
using Microsoft.JSInterop;

namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// Piept bij een toetsaanslag.
/// </summary>
public static class KeyBeep
{
    [JSInvokable("KeyBeep")]
    public static void Play()
    {
        _ = Task.Run(Beep.Key);
    }
}
