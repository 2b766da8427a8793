/*
 * Renders a touch element with the toggle-switch class, plus the on class while Value is true, and
 * a knob span inside it. Each tap beeps, flips Value and reports the new state through
 * ValueChanged, so a bound parent stores it.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Aan/uit-schakelaar voor een instelling.
/// </summary>
public class ToggleSwitch : ComponentBase
{
    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    private async Task Toggle()
    {
        BeepService.KeyBeep();
        // Value is flipped before the callback, so the parent receives the new state, e.g. true
        // after a tap on a switch that was off.
        Value = !Value;
        await ValueChanged.InvokeAsync(Value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TouchElement>(0);
        builder.AddAttribute(1, "Class", "toggle-switch " + (Value ? "on" : ""));
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, Toggle));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(4, "<span class=\"knob\"></span>")));
        builder.CloseComponent();
    }
}
