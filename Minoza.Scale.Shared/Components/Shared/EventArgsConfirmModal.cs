/*
 * Event data that says whether the user confirmed a modal; false by default.
 */
namespace Minoza.Scale.Shared.Components.Shared;

public class EventArgsConfirmModal : EventArgs
{
    public bool IsConfirmed { get; set; } = false;
}
