/*
 * Changes and reads label printer settings over USB bulk endpoint 2. Each setter builds one or two
 * setting messages and passes them to SetSetting. SetSetting opens the device from the factory,
 * then sends a begin-configuration message, the setting messages and an end-configuration message,
 * reading one answer after each. The first byte of every message counts up within a session: 1 for
 * begin, 2 and 3 for the settings, and 2 plus the number of settings for the end.
 * GetAllPrinterSettings sends one read request and picks each setting's characters out of the
 * single answer by byte address.
 */
using System.Text;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Minoza.Scale.Hardware.Printer;

public class PrinterSettingsService : IPrinterSettingsService
{
    private readonly IUsbDeviceFactory _usbDeviceFactory;

    public PrinterSettingsService(IUsbDeviceFactory usbDeviceFactory)
    {
        _usbDeviceFactory = usbDeviceFactory;
    }

    public bool SetPrinterSpeed(int value)
    {
        // The value is sent as an ASCII digit, 48 plus value, so speed 3 becomes '3' (0x33).
        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'G',
            (byte)(48 + value)
        ];

        return SetSetting([command1]);
    }

    public bool SetContrast(int value)
    {
        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'H',
            (byte)(48 + value)
        ];

        return SetSetting([command1]);
    }

    public bool SetPrinterMode(int value)
    {
        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'M',
            (byte)(48 + value)
        ];

        // Mode 0 adds a second message numbered 3, so the end message then gets number 4.
        if (value == 0)
        {
            byte[] command2 =
            [
                3,
                (byte)'\x1b',
                0xc9,
                0x31
            ];

            return SetSetting([command1, command2]);
        }

        return SetSetting([command1]);
    }

    public bool SetOffset(int value)
    {
        try
        {
            var digits = ToDigits(value);
            // The offset is sent as three ASCII digits with leading zeros; 45 gives digits [4,5],
            // written into the last two places as '0','4','5'.
            var command =
                new byte[6]
                {
                    2,
                    (byte)'\x1b',
                    (byte)'O',
                    48,
                    48,
                    48
                };

            if (digits.Length == 3)
            {
                command[3] = (byte)(48 + digits[0]);
                command[4] = (byte)(48 + digits[1]);
                command[5] = (byte)(48 + digits[2]);
            }
            else if (digits.Length == 2)
            {
                command[4] = (byte)(48 + digits[0]);
                command[5] = (byte)(48 + digits[1]);
            }
            else
            {
                command[5] = (byte)(48 + digits[0]);
            }

            Console.WriteLine(Encoding.Default.GetString(command));
            return SetSetting([command]);
        }
        catch (Exception e)
        {
            // Any exception lands here and yields false, including the InvalidOperationException
            // that SetSetting throws when no printer is connected.
            Console.WriteLine(e.Message);
        }

        return false;
    }

    public bool SetTakeAwaySensor(bool value)
    {
        // The sensor flag is sent as '1' for on and '0' for off.
        var valueCode = value ? 49 : 48;

        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'A',
            (byte)valueCode
        ];

        return SetSetting([command1]);
    }

    public bool SetRewindMotor(bool value)
    {
        // The rewind motor shares the 'x' command with the takeaway motor; on sends '2', off sends
        // '3', followed by five '0' characters.
        var valueCode = value ? 50 : 51;

        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'x',
            (byte)valueCode,
            48,
            48,
            48,
            48,
            48
        ];

        return SetSetting([command1]);
    }

    public bool SetTakeawayMotor(bool value)
    {
        // On sends '5' and off sends '6', with the same five trailing '0' characters as the rewind
        // motor.
        var valueCode = value ? 53 : 54;

        byte[] command1 =
        [
            2,
            (byte)'\x1b',
            (byte)'x',
            (byte)valueCode,
            48,
            48,
            48,
            48,
            48
        ];

        return SetSetting([command1]);
    }

    /// <summary>
    /// The device is opened outside the try, so a missing printer throws InvalidOperationException
    /// to the caller instead of returning false. Inside the try, any exception returns false. The
    /// write and read results are not checked, so true means only that every message was written
    /// and read without throwing.
    /// </summary>
    private bool SetSetting(byte[][] commands)
    {
        using var usbDevice = _usbDeviceFactory.OpenUsbDevice()
                              ?? throw new InvalidOperationException("Label printer is not connected");
        try
        {
            // Each answer is read into the same 1024-byte buffer and then ignored; every write and
            // read waits up to 500 ms.
            var buffer = new byte[1024];
            const int receiveTimeout = 500;
            using var writer = usbDevice.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
            using var reader = usbDevice.OpenEndpointReader(ReadEndpointID.Ep02);

            // beginConfigurationField
            writer.Write(
                [
                    1,
                    (byte)'\x1b',
                    (byte)'l',
                    49
                ],
                receiveTimeout,
                out _);
            reader.Read(buffer, receiveTimeout, out _);

            // sendConfigurationField<setConfiguration1/2/3>
            foreach (var commando in commands)
            {
                writer.Write(commando, receiveTimeout, out _);
                reader.Read(buffer, receiveTimeout, out _);
            }

            // endConfigurationField
            var lastCommandId = (byte)(2 + commands.Length);
            // The end message number follows the last setting message: one setting gives 3, and
            // SetPrinterMode(0) with two settings gives 4.
            writer.Write(
                [
                    lastCommandId,
                    (byte)'\x1b',
                    (byte)'l',
                    48
                ],
                receiveTimeout,
                out _);
            reader.Read(buffer, receiveTimeout, out _);
            // The endpoints are reset, aborted and disposed here; the using declarations dispose
            // them again when the method ends.
            writer.Reset();
            writer.Abort();
            writer.Dispose();
            reader.Reset();
            reader.Abort();
            reader.Dispose();

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Exceptions are not turned into a result. A missing printer throws InvalidOperationException,
    /// and any later exception closes both endpoints and is rethrown.
    /// </summary>
    public List<PrinterSetting> GetAllPrinterSettings()
    {
        using var usbDevice = _usbDeviceFactory.OpenUsbDevice()
                              ?? throw new InvalidOperationException("Label printer is not connected");
        var writer = usbDevice.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
        var reader = usbDevice.OpenEndpointReader(ReadEndpointID.Ep02);
        try
        {
            var buffer = new byte[1024];
            const int receiveTimeout = 500;
            var printerSettings = new PrinterSettings();
            var settings = new List<PrinterSetting>();

            // The read request has number 1 and waits up to 1000 ms to send; the whole settings
            // block comes back in one read of up to 1024 bytes.
            writer.Write(
                [
                    1,
                    (byte)'\x1b',
                    0x9f
                ],
                1000, out _);
            reader.Read(buffer, receiveTimeout, out _);
            Console.WriteLine(Encoding.Default.GetString(buffer));
            foreach (var printerSetting in printerSettings.LabelPrinterSettings)
            {
                var value = string.Empty;
                // A setting's characters are joined in address order, so bytes '1' and '2' at its
                // two addresses give "12".
                foreach (var address in printerSetting.Addresses)
                {
                    value += Encoding.Default.GetString([buffer[address]]);
                    Console.WriteLine(value);
                }

                if (printerSetting is PrinterIntSetting printerIntSetting)
                {
                    // A value that does not parse as an int becomes 0.
                    int.TryParse(value, out var intValue);
                    // The result keeps the template's possible values, addresses and type, and
                    // adds the value read from the printer.
                    settings.Add(new PrinterIntSetting
                    {
                        Values = printerIntSetting.Values, ActiveValue = intValue, Addresses = printerSetting.Addresses,
                        Type = printerSetting.Type
                    });
                }

                if (printerSetting is PrinterBoolSetting printerBoolSetting)
                {
                    int.TryParse(value, out var intValue);
                    // Any nonzero number reads as true, so "0" gives false and "1" or "2" give
                    // true.
                    var boolValue = Convert.ToBoolean(intValue);
                    settings.Add(new PrinterBoolSetting
                    {
                        Values = printerBoolSetting.Values, ActiveValue = boolValue,
                        Addresses = printerSetting.Addresses, Type = printerSetting.Type
                    });
                }
            }

            writer.Reset();
            writer.Abort();
            writer.Dispose();
            reader.Reset();
            reader.Abort();
            reader.Dispose();

            return settings;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
            writer.Reset();
            writer.Abort();
            writer.Dispose();
            reader.Reset();
            reader.Abort();
            reader.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Splits a number into decimal digits, most significant first; the do-while makes 0 give [0],
    /// and 305 gives [3,0,5].
    /// </summary>
    private static int[] ToDigits(int num)
    {
        var list = new List<int>();

        do
        {
            list.Insert(0, num % 10);
            num /= 10;
        } while (num > 0);

        return list.ToArray();
    }
}
