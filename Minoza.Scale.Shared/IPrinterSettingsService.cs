/*
 * Printer settings contract. One call lists all settings, and each setter takes a single value and
 * returns a bool success flag.
 */
using System.Collections.Generic;

namespace Minoza.Scale.Shared
{
    public interface IPrinterSettingsService
    {
        List<PrinterSetting> GetAllPrinterSettings();

        bool SetPrinterSpeed(int value);

        bool SetPrinterMode(int value);

        bool SetTakeAwaySensor(bool value);

        bool SetRewindMotor(bool value);

        bool SetTakeawayMotor(bool value);

        bool SetContrast(int value);

        bool SetOffset(int value);
    }
}
