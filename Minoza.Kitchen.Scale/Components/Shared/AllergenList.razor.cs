using Minoza.Kitchen.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Kitchen.Scale.Components.Shared;

public class AllergenList : ComponentBase
{
    [Parameter] public Allergens Allergens { get; set; }

    [Parameter] public Allergens MayContain { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "allergens");
        foreach (Allergens allergen in AllergenInfo.Split(Allergens))
        {
            __builder.OpenElement(2, "span");
            __builder.AddAttribute(3, "class", "allergen");
            __builder.AddContent(4, AllergenInfo.DutchName(allergen));
            __builder.CloseElement();
        }
        foreach (Allergens trace in AllergenInfo.Split(MayContain))
        {
            __builder.OpenElement(5, "span");
            __builder.AddAttribute(6, "class", "allergen trace");
            __builder.AddContent(7, "sporen ");
            __builder.AddContent(8, AllergenInfo.DutchName(trace).ToLowerInvariant());
            __builder.CloseElement();
        }
        if (Allergens == default && MayContain == default)
        {
            __builder.AddMarkupContent(9, "<span class=\"muted small\">Geen allergenen</span>");
        }
        __builder.CloseElement();
    }
}
