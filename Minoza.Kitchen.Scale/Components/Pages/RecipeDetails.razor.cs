/*
 * Renders a recipe preview page as a hand-built render tree. It shows the recipe looked up by the
 * route id, the recipe's combined allergens and notes, a row of batch-size buttons, and the
 * ingredient list scaled by the current factor. The factor starts at 1 and changes either through
 * a preset button or through the keypad, whose confirmed target yield is turned back into a
 * factor. Each click re-renders the page, so quantities and button labels follow the factor
 * without extra state. The start button passes the factor to the preparation route.
 */
using System.Globalization;
using System.Linq;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;

namespace Minoza.Kitchen.Scale.Components.Pages;

/// <summary>Recipe preview: ingredients plus the batch-size chooser.</summary>
[Route("/recepten/{RecipeId:int}")]
public class RecipeDetails : ComponentBase
{
    [Parameter] public int RecipeId { get; set; }
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private KitchenStore Store { get; set; } = null!;

    /// <summary>
    /// Reloaded from the store on each parameter set and may be null for an unknown id, which the
    /// render method checks before any member is read.
    /// </summary>
    private RecipeDto _recipe = null!;
    /// <summary>
    /// Multiplier applied to the yield and to each ingredient. It survives a change of RecipeId
    /// because the parameter hook does not reset it.
    /// </summary>
    private decimal _factor = 1m;
    private bool _showKeypad;

    /// <summary>
    /// True for any factor outside the five presets, e.g. 1.25 after a keypad entry. This list must
    /// match the presets in the render method, or a preset button and the custom button could both
    /// be marked selected.
    /// </summary>
    private bool IsCustom => !new[] { 0.5m, 1m, 1.5m, 2m, 3m }.Contains(_factor);

    /// <summary>
    /// ORs every ingredient's allergen flags together starting from None, so a recipe without
    /// ingredients shows no allergens.
    /// </summary>
    private Allergens Allergens =>
        _recipe.Ingredients.Aggregate(Allergens.None, (all, i) => all | i.Allergens);

    protected override void OnParametersSet()
    {
        // Runs again when the route id changes on the same component instance, so the page swaps
        // to the new recipe.
        _recipe = Store.FindRecipe(RecipeId);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_recipe is null)
        {
            // Returning early here keeps every later step from dereferencing a null recipe.
            builder.AddMarkupContent(0, "<div class=\"empty\">Dit recept bestaat niet meer. <a href=\"recepten\">Terug</a></div>");
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "grid-2");

