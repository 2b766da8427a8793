/*
 * Tells the open screens (operator and customer window) that the synced data or settings changed,
 * so they reload. Shared by all windows.
 */
namespace Minoza.Scale.Shared.Infrastructure;

public class SettingsChangeService
{
    public event Action? OnChange;

    public void TriggerSettingsChange() => OnChange?.Invoke();
}
