/*
 * Shows the current weight, the load-cell status and the tare, with Nul and Tarra buttons. Weight
 * and Scale come from the LiveComponent base. The base supplies the reading, and the buttons call
 * back into Scale. PanelClass styles the panel from the same status as the status text.
 */
using System.Globalization;
using Minoza.Scale.Hardware.Loadcell;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>Het actuele gewicht met de status van de weegschaal, en de knoppen Nul en Tarra.</summary>
public class WeightPanel : LiveComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "weight-panel " + PanelClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "value");
        // Three decimals in the current culture. With the Dutch culture set in Program, 1.5 shows
        // as "1,500".
        builder.AddContent(4, Weight.Weight.ToString("0.000", CultureInfo.CurrentCulture));
        builder.AddMarkupContent(5, "<span class=\"unit\">kg</span>");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "status");
        builder.OpenElement(9, "span");
        switch (Weight.LoadcellStatus)
        {
            case LoadcellStatus.Stable:
                builder.AddMarkupContent(10, "<i class=\"fa fa-check-circle\"></i> Stabiel");
                break;
            case LoadcellStatus.Unstable:
                builder.AddMarkupContent(11, "<i class=\"fa fa-wave-square\"></i> Niet stabiel");
                break;
            case LoadcellStatus.Overloaded:
                builder.AddMarkupContent(12, "<i class=\"fa fa-triangle-exclamation\"></i> Te zwaar");
                break;
            default:
                // Covers every status other than the three named above, e.g. Underloaded.
                builder.AddMarkupContent(13, "<i class=\"fa fa-triangle-exclamation\"></i> Onder nul, druk op Nul");
                break;
        }
        builder.CloseElement();
        // The tare line appears only while a positive tare is set.
        if (Weight.Tarra > 0)
        {
            builder.OpenElement(14, "span");
            builder.AddContent(15, "Tarra ");
            builder.AddContent(16, Weight.Tarra.ToString("0.000", CultureInfo.CurrentCulture));
            builder.AddContent(17, " kg");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "weight-buttons");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "btn");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Scale.SetNull()));
        builder.AddMarkupContent(23, "<i class=\"fa fa-arrow-down-1-9\"></i> Nul");
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n");
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "class", "btn");
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Scale.SetTarra()));
        builder.AddMarkupContent(28, "<i class=\"fa fa-box-open\"></i> Tarra");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Over- and underload give "error" and instability gives "unstable". Any other status adds
    /// nothing, e.g. Unstable renders as "weight-panel unstable".
    /// </summary>
    private string PanelClass => Weight.LoadcellStatus switch
    {
        LoadcellStatus.Overloaded or LoadcellStatus.Underloaded => "error",
        LoadcellStatus.Unstable => "unstable",
        _ => ""
    };
}
