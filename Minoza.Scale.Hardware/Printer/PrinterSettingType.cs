/*
 * Kinds of printer setting; DisplaySensor is another name for TakeawaySensor and shares its value.
 */
namespace Minoza.Scale.Hardware.Printer
{
    public enum PrinterSettingType
    {
        Speed,
        RewindMotor,
        TakeupMotor,
        TakeawaySensor,
        DisplaySensor = TakeawaySensor,
        Gap,
        Offset,
        Contrast,
        Mode
    }
}
