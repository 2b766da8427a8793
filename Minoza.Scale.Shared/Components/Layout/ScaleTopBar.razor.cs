/*
 * The bar at the top of the main frame: the navigation buttons on the left and the status icons
 * on the right, both given by the layout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

public class ScaleTopBar : ComponentBase
{
    [Parameter]
    public RenderFragment? Navigation { get; set; }

    [Parameter]
    public RenderFragment? Status { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "top-bar");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "top-bar-navigation");
        builder.AddContent(4, Navigation);
        builder.CloseElement();
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "top-bar-status");
        builder.AddContent(7, Status);
        builder.CloseElement();
        builder.CloseElement();
    }
}
