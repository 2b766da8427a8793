/*
 * Brightness as a percentage, plus whether the display backlight is on.
 */
namespace Minoza.Scale.Shared.Hardware.Board
{
    public record DisplayState(int BrightnessPercent, bool BacklightOn);
}
