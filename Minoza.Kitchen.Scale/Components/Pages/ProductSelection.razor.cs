/*
 * Builds the category list for the product selection page from the catalog; products with a blank
 * category count as "Overig".
 */
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/etiket")]
public partial class ProductSelection : ComponentBase
{
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private KitchenStore Store { get; set; } = null!;

    private const string AllCategory = "Alles";
    private const string OtherCategory = "Overig";

    private List<string> _categories = new();
    private string _category = AllCategory;

    private static string Category(ProductDto product) =>
        string.IsNullOrWhiteSpace(product.Category) ? OtherCategory : product.Category;

    protected override void OnInitialized()
    {
        var present = Store.Catalog.Products.Select(Category).Distinct().ToList();
        // Categories that occur on products come first in catalog order, then the ones known only
        // from products, with "Overig" last and the rest alphabetical. Example: catalog [Soep,
        // Saus] with products in Saus, Vlees and blank gives Saus, Vlees, Overig.
        _categories = Store.Catalog.Categories
            .Where(present.Contains)
            .Concat(present
                .Where(c => !Store.Catalog.Categories.Contains(c))
                .OrderBy(c => c == OtherCategory)
                .ThenBy(c => c))
            .ToList();
        // Falls back to "Alles" only when the catalog has no products.
        _category = _categories.FirstOrDefault() ?? AllCategory;
    }
}
