/*
 * Reads and changes the settings of a USB label printer by sending short byte frames to bulk
 * endpoint 2 of a device from the injected factory. Each Set method builds one or two command
 * frames, mostly a fixed prefix and a value turned into an ASCII digit, and hands them to
 * SetSetting. SetSetting opens the device, puts the frames between an opening and a closing frame,
 * and reads a reply after every write. GetAllPrinterSettings sends one query frame and picks each
 * setting's characters out of the reply at the byte positions that a default PrinterSettings
 * lists. No state is kept between calls: every call opens and releases the device itself.
 */
using Minoza.Scale.Hardware.Printer;
using Minoza.Scale.Shared.Infrastructure;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Newtonsoft.Json.Converters;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.Memory;
using SQLite;
using System.Text;

namespace Minoza.Scale.Shared
{
    public class PrinterSettingsService : IPrinterSettingsService
    {

        private readonly IUsbDeviceFactory _usbDeviceFactory;

        public PrinterSettingsService(IUsbDeviceFactory usbDeviceFactory)
        {

            _usbDeviceFactory = usbDeviceFactory;

        }

        public bool SetPrinterSpeed(int value)
        {
            // 48 is the ASCII code of '0', so a value from 0 to 9 goes out as its digit character:
            // value 3 gives byte 51, the character '3'. Values outside 0 to 9 give bytes that are
            // not digit characters.
            int intCommand = 48 + value;
            byte[] command = { 0x2, 0x1b, 0x47, (byte)intCommand };
            return SetSetting(new[] { command });
        }

        public bool SetContrast(int value)
        {
            // Same digit encoding as SetPrinterSpeed; only the third command byte differs.
            int intCommand = 48 + value;
            byte[] command = { 0x2, 0x1b, 0x48, (byte)intCommand };
            return SetSetting(new[] { command });
        }

        public bool SetPrinterMode(int value)
        {
            int intCommand = 48 + value;

            // Value 0 sends a second frame after the mode frame, with leading byte 3 so that it
            // follows the first frame's 2; any other value sends the mode frame alone.
            if (value == 0)
            {
                byte[] command1 = { 0x2, 0x1b, 0x4d, (byte)intCommand };
                byte[] command2 = { 0x3, 0x1b, 0xc9, 0x31 };
                return SetSetting(new[] { command1, command2 });
            }
            else
            {
                byte[] command1 = { 0x2, 0x1b, 0x4d, (byte)intCommand };
                return SetSetting(new[] { command1 });
            }

        }


        public bool SetOffset(int value)
        {
            try
            {
                // ToDigits splits the value into decimal digits, most significant first, e.g. 42
                // into [4, 2].
                var digits = ToDigits(value);
                // The last three bytes start as '0' characters and the digits are right-aligned
                // into them, so 42 goes out as '0','4','2' and 7 as '0','0','7'.
                var command = new byte[] { 0x2, 0x1b, 79, 48, 48, 48 };

                if (digits.Length is 3)
                {
                    command[3] = (byte)(48 + digits[0]);
                    command[4] = (byte)(48 + digits[1]);
                    command[5] = (byte)(48 + digits[2]);
                }
                else if (digits.Length is 2)
                {
                    command[4] = (byte)(48 + digits[0]);
                    command[5] = (byte)(48 + digits[1]);
                }
                else
                {
                    command[5] = (byte)(48 + digits[0]);
                }

                Console.WriteLine(Encoding.Default.GetString(command));

                return SetSetting(new[] { command });
            }
            catch (Exception exc)
            {
                // Any exception ends here and the method returns false, including one from
                // OpenUsbDevice, which SetSetting does not catch; the other Set methods let such
                // an exception propagate.
                Console.WriteLine(exc.Message);
            }

            return false;
        }


        public bool SetTakeAwaySensor(bool value)
        {
            // true sends '1' (49), false sends '0' (48).
            int intCommand = value ? 49 : 48;
            byte[] command = { 0x2, 0x1b, 0x41, (byte)intCommand };
            return SetSetting(new[] { command });
        }


        public bool SetRewindMotor(bool value)
        {
            // true sends byte 50 and false 51, followed by five '0' characters; SetTakeawayMotor
            // uses the same frame shape with 53 and 54.
            int intCommand = value ? 50 : 51;
            byte[] command = { 0x2, 0x1b, 120, (byte)intCommand, 48, 48, 48, 48, 48 };
            return SetSetting(new[] { command });
        }

        public bool SetTakeawayMotor(bool value)
        {
            int intCommand = value ? 53 : 54;
            byte[] command = { 0x2, 0x1b, 120, (byte)intCommand, 48, 48, 48, 48, 48 };
            return SetSetting(new[] { command });
        }


