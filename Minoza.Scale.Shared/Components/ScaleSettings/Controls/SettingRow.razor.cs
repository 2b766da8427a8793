/*
 * Lays out one setting as a setting-row div with two columns: a setting-label column holding the
 * label span and an optional small description, and a setting-control column holding ChildContent.
 * Stacked only adds the stacked class to the outer div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Eén instelling: label en omschrijving met het bedieningselement ernaast, of eronder als
/// Stacked aan staat (voor brede keuzes).
/// </summary>
public class SettingRow : ComponentBase
{
    [Parameter]
    public string Label { get; set; } = string.Empty;

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public bool Stacked { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "setting-row " + (Stacked ? "stacked" : ""));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "setting-label");
        builder.OpenElement(4, "span");
        builder.AddContent(5, Label);
        builder.CloseElement();
        // The small element is left out for a null or empty Description, so such rows render only
        // the label span.
        if (!string.IsNullOrEmpty(Description))
        {
            builder.OpenElement(6, "small");
            builder.AddContent(7, Description);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "setting-control");
        builder.AddContent(10, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
