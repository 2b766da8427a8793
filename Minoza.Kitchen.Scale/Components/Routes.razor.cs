/*
 * Routes by the page components in this assembly. A matched route renders through RouteView with
 * MainLayout as the default layout, and the route data is passed on to it. An address that matches
 * no page renders a short Dutch not-found message inside the same MainLayout through LayoutView,
 * so the top bar stays available there too.
 */
using Minoza.Kitchen.Scale.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Minoza.Kitchen.Scale.Components;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddAttribute(1, "AppAssembly", typeof(Routes).Assembly);
        builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
        {
            foundBuilder.OpenComponent<RouteView>(3);
            foundBuilder.AddAttribute(4, "RouteData", routeData);
            foundBuilder.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
            foundBuilder.CloseComponent();
        }));
        // Without this fragment an unknown address would show no layout at all.
        builder.AddAttribute(6, "NotFound", (RenderFragment)(notFoundBuilder =>
        {
            notFoundBuilder.OpenComponent<LayoutView>(7);
            notFoundBuilder.AddAttribute(8, "Layout", typeof(MainLayout));
            notFoundBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddMarkupContent(10, "<div class=\"empty\">Deze pagina bestaat niet. <a href>Terug</a></div>");
            }));
            notFoundBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
