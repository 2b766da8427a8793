/*
 * Shows every recipe in the store's catalog as a clickable tile that navigates to that recipe's
 * own page under "recepten/" plus its id. Each tile shows the recipe name, its formatted yield and
 * its ingredient count. When the catalog holds no recipes, a hint to add them in kitchen
 * management appears below the empty tile container.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

/// <summary>Welk recept — een tegel per recept uit het catalogus.</summary>
[Route("/recepten")]
public class RecipeSelection : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private KitchenStore Store { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Welk recept?</h1></div>\r\n\r\n");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "tiles");
        // The sequence numbers inside the loop repeat for every tile, as Blazor expects. With no
        // key set, tiles are diffed by their position in the list.
        foreach (var recipe in Store.Catalog.Recipes)
        {
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", "tile product");
            // The foreach variable is fresh per iteration, so each handler navigates with its own
            // recipe's id. For example, Id 7 gives the relative URI "recepten/7", which is
            // resolved against the app's base URI.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => Navigation.NavigateTo($"recepten/{recipe.Id}")));

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "title");
            builder.AddContent(8, recipe.Name);
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n            ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "sub");
            builder.AddContent(12, QuantityUnitInfo.Format(recipe.YieldQuantity, recipe.YieldUnit));
            builder.AddMarkupContent(13, " · ");
            builder.AddContent(14, recipe.Ingredients.Count);
            builder.AddMarkupContent(15, " ingrediënten");
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        // This runs after the tiles container is closed, so the empty message is a sibling of an
        // empty "tiles" div rather than a replacement for it.
        if (Store.Catalog.Recipes.Count == 0)
        {
            builder.AddMarkupContent(16, "<div class=\"empty\"><i class=\"fa fa-book-open\"></i><div>Er zijn nog geen recepten. Voeg ze toe in het keukenbeheer.</div></div>");
        }
    }
}
