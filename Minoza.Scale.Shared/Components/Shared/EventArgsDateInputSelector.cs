/*
 * Event data that carries the chosen date and time; null until one is set.
 */
namespace Minoza.Scale.Shared.Components.Shared;

public class EventArgsDateInputSelector : EventArgs
{
    public DateTime? SelectedDateTime { get; set; } = null;
}
