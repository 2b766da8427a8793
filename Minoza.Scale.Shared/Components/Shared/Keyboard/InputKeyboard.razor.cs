/*
 * Collects text in a modal through on-screen keys, appending each key or removing the last
 * character, and returns the text when the modal is confirmed or cancelled. After every edit and
 * every parameter update, UpdateAutoShift recomputes the shift state. Letters therefore render in
 * upper case at the start of the text or after a full stop or newline, and a manual shift toggle
 * lasts only until the next edit.
 */
using Microsoft.AspNetCore.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using MediatR;

namespace Minoza.Scale.Shared.Components.Shared.Keyboard;

public partial class InputKeyboard : ComponentBase
{
    [CascadingParameter]
    public BlazoredModalInstance? ModalInstance { get; set; }
    [CascadingParameter]
    public  DeviceSettings  DeviceSettings { get; set; } = new DeviceSettings();
    [Parameter]
    public bool TextArea { get; set; }
    [Parameter]
    public string? Title { get; set; }
    [Parameter]
    public string StringValue { get; set; } = string.Empty;
    [Parameter]
    public EventCallback<string> StringValueChanged { get; set; }
    [Parameter]
    public bool AutoCapitalize { get; set; } = true;
    public bool IsLoading { get; set; }
    private bool Shift { get; set; }
    
    public string Space { get; set; } = " ";
    private static readonly string[] Digits = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };
    private static readonly string[][] Letters = new[]
    {
        new[] { "q", "w", "e", "r", "t", "y", "u", "i", "o", "p" },
        new[] { "a", "s", "d", "f", "g", "h", "j", "k", "l", "-" },
        new[] { "z", "x", "c", "v", "b", "n", "m", ",", "." }
    };

    protected override void OnParametersSet()
    {
        // A null value is turned into an empty string here, because UpdateAutoShift calls TrimEnd
        // on StringValue.
        StringValue ??= string.Empty;
        UpdateAutoShift();
    }
        
    private void OnKeyClick(string key)
    {
        BeepService.KeyBeep();
        // Shift is recomputed after each key, so typing "A" at the start turns shift off for the
        // next letter.
        StringValue += key;   
        UpdateAutoShift();
    }

    private void OnBackspace()
    {
        BeepService.KeyBeep();
        if (StringValue.Length > 0)
        {
            StringValue = StringValue.Remove(StringValue.Length - 1);
        }
        UpdateAutoShift();
    }

    private void ToggleShift()
    {
        BeepService.KeyBeep();
        Shift = !Shift;
    }

    // Auto-capitalize: first letter of a new sentence.
    private void UpdateAutoShift()
    {
        if (!AutoCapitalize)
        {
            Shift = false;
            return;
        }
        
        // Trailing spaces are ignored, so "Hello. " still sets shift and "Hello" clears it.
        var trimmed = StringValue.TrimEnd(' ');
        Shift = trimmed.Length == 0 || trimmed.EndsWith('.') || trimmed.EndsWith('\n');
    }

    private void CloseModal()
    {
        BeepService.KeyBeep();
        // Confirming closes with the text as an Ok result, while Cancel closes without one.
        ModalInstance?.CloseAsync(ModalResult.Ok(StringValue));
    }

    private void Cancel()
    {
        BeepService.KeyBeep();
        ModalInstance?.CancelAsync();
    }

    private string GetClass()
    {
        // Digital gets zoom, DigitalAndSelfSevice gets zoom drarevex-max, and any other type gets
        // no class.
        if (DeviceSettings.ScaleType == ScaleType.Digital)
        {
            return "zoom";
        }
        if (DeviceSettings.ScaleType == ScaleType.DigitalAndSelfSevice)
        {
            return "zoom drarevex-max";
        }

        return string.Empty;
    }

    [Inject] private IMediator Mediator { get; set; } = null!;
}
