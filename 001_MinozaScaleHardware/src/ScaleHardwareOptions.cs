namespace Minoza.Scale.Hardware;

public class ScaleHardwareOptions
{
    public bool UseSimulator { get; set; }
    public ScaleType ScaleType { get; set; } = ScaleType.UC_HTT_M;
    public string UcSerialPort { get; set; } = "COM2";
    public bool IsDrarevex => ScaleType is ScaleType.DRAREVEX or ScaleType.DRAREVEX_SIM;
}