        /// <summary>
        /// Returns true whenever no exception was thrown; the results and transferred counts of
        /// Write and Read are not looked at, so true does not tell that the printer answered. Each
        /// write and each read waits at most 500 ms, and every frame is followed by a read of up to
        /// 1024 bytes.
        /// </summary>
        private bool SetSetting(byte[][] commands)
        {
            using (var usbDevicePrinter = _usbDeviceFactory.OpenUsbDevice())
            {
                try
                {
                    int transferredPrinter;
                    byte[] printerBuff = new byte[1024];
                    int timeOut = 500;
                    using var printer = usbDevicePrinter.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
                    using UsbEndpointReader printReader = usbDevicePrinter.OpenEndpointReader(ReadEndpointID.Ep02);

                    // The leading bytes run in order across one call: 1 for this opening frame,
                    // then the commands' own leading bytes (2, and 3 in SetPrinterMode(0)), then 2
                    // plus the number of commands for the closing frame; with one command that is
                    // 1, 2, 3.
                    printer.Write(new byte[] { 1, 27, 108, 49 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);


                    foreach (var command in commands)
                    {
                        printer.Write(command, timeOut, out transferredPrinter);
                        printReader.Read(printerBuff, timeOut, out transferredPrinter);
                    }


                    // Callers number their command frames from 2 upward, so this closing number
                    // follows the last one: two commands give 4.
                    int lastCommandId = 2 + commands.Length;
                    printer.Write(new byte[] { (byte)lastCommandId, 27, 108, 48 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Reset();
                    printer.Abort();
                    printer.Dispose();
                    printReader.Reset();
                    printReader.Abort();
                    printReader.Dispose();

                    return true;
                }
                catch (Exception)
                {
                    // A failure after the device is open, such as an endpoint that cannot be
                    // opened, returns false; the outer using still disposes the device.
                    return false;
                }

            }
        }

        public List<PrinterSetting> GetAllPrinterSettings()
        {
            using (var usbDevicePrinter = _usbDeviceFactory.OpenUsbDevice())
            {
                // The endpoints are opened outside the try, so a failure here propagates without
                // the cleanup in the catch.
                UsbEndpointWriter printer = usbDevicePrinter.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
                UsbEndpointReader printReader = usbDevicePrinter.OpenEndpointReader(ReadEndpointID.Ep02);

                try
                {
                    int transferredPrinter;
                    byte[] printerBuff = new byte[1024];
                    int timeOut = 500;

                    var currentPrintSetting = new PrinterSettings();
                    var newPrintSettings = new List<PrinterSetting>();


                    printer.Write(new byte[] { 1, 27, 159 }, 1000, out transferredPrinter);
                    // Only one read is made; the reply is whatever fits in the 1024-byte buffer,
                    // and positions it did not fill stay zero.
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    Console.WriteLine(Encoding.Default.GetString(printerBuff));





                    // The list of settings and their byte positions come from a fresh
                    // PrinterSettings; the printer's reply supplies only the characters.
                    foreach (var setting in currentPrintSetting.LabelPrinterSettings)
                    {
                        string result = string.Empty;

                        // Each address is an index into the reply buffer and adds one character,
                        // so addresses holding '1' and '5' give "15"; an index of 1024 or more
                        // throws and ends in the catch.
                        foreach (var settingAddress in setting.Addresses)
                        {
                            result += Encoding.Default.GetString(new[] { printerBuff[settingAddress] });
                            Console.WriteLine(result);
                        }


                        // Only int and bool settings reach the result, in list order, each copied
                        // with the parsed value as ActiveValue.
                        if (setting is PrinterIntSetting intSetting)
                        {
                            // Text that is not a number, such as the "\0" of an unfilled position,
                            // leaves intResult at 0.
                            int.TryParse(result, out var intResult);
                            newPrintSettings.Add(new PrinterIntSetting
                            {
                                Values = intSetting.Values,
                                ActiveValue = intResult,
                                Addresses = setting.Addresses,
                                Type = setting.Type
                            });
                        }

                        if (setting is PrinterBoolSetting boolSetting)
                        {
                            int.TryParse(result, out var intResult);
                            // Any nonzero number counts as true: "0" and unparsable text give
                            // false, "1" or "2" give true.
                            var boolResult = Convert.ToBoolean(intResult);
                            newPrintSettings.Add(new PrinterBoolSetting
                            {
                                Values = boolSetting.Values,
                                ActiveValue = boolResult,
                                Addresses = setting.Addresses,
                                Type = setting.Type
                            });
                        }
                    }


                    printer.Reset();
                    printer.Abort();
                    printer.Dispose();
                    printReader.Reset();
                    printReader.Abort();
                    printReader.Dispose();
                    return newPrintSettings;
                }
                catch (Exception e)
                {
                    // Prints the stack trace, releases the endpoints and rethrows the same
                    // exception, so callers see the failure instead of a partial list.
                    Console.WriteLine(e.StackTrace);
                    printer.Reset();
                    printer.Abort();
                    printer.Dispose();
                    printReader.Reset();
                    printReader.Abort();
                    printReader.Dispose();
                    throw;
                }

            }
        }


        /// <summary>
        /// The do-while runs at least once, so 0 gives [0]; 305 gives [3, 0, 5], since each new
        /// digit is inserted at the front.
        /// </summary>
        static int[] ToDigits(int num)
        {
            List<int> digits = new List<int>();

            do
            {
                digits.Insert(0, num % 10);
                num = num / 10;
            } while (num > 0);

            return digits.ToArray();
        }

    }
}
