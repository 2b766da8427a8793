/*
 * Renders a single text input that receives scanner input and acts when its value changes.
 * OnBarcode clears the field, trims the code and offers it to ScanService first. Only when no
 * screen claims the code is it routed to a stock page by its length; any other length is ignored.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MediatR;

namespace Minoza.Scale.Shared.Components.Shared;

public class BarcodeScanner : ComponentBase
{
    public string Barcode { get; set; } = string.Empty;
    private InputText InputText { get; set; } = new InputText();

    private async Task OnBarcode(string barcode)
    {
        // Cleared before any await, so the next render empties the input for the following scan.
        Barcode = string.Empty;
        // A null value becomes empty, which matches neither routed length.
        barcode = barcode?.Trim() ?? string.Empty;

        // For example, an unclaimed 10-character code opens /butcher/stock/secundair/ followed by
        // the code, an 18-character code opens the clearance page, and anything else does nothing.
        if (!await ScanService.TryHandleAsync(barcode))
        {
            // geen pagina heeft de scan opgeeist: de algemene route
            if (barcode.Length == 10)
                NavigationManager.NavigateTo("/butcher/stock/secundair/" + barcode, false);
            else if (barcode.Length == 18)
                NavigationManager.NavigateTo("/butcher/stock/clearance/" + barcode, false);
        }

        // Re-renders so that the cleared Barcode reaches the input.
        StateHasChanged();
    }

    [Inject] private ScanService ScanService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] IMediator Mediator { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        // The form's model is the barcode string itself; EditForm needs a non-null model, which
        // the empty default provides.
        builder.AddAttribute(1, "Model", Barcode);
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => content =>
        {
            content.OpenComponent<InputText>(3);
            content.AddAttribute(4, "class", "my-input");
            content.AddAttribute(5, "Value", Barcode);
            content.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => Barcode));
            // InputText raises this on the input's change event rather than on each keystroke, so
            // OnBarcode receives the whole code.
            content.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, OnBarcode));
            content.AddComponentReferenceCapture(8, value => InputText = (InputText)value);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
