/*
 * Base component for pages that show the live scale reading. OnInitialized gets a WeightService
 * from the injected factory and subscribes to its OnChange event, and each change re-renders
 * through InvokeAsync. Subclasses that override OnInitialized or Dispose must call the base
 * version, or Scale stays null or the handler stays attached.
 */
using Minoza.Scale.Hardware.Loadcell;
using Microsoft.AspNetCore.Components;

namespace Minoza.Kitchen.Scale.Components.Shared;

public abstract class LiveComponent : ComponentBase, IDisposable
{
    [Inject] private WeightServiceFactory WeightServiceFactory { get; set; } = null!;

    protected WeightService Scale { get; private set; } = null!;

    protected WeightData Weight => Scale.WeightData;

    /// <summary>
    /// Multiplies by 1000 and rounds halves away from zero, so 0.0125 gives 13 and -0.0125 gives
    /// -13.
    /// </summary>
    protected int WeightGrams => (int)Math.Round(Weight.Weight * 1000m, MidpointRounding.AwayFromZero);

    protected override void OnInitialized()
    {
        Scale = WeightServiceFactory.GetWeightService();
        Scale.OnChange += OnWeightChanged;
    }

    protected virtual void OnWeightChanged()
    {
        InvokeAsync(StateHasChanged);
    }

    public virtual void Dispose()
    {
        Scale.OnChange -= OnWeightChanged;
        GC.SuppressFinalize(this);
    }
}
