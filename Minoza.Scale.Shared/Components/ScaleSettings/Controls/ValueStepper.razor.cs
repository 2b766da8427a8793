/*
 * Minus and plus stepper over an ordered list of key/text options. The current position is found
 * by searching Options for Value. A step moves to the neighbouring key, stores it in Value and
 * raises ValueChanged. A step that is blocked plays an error beep instead. If Value is not among
 * the options, its number is shown, minus is blocked, and plus jumps to the first option.
 */
using Minoza.Scale.Shared.Components.Shared;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings.Controls;

/// <summary>
/// Numeric stepper - laat de waarde via pijltjes-knoppen stapsgewijs wijzigen,
/// handig voor korte lijsten waarvan de volgende/vorige waarde te raden valt.
/// </summary>
public class ValueStepper : ComponentBase
{
    [Parameter]
    public int Value { get; set; }

    [Parameter]
    public EventCallback<int> ValueChanged { get; set; }

    [Parameter]
    public string? Suffix { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public IReadOnlyList<KeyValuePair<int, string>> Options { get; set; } = Array.Empty<KeyValuePair<int, string>>();

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    /// <summary>
    /// Bouwt een bereik van gehele getallen als waardenparen.
    /// </summary>
    public static IReadOnlyList<KeyValuePair<int, string>> Range(int min, int max)
    {
        // Range(3, 5) gives three pairs: (3,"3"), (4,"4") and (5,"5"). Range(5, 4) gives an empty
        // list, and a max below min - 1 makes Enumerable.Range throw.
        return Enumerable.Range(min, max - min + 1)
            .Select(i => new KeyValuePair<int, string>(i, i.ToString()))
            .ToArray();
    }

    private int CurrentIndex
    {
        get
        {
            // This is a linear search, so with duplicate keys the first match wins. It returns -1
            // when Value is not found.
            for (var i = 0; i < Options.Count; i++)
            {
                if (Options[i].Key == Value) return i;
            }

            return -1;
        }
    }

    private string CurrentText => CurrentIndex >= 0 ? Options[CurrentIndex].Value : Value.ToString();

    private bool CanStep(int direction)
    {
        var next = CurrentIndex + direction;
        // With three options at index 2, stepping +1 gives next = 3, which is refused. Disabled
        // blocks both directions.
        return !Disabled && next >= 0 && next < Options.Count;
    }

    private async Task Step(int direction)
    {
        if (!CanStep(direction))
        {
            BeepService.ErrorBeep();
            return;
        }

        BeepService.KeyBeep();
        // Value is set locally as well, so the new value shows even when the parent does not bind
        // it back.
        Value = Options[CurrentIndex + direction].Key;
        await ValueChanged.InvokeAsync(Value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "value-stepper " + (Disabled ? "disabled" : ""));
        builder.AddAttribute(2, "b-rpl2m9b135");

        builder.OpenComponent<TouchElement>(3);
        // The inactive class reflects CanStep, but the element is still clickable, and Step then
        // gives the error beep.
        builder.AddAttribute(4, "Class", "step " + (CanStep(-1) ? "" : "inactive"));
        builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create(this, () => Step(-1)));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(7, "<i class=\"fa fa-minus\" b-rpl2m9b135></i>")));
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n    ");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "value");
        builder.AddAttribute(11, "b-rpl2m9b135");
        builder.AddContent(12, CurrentText);
        builder.AddContent(13, Suffix);
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n    ");

        builder.OpenComponent<TouchElement>(15);
        builder.AddAttribute(16, "Class", "step " + (CanStep(1) ? "" : "inactive"));
        builder.AddAttribute(17, "OnClick", EventCallback.Factory.Create(this, () => Step(1)));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(19, "<i class=\"fa fa-plus\" b-rpl2m9b135></i>")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
