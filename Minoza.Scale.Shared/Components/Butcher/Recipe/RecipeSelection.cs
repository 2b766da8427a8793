/*
 * Shows the production start page: recipe tiles on the left start a new batch, and the right side
 * lists running productions with their progress. On first load it clears the "Productie"
 * page-state entry and fetches recipes and productions together with one GetRecipes request. Until
 * that request finishes, only the loader is rendered. Every tile and panel goes through Navigate,
 * so a tap always beeps before the route changes. Progress, the current step and the step count
 * are all worked out from each production's Steps list each time the page renders.
 */
using System;
using System.Linq;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

[Layout(typeof(Layout.StockLayout))]
[Route("/recipe/list")]
public class RecipeSelection : ComponentBase
{
    /// <summary>
    /// True from the start of OnInitializedAsync until both arrays are filled, so the render tree
    /// never draws tiles from half-loaded data.
    /// </summary>
    private bool IsLoading { get; set; }
    /// <summary>
    /// Starts as empty arrays rather than null, so the Length checks and foreach loops in the
    /// render code need no null guards.
    /// </summary>
    private Data.Recipe[] Recipes { get; set; } = Array.Empty<Data.Recipe>();
    private RecipeProduction[] Productions { get; set; } = Array.Empty<RecipeProduction>();

