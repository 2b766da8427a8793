/*
 * Renders one touch element per option inside a choice-buttons div and gives the one whose key
 * equals Value the selected class. A tap calls Choose, which beeps and ignores the key that is
 * already chosen. For any other key it stores the key and reports it through ValueChanged, so a
 * parent that binds Value re-renders with the new choice.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Rij knoppen waarvan er één gekozen is - voor een keuze uit een korte lijst.
/// </summary>
public class ChoiceButtons<TValue> : ComponentBase
{
    [Parameter]
    public IEnumerable<KeyValuePair<TValue, string>> Options { get; set; } = Array.Empty<KeyValuePair<TValue, string>>();

    [Parameter]
    public TValue Value { get; set; } = default!;

    [Parameter]
    public EventCallback<TValue> ValueChanged { get; set; }

    /// <summary>
    /// Uses the default equality comparer of TValue, so keys match by Equals, e.g. an int option 30
    /// is selected when Value is 30.
    /// </summary>
    private bool IsSelected(TValue option) => EqualityComparer<TValue>.Default.Equals(option, Value);

    private async Task Choose(TValue option)
    {
        BeepService.KeyBeep();
        // A tap on the current choice still beeps but raises no ValueChanged.
        if (IsSelected(option)) return;

        Value = option;
        await ValueChanged.InvokeAsync(option);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "choice-buttons");
        foreach (var option in Options)
        {
            builder.OpenComponent<TouchElement>(2);
            builder.AddAttribute(3, "Class", "choice " + (IsSelected(option.Key) ? "selected" : ""));
            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, () => Choose(option.Key)));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, option.Value)));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}
