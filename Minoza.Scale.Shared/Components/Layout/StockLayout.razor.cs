/*
 * Frame of the butcher pages (orders, stock, production, recipes) inside the main layout: a header
 * with the back link and the title that the page set in PageStateService, the buttons to the
 * butcher screens, and the page body below; the barcode scanner input takes the scans on every butcher page.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

[Layout(typeof(MainLayout))]
public class StockLayout : PageLayoutBase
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

    protected override string LayoutClass => "stock-layout";

    protected override void BuildHeaderButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "stock-navigation");
        foreach (var item in NavItems)
        {
            builder.OpenComponent<TopBarButton>(2);
            builder.AddAttribute(3, "Href", item.Href);
            builder.AddAttribute(4, "Match", item.Match);
            builder.AddAttribute(5, "Icon", item.Icon);
            builder.AddAttribute(6, "Label", item.Label);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    protected override void BuildAfterBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BarcodeScanner>(0);
        builder.CloseComponent();
    }
}