    [Inject] private PageStateService PageStateService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        // Resets the shared "Productie" value to null every time this list is opened, before any
        // data is loaded.
        PageStateService.SetProperty("Productie", null);
        // One request returns both the recipes and the running productions, so the two sides of
        // the page come from the same load.
        var result = await Mediator.Send(new GetRecipes());
        Recipes = result.Recipes;
        Productions = result.Productions;
        IsLoading = false;
    }

    /// <summary>
    /// Shared tap handler: the key beep plays first and then the route changes, so every tile and
    /// panel gives the same feedback.
    /// </summary>
    private void Navigate(string url)
    {
        BeepService.KeyBeep();
        NavManager.NavigateTo(url);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // While loading, the loader is the only output, and the return skips all markup below.
        if (IsLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        // recipes → new production
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "sl-page recipes");
        builder.AddAttribute(3, "b-v0jpjw1qo0");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "sl-main");
        builder.AddAttribute(6, "b-v0jpjw1qo0");
        builder.AddMarkupContent(7, "<div class=\"sl-header\" b-v0jpjw1qo0><div class=\"sl-title\" b-v0jpjw1qo0>Productie<small b-v0jpjw1qo0>Kies een recept om te starten</small></div></div>");
        // With no recipes, a hint to create them in the Manager replaces the tile grid completely.
        if (Recipes.Length == 0)
        {
            builder.AddMarkupContent(8, "<div class=\"sl-empty\" b-v0jpjw1qo0><i class=\"fa fa-book-open\" b-v0jpjw1qo0></i>Nog geen recepten. Maak ze aan in de Manager.</div>");
        }
        else
        {
            // recipe tiles
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "sl-tiles recipe-tiles");
            builder.AddAttribute(11, "b-v0jpjw1qo0");
            foreach (var recipe in Recipes)
            {
                // Navigate(start production with this recipe)
                builder.OpenComponent<TouchElement>(12);
                builder.AddAttribute(13, "Class", "sl-tile");
                // Each tile's lambda captures its own foreach variable, so a tile for recipe Id 7
                // navigates to /recipe/7/production/start.
                builder.AddAttribute(14, "OnClick", EventCallback.Factory.Create(this, () => Navigate($"/recipe/{recipe.Id}/production/start")));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(tileBuilder =>
                {
                    tileBuilder.AddMarkupContent(16, "<i class=\"fa fa-book-open\" b-v0jpjw1qo0></i>\r\n                            ");
                    tileBuilder.OpenElement(17, "span");
                    tileBuilder.AddAttribute(18, "class", "name");
                    tileBuilder.AddAttribute(19, "b-v0jpjw1qo0");
                    tileBuilder.AddContent(20, recipe.Name);
                    tileBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n\r\n        ");
        // running productions side
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "sl-side running");
        builder.AddAttribute(24, "b-v0jpjw1qo0");
        builder.AddMarkupContent(25, "<span class=\"sl-label\" b-v0jpjw1qo0>Lopende productie</span>\r\n            ");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "sl-scroll sl-list");
        builder.AddAttribute(28, "b-v0jpjw1qo0");
        // The empty message is added when there are no productions; the loop below then adds
        // nothing.
        if (Productions.Length == 0)
        {
            builder.AddMarkupContent(29, "<div class=\"none\" b-v0jpjw1qo0>Geen lopende productie</div>");
        }

        foreach (var production in Productions)
        {
            // Counts steps that have a completion date; this count drives both the bar width and
            // the "done/total" footer.
            var done = production.Steps.Count(s => s.DateCompleted.HasValue);
            // Clamped to at least 1 so a production without steps divides by 1, not 0, when the
            // bar width is computed.
            var total = Math.Max(production.Steps.Count, 1);
            // Prefers the step named by ActiveStep and otherwise takes the first step that has no
            // completion date. It is null only when no step matches either rule, for example when
            // every step is completed or there are no steps.
            var active = production.Steps.FirstOrDefault(s =>
                            s.Id == production.ActiveStep)
                         ?? production.Steps.FirstOrDefault(s =>
                             !s.DateCompleted.HasValue);
            builder.OpenComponent<TouchElement>(30);
            builder.AddAttribute(31, "Class", "sl-panel production");
            // Tapping a running production opens its details page by production Id.
            builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, () => Navigate($"/production/{production.Id}/details")));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(panelBuilder =>
            {
                panelBuilder.OpenElement(34, "div");
                panelBuilder.AddAttribute(35, "class", "head");
                panelBuilder.AddAttribute(36, "b-v0jpjw1qo0");
                panelBuilder.OpenElement(37, "span");
                panelBuilder.AddAttribute(38, "class", "name");
                panelBuilder.AddAttribute(39, "b-v0jpjw1qo0");
                panelBuilder.AddContent(40, production.Name);
                panelBuilder.CloseElement();
                panelBuilder.AddMarkupContent(41, "\r\n                            ");
                panelBuilder.OpenElement(42, "span");
                panelBuilder.AddAttribute(43, "class", "sl-tag dark");
                panelBuilder.AddAttribute(44, "b-v0jpjw1qo0");
                panelBuilder.AddContent(45, production.BatchNumber);
                panelBuilder.CloseElement();
                panelBuilder.CloseElement();
                panelBuilder.AddMarkupContent(46, "\r\n                        ");
                panelBuilder.OpenElement(47, "div");
                panelBuilder.AddAttribute(48, "class", "step");
                panelBuilder.AddAttribute(49, "b-v0jpjw1qo0");
                // A null active step shows the ready-to-close text. Otherwise the step number is
                // its list position plus one, so the third step reads "Stap 3: name".
                panelBuilder.AddContent(50, active == null
                                ? "Klaar om af te sluiten"
                                : $"Stap {production.Steps.IndexOf(active) + 1}: {active.Name}");
                panelBuilder.CloseElement();
                panelBuilder.AddMarkupContent(51, "\r\n                        ");
                panelBuilder.OpenElement(52, "div");
                panelBuilder.AddAttribute(53, "class", "bar");
                panelBuilder.AddAttribute(54, "b-v0jpjw1qo0");
                panelBuilder.OpenElement(55, "div");
                panelBuilder.AddAttribute(56, "class", "fill");
                // Integer percentage that truncates: 3 of 4 done gives 75%, 2 of 3 gives 66%, and
                // 0 steps gives 0 * 100 / 1 = 0%.
                panelBuilder.AddAttribute(57, "style", "width: " + (done * 100 / total).ToString() + "%");
                panelBuilder.AddAttribute(58, "b-v0jpjw1qo0");
                panelBuilder.CloseElement();
                panelBuilder.CloseElement();
                panelBuilder.AddMarkupContent(59, "\r\n                        ");
                panelBuilder.OpenElement(60, "div");
                panelBuilder.AddAttribute(61, "class", "foot");
                panelBuilder.AddAttribute(62, "b-v0jpjw1qo0");
                panelBuilder.OpenElement(63, "span");
                panelBuilder.AddAttribute(64, "b-v0jpjw1qo0");
                panelBuilder.AddContent(65, done);
                panelBuilder.AddContent(66, "/");
                // Uses the raw step count, not the clamped total, so a production without steps
                // reads "0/0 stappen".
                panelBuilder.AddContent(67, production.Steps.Count);
                panelBuilder.AddContent(68, " stappen");
                panelBuilder.CloseElement();
                panelBuilder.AddMarkupContent(69, "\r\n                            ");
                panelBuilder.OpenElement(70, "span");
                panelBuilder.AddAttribute(71, "b-v0jpjw1qo0");
                // Abbreviated weekday plus 24-hour time, formatted in the current culture.
                panelBuilder.AddContent(72, production.DateCreated.ToString("ddd HH:mm"));
                panelBuilder.CloseElement();
                panelBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
