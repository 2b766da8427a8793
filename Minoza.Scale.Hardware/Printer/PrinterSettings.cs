/*
 * Holds the default list of label printer settings. Each entry pairs a setting type with one or
 * more addresses, an active value, and a map from every allowed value to its text. Integer and
 * boolean entries derive from a common base so one list can hold both kinds.
 */
namespace Minoza.Scale.Hardware.Printer;

public class PrinterSettings
{
    /// <summary>
    /// In every default entry the active value is one of the Values keys. For Offset the keys step
    /// by 8, so the default 40 maps to the text "5", and this entry uses three addresses where the
    /// others use one.
    /// </summary>
    public List<PrinterSetting> LabelPrinterSettings { get; set; } =
    [
        new PrinterIntSetting
        {
            Type = PrinterSettingType.Speed,
            Addresses = [5],
            ActiveValue = 0,
            Values = new Dictionary<int, string>
            {
                { 0, "125" },
                { 1, "100" },
                { 2, "90" },
                { 3, "80" },
                { 4, "70" },
                { 5, "60" }
            }
        },
        new PrinterBoolSetting
        {
            Type = PrinterSettingType.TakeawaySensor,
            Addresses = [4],
            ActiveValue = false,
            Values = new Dictionary<bool, string>
            {
                { false, "false" },
                { true, "True" }
            }
        },
        new PrinterBoolSetting
        {
            Type = PrinterSettingType.TakeupMotor,
            Addresses = [23],
            ActiveValue = false,
            Values = new Dictionary<bool, string>
            {
                { false, "false" },
                { true, "True" }
            }
        },
        new PrinterBoolSetting
        {
            Type = PrinterSettingType.RewindMotor,
            Addresses = [24],
            ActiveValue = false,
            Values = new Dictionary<bool, string>
            {
                { false, "false" },
                { true, "True" }
            }
        },
        new PrinterIntSetting
        {
            Type = PrinterSettingType.Offset,
            Addresses = [7, 8, 9],
            ActiveValue = 40,
            Values = new Dictionary<int, string>
            {
                { 0, "0" },
                { 8, "1" },
                { 16, "2" },
                { 24, "3" },
                { 32, "4" },
                { 40, "5" },
                { 48, "6" },
                { 56, "7" },
                { 64, "8" },
                { 72, "9" },
                { 80, "10" },
                { 88, "11" },
                { 96, "12" }
            }
        },
        new PrinterIntSetting
        {
            Type = PrinterSettingType.Contrast,
            Addresses = [6],
            ActiveValue = 0,
            Values = new Dictionary<int, string>
            {
                { 0, "0" },
                { 1, "1" },
                { 2, "2" },
                { 3, "3" },
                { 4, "4" },
                { 5, "5" },
                { 6, "6" },
                { 7, "7" },
                { 8, "8" }
            }
        },
        new PrinterIntSetting
        {
            Type = PrinterSettingType.Mode,
            Addresses = [34],
            ActiveValue = 0,
            Values = new Dictionary<int, string>
            {
                { 0, "Label" },
                { 1, "Receipt" },
                { 2, "Continious" }
            }
        }
    ];
}

public class PrinterSetting
{
    public PrinterSettingType Type { get; set; }
    /// <summary>
    /// Defaults to an empty array, so a setting built without addresses has no null to guard
    /// against.
    /// </summary>
    public int[] Addresses { get; set; } = [];
}

public class PrinterBoolSetting : PrinterSetting
{
    public bool ActiveValue { get; set; }
    /// <summary>
    /// Null until assigned; each default entry sets it in its initializer.
    /// </summary>
    public Dictionary<bool, string> Values { get; set; } = null!;
}

public class PrinterIntSetting : PrinterSetting
{
    public int ActiveValue { get; set; }
    /// <summary>
    /// Null until assigned; each default entry sets it in its initializer.
    /// </summary>
    public Dictionary<int, string> Values { get; set; } = null!;
}
