/*
 * Blazor page at /recipe/{Id}/details that fetches one recipe through MediatR and renders its name
 * above a Wizard with one WizardStep per recipe step. While the request runs, a ScaleLoader is
 * shown instead. The render tree is built by hand, so each sequence number passed to the builder
 * must stay fixed to its code position.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

[Microsoft.AspNetCore.Components.Layout(typeof(Components.Layout.StockLayout))]
[Route("/recipe/{Id:int}/details")]
public class RecipeDetails : ComponentBase
{
    [Parameter]
    public int Id { get; set; }

    bool IsLoading { get; set; }
    Data.Recipe Recipe { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private Infrastructure.Butcher.PageStateService PageStateService { get; set; }

    [Inject]
    private MediatR.IMediator Mediator { get; set; }

    /// <summary>
    /// IsLoading is set before the first await, so the render that happens while the request is
    /// pending shows the loader rather than reading a null Recipe.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;

        // Stores the list route under the key "Productie" in the shared page state service before
        // the recipe loads.
        PageStateService.SetProperty("Productie", "/recipe/list");

        Recipe = await Mediator.Send(new GetRecipeDetails(Id));

        IsLoading = false;
    }

    void Navigate(int id)
    {
        NavManager.NavigateTo($"/recipe/{id}/details");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoading)
        {
            builder.OpenComponent<Components.Shared.ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "recipe-container");

        builder.OpenElement(3, "h1");
        builder.AddContent(4, Recipe.Name);
        builder.CloseElement();

        builder.OpenComponent<Components.Shared.Wizard>(5);
        // The wizard content is a RenderFragment. Inside the loop the same sequence numbers repeat
        // for every step, which Blazor accepts because they mark the code position, not the item.
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(wizardBuilder =>
        {
            foreach (var step in Recipe.RecipeSteps)
            {
                wizardBuilder.OpenComponent<Components.Shared.WizardStep>(7);
                // Each step's Description serves both as the wizard step name and as its bold body
                // text.
                wizardBuilder.AddAttribute(8, "Name", step.Description);
                wizardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(stepBuilder =>
                {
                    stepBuilder.OpenElement(10, "p");
                    stepBuilder.OpenElement(11, "strong");
                    stepBuilder.AddContent(12, step.Description);
                    stepBuilder.CloseElement();
                    stepBuilder.CloseElement();
                }));
                wizardBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
