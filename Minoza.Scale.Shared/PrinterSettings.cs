/*
 * Holds the default label-printer settings as a list of typed entries, each with a
 * PrinterSettingType, the integer Addresses it occupies, an ActiveValue and a map from that value
 * to the text shown for it. Integer and boolean settings share the PrinterSetting base, so code
 * reading the list has to check the subtype to reach ActiveValue and Values.
 */
using Minoza.Scale.Hardware.Printer;
using Minoza.Scale.Shared.Utils;

namespace Minoza.Scale.Shared
{
    public class PrinterSettings
    {

        /// <summary>
        /// Each new PrinterSettings instance gets its own list of seven entries. Offset is the only
        /// entry with three Addresses, and its keys step by 8 while the labels count by one, so the
        /// default ActiveValue 40 is shown as "5" and 96 as "12"; Mode maps 0, 1 and 2 to Label,
        /// Receipt and Continious.
        /// </summary>
        public List<PrinterSetting> LabelPrinterSettings { get; set; } = new List<PrinterSetting>
        {
            new PrinterIntSetting
            {
                // Speed keys 0 to 5 are shown as falling numbers, so the default 0 is displayed as
                // "125" and 5 as "60"; Contrast keys and labels match, 0 to 8, and all three
                // boolean entries default to false.
                Type = PrinterSettingType.Speed,
                Addresses = new int[]{5},
                ActiveValue = 0,
                Values = new Dictionary<int, string>()
                {
                    {0,"125"},
                    {1,"100"},
                    {2,"90"},
                    {3,"80"},
                    {4,"70"},
                    {5, "60" }
                }
            },
            new PrinterBoolSetting
            {
                Type = PrinterSettingType.TakeawaySensor,
                Addresses = new int[]{4},
                ActiveValue = false,
                Values = new Dictionary<bool, string>()
                {
                    {false,"false"},
                    {true, "True"}
                }
            },
            new PrinterBoolSetting
            {
                Type = PrinterSettingType.TakeupMotor,
                Addresses = new int[]{23},
                ActiveValue = false,
                Values = new Dictionary<bool, string>()
                {
                    {false,"false"},
                    {true,"True"}
                }
            },new PrinterBoolSetting
            {
                Type = PrinterSettingType.RewindMotor,
                Addresses = new int[]{24},
                ActiveValue = false,
                Values = new Dictionary<bool, string>()
                {
                    {false,"false"},
                    {true,"True"}
                }
            },
            new PrinterIntSetting
            {
                Type = PrinterSettingType.Offset,
                Addresses = new int[]{7,8,9},
                ActiveValue = 40,
                Values = new Dictionary<int, string>()
                {
                    {0,"0"},
                    {8,"1"},
                    {16,"2"},
                    {24,"3"},
                    {32,"4"},
                    {40,"5"},
                    {48,"6"},
                    {56,"7"},
                    {64,"8"},
                    {72,"9"},
                    {80,"10"},
                    {88,"11"},
                    {96,"12"},
                }
            },
            new PrinterIntSetting
            {
                Type = PrinterSettingType.Contrast,
                Addresses = new int[]{6},
                ActiveValue = 0,
                Values = new Dictionary<int, string>()
                {
                    {0,"0"},
                    {1,"1"},
                    {2,"2"},
                    {3,"3"},
                    {4,"4"},
                    {5,"5"},
                    {6,"6"},
                    {7,"7"},
                    {8,"8"}
                }
            },
            new PrinterIntSetting
            {
                Type = PrinterSettingType.Mode,
                Addresses = new int[]{34},
                ActiveValue = 0,
                Values = new Dictionary<int, string>()
                {
                    {0,"Label"},
                    {1,"Receipt"},
                    {2,"Continious"}
                }
            },

        };

    }

    /// <summary>
    /// Base entry holding the setting type and its Addresses; the value and its display map live in
    /// the two subclasses below.
    /// </summary>
    public class PrinterSetting
    {
        public PrinterSettingType Type { get; set; }
        /// <summary>
        /// Defaults to an empty array, so an entry created without Addresses can still be
        /// enumerated without a null check.
        /// </summary>
        public int[] Addresses { get; set; } = new int[0];
    }

    /// <summary>
    /// Boolean setting whose Values map false and true to display strings.
    /// </summary>
    public class PrinterBoolSetting : PrinterSetting
    {
        public bool ActiveValue { get; set; }
        /// <summary>
        /// Null unless set; in every default entry ActiveValue is one of the keys of Values.
        /// </summary>
        public Dictionary<bool, string> Values { get; set; }
    }
    /// <summary>
    /// Integer setting whose Values map each allowed raw value to the text shown for it.
    /// </summary>
    public class PrinterIntSetting : PrinterSetting
    {
        public int ActiveValue { get; set; }
        /// <summary>
        /// Null unless set; in every default entry ActiveValue is one of the keys of Values.
        /// </summary>
        public Dictionary<int, string> Values { get; set; }
    }
}
