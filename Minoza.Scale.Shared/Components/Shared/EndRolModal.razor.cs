/*
 * Shows a modal saying the label roll is empty, with one button that asks the printer to feed a
 * label. The modal closes only when the printer reports a normal status. The enclosing modal
 * supplies the modal instance as a cascading parameter, and the printer service is injected. The
 * render tree is built by hand, and each element carries the scope attribute so the component's
 * isolated styles apply.
 */
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Scale.Shared.Components.Shared;

public class EndRolModal : ComponentBase
{
    private const string Scope = "b-6lgacud2wz";

    [CascadingParameter]
    private BlazoredModalInstance ModalInstance { get; set; }
    
    /// <summary>
    /// Any status other than Normal leaves the modal open, so the user can fix the roll and press
    /// the button again.
    /// </summary>
    private async Task FeedLabel()
    {
        var result = PrinterService.FeedLabel();

        if (result is Utils.PrinterUtils.PrinterStatus.Normal)
        {
            await ModalInstance.CloseAsync();
        }
    }

    [Inject]
    private IPrinterService PrinterService { get; set; }
    
    [Inject]
    private MediatR.IMediator Mediator { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match frames between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "end-roll-modal");
        // This valueless attribute matches the one written inline in the static markup, so one set
        // of scoped style rules reaches both.
        builder.AddAttribute(2, Scope);
        builder.AddMarkupContent(3,
            "<div class=\"modal-head\" b-6lgacud2wz><div class=\"modal-icon danger\" b-6lgacud2wz><i class=\"fa fa-toilet-paper-slash fa-beat-fade\" b-6lgacud2wz></i></div>\r\n" +
            "        <div b-6lgacud2wz><div class=\"modal-title\" b-6lgacud2wz>Etiketrol is op</div>\r\n" +
            "            <div class=\"modal-subtitle\" b-6lgacud2wz>Plaats een nieuwe rol om verder te gaan</div></div></div>\r\n    ");
        builder.AddMarkupContent(4,
            "<p class=\"modal-text\" b-6lgacud2wz>Druk na het plaatsen op <strong b-6lgacud2wz>Doorvoeren</strong>, zodat de printer het begin van het etiket vindt.</p>\r\n    ");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "modal-actions");
        builder.AddAttribute(7, Scope);

        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "touch-btn gold block");
        // Passing this as the receiver makes the component re-render after FeedLabel finishes.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FeedLabel));
        builder.AddAttribute(11, Scope);
        builder.AddMarkupContent(12, "<i class=\"fa fa-arrow-up-from-bracket\" b-6lgacud2wz></i>\r\n            ");
        builder.AddMarkupContent(13, "<span b-6lgacud2wz>Doorvoeren</span>");
        builder.CloseElement();

        // Closes the actions container first, then the outer modal element.
        builder.CloseElement();
        builder.CloseElement();
    }
}
