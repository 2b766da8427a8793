/*
 * Loads a recipe through the mediator, derives its base batch weight, and lets the worker choose a
 * batch weight, typed in grams on a keypad or as a multiple of that base. totalWeight is the one
 * shared value: the view, each step's scaled amount and Start all read it. Start sends the recipe
 * id with that weight and, on success, opens the new production's details page.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production;

[Layout(typeof(StockLayout))]
[Route("/recipe/{recipeId:int}/production/start")]
public partial class StartProduction : ComponentBase
{
    [Parameter] public int RecipeId { get; set; }

    [Inject] private AlertService     AlertService      { get; set; } = null!;
    [Inject] private NavigationManager NavManager       { get; set; } = null!;
    [Inject] private PageStateService PageStateService { get; set; } = null!;
    [Inject] private IMediator        Mediator          { get; set; } = null!;

    private Data.Recipe? recipe;
    private bool         isLoading;
    private bool         isStarting;
    private bool         useQuantityBoard;
    private decimal      totalWeight;
    private decimal      baseBatchKg;

    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        PageStateService.SetProperty("Productie", "/recipe/list");

        recipe = await Mediator.Send(new GetRecipeDetails(RecipeId));

        if (recipe is not null)
        {
            baseBatchKg = RecipeCalculator.BaseBatchKg(recipe.RecipeSteps);
            // Starting at the base batch makes the 1× multiplier show as selected. If the recipe
            // is not found, both values stay zero and Start refuses to run.
            totalWeight = baseBatchKg;
        }

        isLoading = false;
    }

    private string StepAmount(RecipeStep step)
    {
        if (RecipeCalculator.IsWeightStep(step.StepType))
        {
            return RecipeCalculator.FormatWeight(RecipeCalculator.TargetKg(step, totalWeight, baseBatchKg));
        }

        if (step.StepType == StepType.Timer)
        {
            var duration = RecipeCalculator.FormatDuration(RecipeCalculator.Duration(step));
            // The format drops trailing zeros, so a temperature of 72.50 shows as 72.5 °C. Steps
            // of other types show no amount.
            return step.Temperature is { } temperature ? $"{duration} · {temperature:0.#} °C" : duration;
        }

        return string.Empty;
    }

    /// <summary>
    /// Set the weight relative to the recipe's base batch.
    /// </summary>
    private void SetMultiplier(decimal factor)
    {
        BeepService.KeyBeep();
        // For a 4 kg base batch, ½× gives 2 kg. The view marks a multiplier as selected only when
        // totalWeight equals this product exactly.
        totalWeight = baseBatchKg * factor;
    }

    private async Task Start()
    {
        // Ignores repeated taps while a start request is still pending.
        if (isStarting)
        {
            return;
        }

        if (totalWeight <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Vul een batchgewicht in", ToastLevel.Error);
            return;
        }

        isStarting = true;

        try
        {
            BeepService.KeyBeep();

            var production = await Mediator.Send(new StartProductionRequest(RecipeId, totalWeight));
            NavManager.NavigateTo($"/production/{production.Id}/details", forceLoad: false);
        }
        catch (Exception)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Starten van de productie is mislukt", ToastLevel.Error);
            // Cleared only on failure, because success navigates away from the page.
            isStarting = false;
        }
    }

    private void SetQuantity(KeypadEventArgs args)
    {
        BeepService.KeyBeep();

        if (args.Code > 0)
        {
            // Keypad input is in grams, so 2500 becomes 2.5 kg. A zero entry keeps the current
            // weight but still closes the board.
            totalWeight = args.Code / 1000m;
        }

        useQuantityBoard = false;
    }

    private void OpenQuantity()
    {
        BeepService.KeyBeep();
        useQuantityBoard = true;
    }
}
