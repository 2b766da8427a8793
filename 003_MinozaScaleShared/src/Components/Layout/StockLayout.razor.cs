/*
 * Frame of the butcher pages (orders, stock, production, recipes) inside the main layout: a header
 * with the back link and the title that the page set in PageStateService, the buttons to the
 * butcher screens, and the page body below; the barcode scanner input takes the scans on every butcher page.
 */
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

[Layout(typeof(MainLayout))]
public class StockLayout : LayoutComponentBase, IDisposable
{
    private record StockNavItem(string Href, string[] Match, string Icon, string Label);

    private static readonly StockNavItem[] NavItems =
    {
        new("/butcher/order/list", new[] { "/butcher/order", "/butcher/packingslip" }, "fa-file-alt", "Orders"),
        new("/butcher/stock/ontvangst", new[] { "/butcher/stock/ontvangst" }, "fa-truck", "Ontvangst"),
        new("/butcher/stock/primair", new[] { "/butcher/stock/primair", "/butcher/stock/clearance" }, "fa-cut", "Primair"),
        new("/butcher/stock/secundair", new[] { "/butcher/stock/secundair" }, "fa-layer-group", "Secundair"),
        new("/butcher/stock/mengen", new[] { "/butcher/stock/mengen" }, "fa-blender", "Mengen"),
        new("/recipe/list", new[] { "/recipe", "/production" }, "fa-book", "Recepten"),
        new("/butcher/stock/terugzoeken", new[] { "/butcher/stock/terugzoeken" }, "fa-search", "Terugzoeken")
    };

    [Inject]
    private PageStateService PageStateService { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized()
    {
        PageStateService.OnChange += OnPageStateChanged;
    }

    private void OnPageStateChanged()
    {
        _ = InvokeAsync(StateHasChanged);
    }

    private void GoBack(string url)
    {
        BeepService.KeyBeep();
        Navigation.NavigateTo(url);
    }

    public void Dispose()
    {
        PageStateService.OnChange -= OnPageStateChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page-layout stock-layout");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page-header");
        if (PageStateService.BackUrl is { } backUrl)
        {
            builder.OpenComponent<TouchElement>(4);
            builder.AddAttribute(5, "Class", "back-btn");
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => GoBack(backUrl)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(8, "<i class=\"fa fa-arrow-left\"></i>")));
            builder.CloseComponent();
        }
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "page-title");
        builder.AddContent(11, PageStateService.Title);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "stock-navigation");
        foreach (var item in NavItems)
        {
            builder.OpenComponent<TopBarButton>(14);
            builder.AddAttribute(15, "Href", item.Href);
            builder.AddAttribute(16, "Match", item.Match);
            builder.AddAttribute(17, "Icon", item.Icon);
            builder.AddAttribute(18, "Label", item.Label);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "page-body");
        builder.AddContent(21, Body);
        builder.CloseElement();

        builder.OpenComponent<BarcodeScanner>(22);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
