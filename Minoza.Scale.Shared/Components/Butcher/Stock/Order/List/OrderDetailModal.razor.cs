/*
 * Shows an order in a modal: customer, pick-up or delivery date, who ordered, the remark and the
 * ordered rows with the total. "Pakbon maken" closes the modal with the order as its result, so the
 * page that opened it can start a packing slip; CreatePackingslipDisabled turns that button off.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.List;

public class OrderDetailModal : ComponentBase
{
    /// <summary>
    /// Blazored.Modal cascades this when the component is shown as a modal. Close and
    /// CreatePackingslip both call it, so the component has to be opened through the modal service.
    /// </summary>
    [CascadingParameter]
    private BlazoredModalInstance ModalInstance { get; set; } = default!;

    [Parameter]
    public Slagerij.Core.Data.Models.Order Order { get; set; } = default!;

    [Parameter]
    public bool CreatePackingslipDisabled { get; set; }

    /// <summary>
    /// A cancelled result tells the opener that the user chose no order, so no packing slip is
    /// started.
    /// </summary>
    private async Task Close()
    {
        BeepService.KeyBeep();
        await ModalInstance.CancelAsync();
    }

    /// <summary>
    /// The Order passed in as a parameter goes back as the Ok result data, and the opener reads it
    /// from the modal result.
    /// </summary>
    private async Task CreatePackingslip()
    {
        BeepService.KeyBeep();
        await ModalInstance.CloseAsync(ModalResult.Ok(Order));
    }

    /// <summary>
    /// Markup is built by hand with fixed sequence numbers per source position. The numbers inside
    /// the row loop repeat for every row, and Blazor's diff accepts that.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "order-detail");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "modal-head");
        builder.AddMarkupContent(4, "<div class=\"modal-icon\"><i class=\"fa fa-file-alt\"></i></div>");
        builder.OpenElement(5, "div");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "modal-title");
        // Falls back to BesteldDoor when the order has no Klant or the customer's full name is
        // null.
        builder.AddContent(8, Order.Klant?.VolledigeNaam ?? Order.BesteldDoor);
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "modal-subtitle");
        // The order date is shown as day-month-four-digit year, separated by dashes.
        builder.AddContent(11, $"Order {Order.Id} · besteld {Order.BestelDatum:dd-MM-yyyy}");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "order-info");
        builder.OpenElement(14, "span");
        // One flag picks both the tag colour class (counter or stock) and the word: Bezorgen for
        // delivery, Afhalen for pick-up.
        builder.AddAttribute(15, "class", "sl-tag " + (Order.Bezorgen ? "counter" : "stock"));
        builder.AddContent(16, Order.Bezorgen ? "Bezorgen" : "Afhalen");
        builder.CloseElement();
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "date");
        builder.AddContent(19, Order.LeverDatum.ToString("dd-MM-yyyy"));
        builder.CloseElement();
        // An empty or whitespace-only value counts as absent, so no span holding only an icon is
        // rendered. The same rule applies to the remark below.
        if (!string.IsNullOrWhiteSpace(Order.BesteldDoor))
        {
            builder.OpenElement(20, "span");
            builder.AddMarkupContent(21, "<i class=\"fa fa-user\"></i> ");
            builder.AddContent(22, Order.BesteldDoor);
            builder.CloseElement();
        }
        if (!string.IsNullOrWhiteSpace(Order.Opmerking))
        {
            builder.OpenElement(23, "span");
            builder.AddMarkupContent(24, "<i class=\"fa fa-comment\"></i> ");
            builder.AddContent(25, Order.Opmerking);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "sl-list order-rows");
        // A null OrderRegels is treated like an empty list, so the empty message shows and the
        // loop runs zero times.
        var rows = Order.OrderRegels ?? new List<Slagerij.Core.Data.Models.OrderRegel>();
        if (rows.Count == 0)
        {
            builder.AddMarkupContent(28, "<div class=\"sl-empty\"><i class=\"fa fa-list\"></i>Geen regels in deze order.</div>");
        }
        foreach (var row in rows)
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "sl-row");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "main");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "title");
            builder.AddContent(35, row.Omschrijving);
            builder.CloseElement();
            if (!string.IsNullOrWhiteSpace(row.Opmerking))
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "meta");
                builder.AddContent(38, row.Opmerking);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(39, "span");
            builder.AddAttribute(40, "class", "qty");
            // The "0.###" format keeps up to three decimals and drops trailing zeros, so 1.500
            // shows as 1.5 and 2.000 as 2, using the current culture's decimal separator. A null
            // Eenheid leaves only the number and a trailing space.
            builder.AddContent(41, $"{row.Aantal:0.###} {row.Eenheid?.Naam}");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "order-total");
        builder.AddMarkupContent(44, "<span class=\"sl-label\">Totaal</span>");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "num");
        // The "c2" format gives the current culture's currency symbol with two decimals.
        builder.AddContent(47, Order.Totaalbedrag.ToString("c2"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "modal-actions");
        builder.OpenComponent<TouchButton>(50);
        builder.AddAttribute(51, "Class", "touch-btn block cancel");
        builder.AddAttribute(52, "OnClick", EventCallback.Factory.Create(this, Close));
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(54, "<span>Sluiten</span>")));
        builder.CloseComponent();
        // The button is left out entirely rather than disabled, so when CreatePackingslipDisabled
        // is set the modal can only be closed as cancelled.
        if (!CreatePackingslipDisabled)
        {
            builder.OpenComponent<TouchButton>(55);
            builder.AddAttribute(56, "Class", "touch-btn gold block");
            builder.AddAttribute(57, "OnClick", EventCallback.Factory.Create(this, CreatePackingslip));
            builder.AddAttribute(58, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(59, "<i class=\"fa fa-plus\"></i> <span>Pakbon maken</span>")));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
