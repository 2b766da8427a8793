/*
 * The weighing panel of a weight step: the live weight against the target with its tolerance band,
 * a bar that fills towards the target, and Tarra/Nul buttons that the page handles.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production.Sections;

public class WeightSection : ComponentBase
{
    [Parameter]
    public WeightData WeightData { get; set; } = new();

    [Parameter]
    public decimal TargetKg { get; set; }

    [Parameter]
    public decimal? TolerancePercentage { get; set; }

    [Parameter]
    public EventCallback OnTare { get; set; }

    [Parameter]
    public EventCallback OnZero { get; set; }

    /// <summary>
    /// An under- or overloaded cell replaces the readout with dashes and forces the "error" class,
    /// whatever the weight.
    /// </summary>
    private bool IsError => WeightData.LoadcellStatus is LoadcellStatus.Underloaded or LoadcellStatus.Overloaded;

    /// <summary>
    /// Any verdict other than Ok or Over falls through to "under".
    /// </summary>
    private string ResultClass => IsError
        ? "error"
        : RecipeCalculator.Check(WeightData.Weight, TargetKg, TolerancePercentage) switch
        {
            WeighResult.Ok => "ok",
            WeighResult.Over => "over",
            _ => "under"
        };

    /// <summary>
    /// Any status other than the three named ones reads as not stable.
    /// </summary>
    private string StateText => WeightData.LoadcellStatus switch
    {
        LoadcellStatus.Stable => "Stabiel",
        LoadcellStatus.Underloaded => "Onderbelast",
        LoadcellStatus.Overloaded => "Overbelast",
        _ => "Niet stabiel"
    };

    /// <summary>
    /// Example: a target of 2 kg and 1.5 kg on the scale gives 75; weight above the target is
    /// capped at 100 and negative weight at 0, and a target of zero or less gives 0 without
    /// dividing.
    /// </summary>
    private decimal FillPercentage => TargetKg <= 0
        ? 0
        : Math.Clamp(WeightData.Weight / TargetKg * 100M, 0, 100);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The outer element carries the verdict class, so the whole panel can be styled by result.
        builder.AddAttribute(1, "class", "weight-section " + ResultClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "weight-state " + (WeightData.LoadcellStatus == LoadcellStatus.Stable ? "stable" : "unstable"));
        builder.AddMarkupContent(4, "<span class=\"state-dot\"></span>");
        builder.AddContent(5, StateText);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "weight-value");
        builder.AddContent(8, IsError ? "– – – –" : RecipeCalculator.FormatWeight(WeightData.Weight));
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "weight-target");
        builder.AddContent(11, "Doel ");
        builder.AddContent(12, RecipeCalculator.FormatWeight(TargetKg));
        builder.AddContent(13, " ± ");
        // The tolerance is shown in kg, derived from the target and the optional percentage.
        builder.AddContent(14, RecipeCalculator.FormatWeight(RecipeCalculator.ToleranceKg(TargetKg, TolerancePercentage)));
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "weight-bar");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "weight-bar-fill");
        // Invariant formatting keeps a point as the decimal separator in the CSS whatever the
        // culture; "0.#" writes at most one decimal, for example 62.5 stays "62.5" and 100 gives
        // "100".
        builder.AddAttribute(19, "style", FormattableString.Invariant($"width: {FillPercentage:0.#}%"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "weight-actions");
        builder.OpenComponent<TouchElement>(22);
        // The tare button is marked active while a tare above zero is set.
        builder.AddAttribute(23, "Class", "action-btn " + (WeightData.Tarra > 0 ? "active" : ""));
        // The click goes straight to the parent's callback; this panel changes nothing on the
        // scale itself.
        builder.AddAttribute(24, "OnClick", OnTare);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(26, "<i class=\"fa fa-arrows-alt-v\"></i> Tarra")));
        builder.CloseComponent();
        builder.OpenComponent<TouchElement>(27);
        builder.AddAttribute(28, "Class", "action-btn");
        builder.AddAttribute(29, "OnClick", OnZero);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(31, "<i class=\"fa fa-arrow-down\"></i> Nul")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
