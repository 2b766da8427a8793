/*
 * Order list: the open packing slips (tap one to go on with it) and "Nieuwe pakbon", which picks a
 * customer with CustomerSearch, creates a slip for that customer and opens it in the editor.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Create;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.List;

[Layout(typeof(StockLayout))]
[Route("/butcher/order/list")]
public class OrderList : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private PageStateService PageStateService { get; set; } = null!;

    private Pakbon[] Packingslips { get; set; } = [];
    private bool IsLoading = true;
    /// <summary>
    /// When true, the whole page is replaced by CustomerSearch. The Nieuwe pakbon button sets it,
    /// and CustomerSelected clears it on every outcome.
    /// </summary>
    private bool _useCustomerSearch;

    protected override async Task OnInitializedAsync()
    {
        // Clears the "Orders" entry of the shared PageStateService each time this page
        // initialises.
        PageStateService.SetProperty("Orders", null);
        // IsLoading stays true until this request returns, so the loader shows instead of a false
        // "no open slips" message.
        Packingslips = await Mediator.Send(new GetOpenPackingslipsRequest());
        IsLoading = false;
    }

    private void OpenPackingslip(Pakbon packingslip)
    {
        BeepService.KeyBeep();
        NavManager.NavigateTo($"/butcher/packingslip/{packingslip.Id}");
    }

    /// <summary>
    /// CustomerSearch calls this. A null customer means the search ended without a choice and just
    /// returns to the list. A null id from CreatePackingslipRequest gives an error beep and leaves
    /// the list showing.
    /// </summary>
    private async Task CustomerSelected(Klant? customer)
    {
        // The flag is cleared first so the list renders again whether or not a slip is created.
        _useCustomerSearch = false;
        if (customer is null)
        {
            return;
        }

        var id = await Mediator.Send(new CreatePackingslipRequest { CustomerId = customer.Id });
        if (id is null)
        {
            BeepService.ErrorBeep();
            return;
        }

        NavManager.NavigateTo($"/butcher/packingslip/{id}");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        if (_useCustomerSearch)
        {
            builder.OpenComponent<CustomerSearch>(1);
            builder.AddAttribute(2, "OnSelectedCustomer", EventCallback.Factory.Create<Klant>(this, CustomerSelected));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sl-page column order-list");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "sl-header");
        builder.AddMarkupContent(7, "<div class=\"sl-title\">Open pakbonnen<small>Kies een pakbon of maak een nieuwe voor een klant</small></div>");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "touch-btn small gold");
        // The handler only beeps and sets the flag. The re-render that follows an EventCallback
        // then swaps the list for CustomerSearch.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { BeepService.KeyBeep(); _useCustomerSearch = true; }));
        builder.AddMarkupContent(11, "<i class=\"fa fa-plus\"></i> <span>Nieuwe pakbon</span>");
        builder.CloseElement();
        builder.CloseElement();

        // The empty message appears above the sl-list div, which is still rendered with no rows.
        if (Packingslips.Length == 0)
        {
            builder.AddMarkupContent(12, "<div class=\"sl-empty\"><i class=\"fa fa-file-alt\"></i>Geen open pakbonnen.</div>");
        }
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "sl-list");
        foreach (var packingslip in Packingslips)
        {
            builder.OpenComponent<TouchElement>(15);
            builder.AddAttribute(16, "Class", "sl-row");
            // The foreach variable is a fresh variable on each pass, so each row's lambda opens
            // its own slip.
            builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create(this, () => OpenPackingslip(packingslip)));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(19, "div");
                content.AddAttribute(20, "class", "main");
                content.OpenElement(21, "div");
                content.AddAttribute(22, "class", "title");
                // A slip without a Klant renders an empty title.
                content.AddContent(23, packingslip.Klant?.GetFullName());
                content.CloseElement();
                content.OpenElement(24, "div");
                content.AddAttribute(25, "class", "meta");
                // ToLocalTime treats a Datum of unspecified kind as UTC before the date is
                // formatted. A null Regels counts as 0 rows.
                content.AddContent(26, $"Pakbon {packingslip.Id} · {packingslip.Datum.ToLocalTime():dd-MM-yyyy} · {packingslip.Regels?.Count ?? 0} regels");
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
