/*
 * Collects tapped digits into a string and, on confirm, either closes the enclosing modal with
 * that string as the result or parses it to an int and raises OnSet. Digit and clear keys beep,
 * and confirming with nothing entered gives an error beep instead.
 */
using Microsoft.AspNetCore.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using MediatR;

namespace Minoza.Scale.Shared.Components.Shared;

public partial class Keypad
{
    [Parameter] public bool UseAsModal { get; set; } = false;
    [CascadingParameter]
    public BlazoredModalInstance ModalInstance { get; set; } = new BlazoredModalInstance();
    private string Code { get; set; } = string.Empty;
    [Parameter] public bool UseMinus { get; set; }= false;
    [Parameter] public bool IsPassword { get; set; } = false;
    private bool IsMinus { get; set; }
    [Parameter] public string Style { get; set; }

    void Clear()
    {
        Code = string.Empty;
        BeepService.KeyBeep();
    }

    [Parameter]
    public EventCallback<KeypadEventArgs> OnSet { get; set; }
    void AddToCount(int count)
    {
        Code += count.ToString();
        BeepService.KeyBeep();
    }
    async void UseCount()
    {
        if (!string.IsNullOrEmpty(Code))
        {
            // When IsMinus is set, the sign flips through decimal, so "12" becomes "-12" before
            // either path uses it.
            Code = IsMinus ? (Convert.ToDecimal(Code) * -1).ToString() : Code;
            if(UseAsModal)
                ModalInstance?.CloseAsync(ModalResult.Ok(Code));
            else
            {
                // If parsing fails, such as a value beyond int range, converted stays 0 and OnSet
                // still fires.
                int.TryParse(Code, out var converted);
                await OnSet.InvokeAsync(new KeypadEventArgs{Code = converted});
            }
                
            BeepService.KeyBeep();
            // Reset after both paths so the next entry starts empty.
            Code = string.Empty;
        }
        else
        {
            BeepService.ErrorBeep();
        }
    }
}
