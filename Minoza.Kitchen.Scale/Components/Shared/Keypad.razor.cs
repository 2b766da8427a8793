/*
 * Shows a numeric keypad in a modal window for a count or a weight. The entry lives in _text as
 * digits with an optional "." and is shown with a Dutch decimal comma. The _fresh flag makes the
 * first key press replace the initial value rather than add to it. Confirm parses the text
 * culture-independently and passes the number to OnConfirm.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>Numeriek toetsenbord in een venster: een aantal of een gewicht intikken.</summary>
public class Keypad : ComponentBase
{
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string? Unit { get; set; }
    [Parameter] public decimal? Initial { get; set; }
    [Parameter] public bool AllowDecimals { get; set; }
    [Parameter] public EventCallback<decimal> OnConfirm { get; set; }
    [Parameter] public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Listed in calculator order, so the grid reads 7-8-9 on top and 1-2-3 at the bottom.
    /// </summary>
    private static readonly string[] Keys = ["7", "8", "9", "4", "5", "6", "1", "2", "3"];

    private string _text = string.Empty;
    // De beginwaarde wordt bij de eerste toets vervangen, niet aangevuld.
    private bool _fresh = true;

    protected override void OnInitialized()
    {
        // The initial value is written in invariant form. With decimals it keeps up to three
        // places, e.g. 1.250 gives "1.25". Without decimals it is rounded to even, e.g. 2.6 gives
        // "3" and 2.5 gives "2".
        if (Initial is decimal initial)
            _text = AllowDecimals
                ? initial.ToString("0.###", CultureInfo.InvariantCulture)
                : Math.Round(initial).ToString(CultureInfo.InvariantCulture);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay");
        builder.AddAttribute(2, "onclick", OnCancel);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal keypad");
        builder.AddEventStopPropagationAttribute(5, "onclick", true);

        builder.OpenElement(6, "h2");
        builder.AddContent(7, Title);
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "keypad-display");
        // Empty text shows "0", and "0.5" shows as "0,5".
        builder.AddContent(10, _text.Length == 0 ? "0" : _text.Replace('.', ','));
        if (!string.IsNullOrEmpty(Unit))
        {
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "unit");
            builder.AddContent(13, Unit);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "keypad-keys");
        foreach (var key in Keys)
            KeyButton(builder, key, key);
        // The comma key enters "." internally. Without decimals an empty span keeps the 0 and
        // backspace keys in their grid places.
        if (AllowDecimals)
            KeyButton(builder, ",", ".");
        else
            builder.AddMarkupContent(16, "<span></span>");
        KeyButton(builder, "0", "0");
        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "class", "btn");
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Backspace));
        builder.AddMarkupContent(20, "<i class=\"fa fa-delete-left\"></i> ⌫");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "modal-actions");
        builder.OpenElement(23, "button");
        builder.AddAttribute(24, "class", "btn");
        builder.AddAttribute(25, "onclick", OnCancel);
        builder.AddContent(26, "Annuleren");
        builder.CloseElement();
        builder.AddMarkupContent(27, " ");
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "btn primary");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddContent(31, "OK");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void KeyButton(RenderTreeBuilder builder, string label, string key)
    {
        // Every key reuses sequence numbers 40 to 43, since this helper is called once per key.
        builder.OpenElement(40, "button");
        builder.AddAttribute(41, "class", "btn big");
        builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press(key)));
        builder.AddContent(43, label);
        builder.CloseElement();
    }

    private void Press(string key)
    {
        // The first key after opening clears the initial value, e.g. Initial 12 then 5 gives "5".
        if (_fresh)
        {
            _text = string.Empty;
            _fresh = false;
        }
        // A second decimal point is ignored. A point on empty text becomes "0.".
        if (key == "." && _text.Contains('.'))
            return;
        _text = key == "." && _text.Length == 0 ? "0." : _text + key;
    }

    private void Backspace()
    {
        // Backspace also ends the fresh state, so the initial value is edited instead, e.g. 12
        // then backspace then 5 gives "15".
        _fresh = false;
        if (_text.Length > 0)
            _text = _text[..^1];
    }

    private Task Confirm()
    {
        // The parse result is not checked, so empty or unparsable text confirms 0. "." is the only
        // separator it sees.
        decimal.TryParse(_text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value);
        return OnConfirm.InvokeAsync(value);
    }
}
