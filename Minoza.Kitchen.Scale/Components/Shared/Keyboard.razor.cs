using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>Schermtoetsenbord in een venster, om een tekst zoals een webadres in te tikken.</summary>
public class Keyboard : ComponentBase
{
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string? Initial { get; set; }
    [Parameter] public EventCallback<string> OnConfirm { get; set; }
    [Parameter] public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Four rows of ten characters, each of which becomes its own button. Only digits, lower-case
    /// letters and ":", ".", "/", "-" can be entered this way.
    /// </summary>
    private static readonly string[] Rows = ["1234567890", "qwertyuiop", "asdfghjkl:", "zxcvbnm./-"];

    private string _text = string.Empty;

    /// <summary>
    /// Initial is read only here, so a later change to the parameter does not reset the text being
    /// typed.
    /// </summary>
    protected override void OnInitialized() => _text = Initial ?? string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay");
        builder.AddAttribute(2, "onclick", OnCancel);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal keyboard");
        builder.AddEventStopPropagationAttribute(5, "onclick", true);

        builder.OpenElement(6, "h2");
        builder.AddContent(7, Title);
        builder.CloseElement();

        builder.OpenElement(8, "input");
        builder.AddAttribute(9, "class", "keyboard-input");
        builder.AddAttribute(10, "value", _text);
        // Keeps _text in step with typing in the box itself, so physical and on-screen keys edit
        // the same string. A null value becomes empty.
        builder.AddAttribute(11, "oninput", EventCallback.Factory.CreateBinder(this, value => _text = value ?? string.Empty, _text));
        builder.CloseElement();

        foreach (var row in Rows)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "keyboard-row");
            foreach (var key in row)
            {
                builder.OpenElement(14, "button");
                builder.AddAttribute(15, "class", "btn");
                // Each button captures its own character, e.g. the q button appends "q".
                builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _text += key));
                builder.AddContent(17, key.ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "keyboard-row");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "btn");
        // Appends the whole prefix in one press.
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _text += "https://"));
        builder.AddContent(23, "https://");
        builder.CloseElement();
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "btn");
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _text = string.Empty));
        builder.AddContent(27, "Wissen");
        builder.CloseElement();
        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "btn");
        builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            // Backspace on empty text does nothing.
            if (_text.Length > 0) _text = _text[..^1];
        }));
        builder.AddMarkupContent(31, "<i class=\"fa fa-delete-left\"></i> ⌫");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "modal-actions");
        builder.OpenElement(34, "button");
        builder.AddAttribute(35, "class", "btn");
        builder.AddAttribute(36, "onclick", OnCancel);
        builder.AddContent(37, "Annuleren");
        builder.CloseElement();
        builder.AddMarkupContent(38, " ");
        builder.OpenElement(39, "button");
        builder.AddAttribute(40, "class", "btn primary");
        // Surrounding spaces are dropped, e.g. " abc " is confirmed as "abc".
        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnConfirm.InvokeAsync(_text.Trim())));
        builder.AddContent(42, "OK");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