        // Left column: title, allergens, notes and batch-size options.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "stack");
        builder.OpenElement(5, "h1");
        builder.AddContent(6, _recipe.Name);
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n        ");
        builder.OpenComponent<AllergenList>(8);
        builder.AddAttribute(9, "Allergens", Allergens);
        builder.CloseComponent();
        if (!string.IsNullOrWhiteSpace(_recipe.Notes))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "muted");
            builder.AddMarkupContent(12, "<i class=\"fa fa-circle-info\"></i> ");
            builder.AddContent(13, _recipe.Notes);
            builder.CloseElement();
        }
        builder.AddMarkupContent(14, "<div class=\"section-title\" style=\"margin: 6px 0 0\">Hoeveel wil je maken?</div>\r\n        ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "options");
        // Each foreach iteration gets its own variable, so every click handler below captures its
        // own preset and not the last one.
        var presets = new[] { 0.5m, 1m, 1.5m, 2m, 3m };
        foreach (var factor in presets)
        {
            builder.OpenElement(17, "button");
            // Decimal equality compares values, so 1.0m still matches the 1m preset.
            builder.AddAttribute(18, "class", "btn " + (_factor == factor ? "selected" : ""));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _factor = factor; }));
            builder.OpenElement(20, "span");
            // The "0.#" format drops a trailing zero, so 1 shows as "1×" and 1.5 as "1.5×" or
            // "1,5×" depending on the current culture.
            builder.AddContent(21, factor.ToString("0.#", CultureInfo.CurrentCulture) + "×");
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n                    ");
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "sub");
            // The sub-label previews the total yield for this preset, e.g. a yield of 4 at 1.5
            // shows 6 in the yield unit.
            builder.AddContent(25, QuantityUnitInfo.Format(_recipe.YieldQuantity * factor, _recipe.YieldUnit));
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "class", "btn " + (IsCustom ? "selected" : ""));
        // Only opens the keypad. The factor stays as it is until the keypad confirms a value.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showKeypad = true; }));
        builder.AddMarkupContent(29, "<span>Anders…</span>\r\n                ");
        builder.OpenElement(30, "span");
        builder.AddAttribute(31, "class", "sub");
        builder.AddContent(32, IsCustom
            ? QuantityUnitInfo.Format(_recipe.YieldQuantity * _factor, _recipe.YieldUnit)
            : "eigen hoeveelheid");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\r\n\r\n        ");

        builder.OpenElement(34, "button");
        builder.AddAttribute(35, "class", "btn primary big block");
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            // Invariant culture keeps a dot decimal separator in the query string whatever the UI
            // culture is, e.g. factor=1.5 and not factor=1,5.
            Navigation.NavigateTo($"recepten/{RecipeId}/bereiden?factor={_factor.ToString(CultureInfo.InvariantCulture)}");
        }));
        builder.AddMarkupContent(37, "<i class=\"fa fa-play\"></i> Start bereiding\r\n        ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n\r\n    ");

        // Right column: scaled ingredient list.
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "card");
        builder.AddMarkupContent(41, "<h2>Ingrediënten</h2>\r\n        ");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "list");
        builder.AddAttribute(44, "style", "margin-top: 10px");
        foreach (RecipeIngredientDto ingredient in _recipe.Ingredients)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "row-item");
            builder.AddAttribute(47, "style", "padding: 8px 12px");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "grow");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "name");
            builder.AddAttribute(52, "style", "font-size: 1.05rem");
            builder.AddContent(53, ingredient.Name);
            builder.CloseElement();
            if (!string.IsNullOrWhiteSpace(ingredient.Note))
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "muted small");
                builder.AddContent(56, ingredient.Note);
                builder.CloseElement();
            }
            // Only positive step numbers are shown. An AfterStep of 0 or less renders no step
            // line.
            if (ingredient.AfterStep > 0)
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "muted small");
                builder.AddContent(59, "na stap ");
                builder.AddContent(60, ingredient.AfterStep);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(61, "\r\n                    ");
            builder.OpenElement(62, "strong");
            // Ingredient amounts go through RecipeScaler.Scale with their unit, while the yield
            // labels above use plain multiplication.
            builder.AddContent(63, QuantityUnitInfo.Format(RecipeScaler.Scale(ingredient.Quantity, ingredient.Unit, _factor), ingredient.Unit));
            builder.CloseElement();
            if (ingredient.Weigh)
                builder.AddMarkupContent(64, "<i class=\"fa fa-weight-scale muted\" title=\"Wordt gewogen\"></i>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The keypad is rendered after the grid and only while the flag is set. Both of its
        // callbacks clear the flag.
        if (_showKeypad)
        {
            builder.OpenComponent<Keypad>(65);
            builder.AddAttribute(66, "Title", "Hoeveel wil je maken?");
            builder.AddAttribute(67, "Unit", QuantityUnitInfo.Abbreviation(_recipe.YieldUnit));
            builder.AddAttribute(68, "AllowDecimals", true);
            // Seeded with the yield at the current factor, so the keypad opens on the amount
            // currently chosen.
            builder.AddAttribute(69, "Initial", (decimal?)(_recipe.YieldQuantity * _factor));
            builder.AddAttribute(70, "OnConfirm", EventCallback.Factory.Create<decimal>(this, SetCustom));
            builder.AddAttribute(71, "OnCancel", EventCallback.Factory.Create(this, () => { _showKeypad = false; }));
            builder.CloseComponent();
        }
    }

    private void SetCustom(decimal target)
    {
        // A target of zero or less leaves the factor unchanged. Otherwise the target yield is
        // converted into a factor relative to the recipe's yield.
        if (target > 0)
            _factor = RecipeScaler.FactorForYield(_recipe.YieldQuantity, target);
        // The keypad closes in both branches, including after a rejected value.
        _showKeypad = false;
    }
}
