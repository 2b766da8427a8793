/*
 * Event data that carries a keypad code, which defaults to 1.
 */
namespace Minoza.Scale.Shared.Components.Shared;

public class KeypadEventArgs : EventArgs
{
    public int Code { get; set; } = 1;
}
