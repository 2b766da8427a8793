/*
 * Holds the title and the back link that a page sets for its layout (AppointmentLayout,
 * StockLayout). A null back link means the page has no way back.
 */
namespace Minoza.Scale.Shared.Infrastructure.Butcher;

public class PageStateService
{
    public string Title { get; private set; } = string.Empty;
    public string? BackUrl { get; private set; }

    public event Action? OnChange;

    public void SetProperty(string title, string? backUrl)
    {
        Title = title;
        BackUrl = backUrl;
        OnChange?.Invoke();
    }
}
