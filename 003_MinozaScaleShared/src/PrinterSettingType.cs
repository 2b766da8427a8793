namespace Minoza.Scale.Shared
{
    public enum PrinterSettingType
    {
        Speed,
        RewindMotor,
        TakeupMotor,
        TakeawaySensor,
        Gap,
        Offset,
        Contrast,
        Mode
    }
}
