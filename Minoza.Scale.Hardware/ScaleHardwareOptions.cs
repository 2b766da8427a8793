/*
 * Hardware settings: whether to use the simulator, the scale type (default UcHttM), and the serial
 * port for the UC scale.
 */
namespace Minoza.Scale.Hardware;

public class ScaleHardwareOptions
{
    public bool UseSimulator { get; set; }
    public ScaleType ScaleType { get; set; } = ScaleType.UcHttM;
    public string UcSerialPort { get; set; } = "COM2";
    /// <summary>
    /// True for any of the three Drarevex scale types; UsbDeviceFactory uses it to pick the
    /// printer's product id.
    /// </summary>
    public bool IsDrarevex => ScaleType is ScaleType.Drarevex or ScaleType.DrarevexMax or ScaleType.DRAREVEX_SIM;
}
