// Stands in for Blazored.Modal's ModalOptions (package not served): the options Minoza.Scale.Shared sets.
namespace Blazored.Modal;

public class ModalOptions
{
    /// <summary>Where the dialog sits on the screen; Middle when not set.</summary>
    public ModalPosition? Position { get; set; }

    /// <summary>Leaves out the title bar (and its close button).</summary>
    public bool? HideHeader { get; set; }

    /// <summary>A click on the dark background then does not cancel the modal.</summary>
    public bool? DisableBackgroundCancel { get; set; }

    /// <summary>Renders the component on the background without the dialog frame.</summary>
    public bool? UseCustomLayout { get; set; }

    /// <summary>Extra CSS class(es) on the dialog.</summary>
    public string? Class { get; set; }
}
