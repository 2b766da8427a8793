/*
 * Asks to confirm an action in a modal window over a dark overlay. A click on the overlay and the
 * Annuleren button both raise OnCancel, and the confirm button raises OnConfirm. The dialog keeps
 * no open state of its own, so the parent shows and hides it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>Vraagt om bevestiging voordat iets ingrijpends gebeurt.</summary>
public class ConfirmDialog : ComponentBase
{
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string ConfirmText { get; set; } = "OK";
    [Parameter] public bool Danger { get; set; }
    [Parameter] public EventCallback OnConfirm { get; set; }
    [Parameter] public EventCallback OnCancel { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay");
        builder.AddAttribute(2, "onclick", OnCancel);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal");
        // Stops clicks inside the window from reaching the overlay, which would otherwise count
        // every click in the window as a cancel.
        builder.AddEventStopPropagationAttribute(5, "onclick", true);

        builder.OpenElement(6, "h2");
        builder.AddContent(7, Title);
        builder.CloseElement();
        // The caller's content sits between the title and the buttons.
        builder.AddContent(8, ChildContent);

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "modal-actions");
        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "class", "btn");
        builder.AddAttribute(13, "onclick", OnCancel);
        builder.AddContent(14, "Annuleren");
        builder.CloseElement();
        builder.AddMarkupContent(15, " ");
        builder.OpenElement(16, "button");
        // Danger turns the confirm button red-styled instead of primary, for destructive actions.
        builder.AddAttribute(17, "class", Danger ? "btn danger" : "btn primary");
        builder.AddAttribute(18, "onclick", OnConfirm);
        builder.AddContent(19, ConfirmText);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
