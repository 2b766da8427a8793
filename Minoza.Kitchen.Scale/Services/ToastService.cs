/*
 * Shows one message at a time and clears it after a delay. Each Show cancels the previous timer,
 * so an older timer never wipes a newer message.
 */
namespace Minoza.Kitchen.Scale.Services;

public enum ToastKind
{
    Success,
    Info,
    Warning,
    Error
}

/// <summary>
/// A short confirmation on screen. Holds at most one message at a time.
/// </summary>
public class ToastService
{
    private CancellationTokenSource? _hide;

    public string? Message { get; private set; }
    public ToastKind Kind { get; private set; } = ToastKind.Success;
    public event Action? Changed;

    public void Show(string message, ToastKind kind = ToastKind.Success, int seconds = 4)
    {
        _hide?.Cancel();
        _hide = new CancellationTokenSource();
        var token = _hide.Token;

        Message = message;
        Kind = kind;
        Changed?.Invoke();

        // The continuation runs on the thread pool, so Changed fires off the caller's thread. A
        // cancelled delay skips the clear.
        _ = Task.Delay(TimeSpan.FromSeconds(seconds), token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                Message = null;
                Changed?.Invoke();
            }
        }, TaskScheduler.Default);
    }

    public void Hide()
    {
        // Cancelling first stops the pending timer from raising Changed again after this.
        _hide?.Cancel();
        Message = null;
        Changed?.Invoke();
    }
}
