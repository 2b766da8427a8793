/*
 * Asks the user to confirm an action. Closes its modal with ModalResult.Ok(true) when confirmed and
 * with ModalResult.Ok(false) when cancelled.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Shared;

public class ConfirmModal : ComponentBase
{
    [CascadingParameter]
    private BlazoredModalInstance ModalInstance { get; set; } = default!;

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string Message { get; set; } = string.Empty;

    private async Task Close(bool confirmed)
    {
        BeepService.KeyBeep();
        await ModalInstance.CloseAsync(ModalResult.Ok(confirmed));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "confirm-modal");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "modal-head");
        builder.AddMarkupContent(4, "<div class=\"modal-icon\"><i class=\"fa fa-question\"></i></div>");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "modal-title");
        builder.AddContent(7, Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(8, "p");
        builder.AddAttribute(9, "class", "modal-text");
        builder.AddContent(10, Message);
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "modal-actions");
        builder.OpenComponent<TouchButton>(13);
        builder.AddAttribute(14, "Class", "touch-btn block cancel");
        builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create(this, () => Close(false)));
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(17, "<span>Annuleren</span>")));
        builder.CloseComponent();
        builder.OpenComponent<TouchButton>(18);
        builder.AddAttribute(19, "Class", "touch-btn gold block");
        builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create(this, () => Close(true)));
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(22, "<i class=\"fa fa-check\"></i> <span>Ja</span>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
