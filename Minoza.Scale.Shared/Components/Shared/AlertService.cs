/*
 * Holds the toasts that pages raise with ShowToast. Each toast disappears by itself after a few
 * seconds; OnChange tells the AlertMessage component to re-render.
 */
namespace Minoza.Scale.Shared.Components.Shared;

public record AlertToast(Guid Id, string Message, ToastLevel Level);

public class AlertService
{
    private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(4);
    private readonly object _lock = new();
    private readonly List<AlertToast> _toasts = new();

    public event Action? OnChange;

    public IReadOnlyList<AlertToast> Toasts
    {
        get
        {
            lock (_lock)
            {
                return _toasts.ToArray();
            }
        }
    }

    public void ShowToast(string message, ToastLevel level)
    {
        var toast = new AlertToast(Guid.NewGuid(), message, level);
        lock (_lock)
        {
            _toasts.Add(toast);
        }
        OnChange?.Invoke();

        _ = Task.Delay(ShowTime).ContinueWith(_ => RemoveToast(toast.Id), TaskScheduler.Default);
    }

    public void RemoveToast(Guid id)
    {
        lock (_lock)
        {
            if (_toasts.RemoveAll(t => t.Id == id) == 0) return;
        }
        OnChange?.Invoke();
    }
}
