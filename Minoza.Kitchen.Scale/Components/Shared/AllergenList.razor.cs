/*
 * Shows an allergen's contains and may-contain values as labels in one div. Each value that
 * AllergenInfo.Split yields from Allergens becomes a plain label with its Dutch name. Each value
 * from MayContain becomes a "trace" label with "sporen " before its lowercased name. When both
 * parameters are default, a single "Geen allergenen" note is shown instead.
 */
using Minoza.Kitchen.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Kitchen.Scale.Components.Shared;

public class AllergenList : ComponentBase
{
    [Parameter] public Allergens Allergens { get; set; }

    [Parameter] public Allergens MayContain { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "allergens");
        foreach (Allergens allergen in AllergenInfo.Split(Allergens))
        {
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "allergen");
            builder.AddContent(4, AllergenInfo.DutchName(allergen));
            builder.CloseElement();
        }
        foreach (Allergens trace in AllergenInfo.Split(MayContain))
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "allergen trace");
            builder.AddContent(7, "sporen ");
            builder.AddContent(8, AllergenInfo.DutchName(trace).ToLowerInvariant());
            builder.CloseElement();
        }
        // Tested on the raw parameters rather than on the Split results.
        if (Allergens == default && MayContain == default)
        {
            builder.AddMarkupContent(9, "<span class=\"muted small\">Geen allergenen</span>");
        }
        builder.CloseElement();
    }
}
