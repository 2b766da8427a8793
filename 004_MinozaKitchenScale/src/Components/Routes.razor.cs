using Minoza.Kitchen.Scale.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Minoza.Kitchen.Scale.Components;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Router>(0);
        __builder.AddAttribute(1, "AppAssembly", typeof(Routes).Assembly);
        __builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => __builder2 =>
        {
            __builder2.OpenComponent<RouteView>(3);
            __builder2.AddAttribute(4, "RouteData", routeData);
            __builder2.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(6, "NotFound", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<LayoutView>(7);
            __builder2.AddAttribute(8, "Layout", typeof(MainLayout));
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddMarkupContent(10, "<div class=\"empty\">Deze pagina bestaat niet. <a href>Terug</a></div>");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
