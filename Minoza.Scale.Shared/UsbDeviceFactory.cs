/*
 * Finds the label printer over USB by a vendor and product ID chosen from the scale type in the
 * first DeviceSettings row of the local SQLite database. It opens the device, claims its interface
 * and keeps the last opened device so Dispose can close it.
 */
using Minoza.Scale.Hardware.Printer;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using SQLite;

namespace Minoza.Scale.Shared;

public class UsbDeviceFactory : IUsbDeviceFactory, IDisposable
{

    public UsbDeviceFactory(IDbConnectionFactory dbConnectionFactory)
    {

        _dbConnectionFactory = dbConnectionFactory;
    }

    public UsbDevice _usbDevicePrinter { get; set; } = null!;
    public IDbConnectionFactory _dbConnectionFactory { get;}

    public UsbDevice OpenUsbDevice()
    {
        try
        {
            // When no device matches, the throw happens before assignment, so the catch closes the
            // previously stored device and rethrows.
            _usbDevicePrinter = UsbDevice.OpenUsbDevice(GetPrinterType())
                ?? throw new InvalidOperationException("Label printer is not connected");
            _usbDevicePrinter.Open();
            IUsbDevice wholeUsbDevice = _usbDevicePrinter as IUsbDevice;
            // Configuration 1 and interface 0 are set only when the device exposes IUsbDevice.
            if (!ReferenceEquals(wholeUsbDevice, null))
            {
                wholeUsbDevice.SetConfiguration(1);
                wholeUsbDevice.ClaimInterface(0);
            }

            return _usbDevicePrinter;
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception.StackTrace);
            _usbDevicePrinter?.Close();
            throw;
        }

    }

    private UsbDeviceFinder GetPrinterType()
    {
        using (SQLiteConnection db = _dbConnectionFactory.GetLocalDb())
        {
            // Without a settings row the default printer below is used
            var scaleType = db.Table<DeviceSettings>().FirstOrDefault()?.ScaleType;


            // Both Mettler types select product 0x300C; every other value, including null, selects
            // 0x3000.
            switch (scaleType)
            {
                case ScaleType.Mettler:
                case ScaleType.MettlerOld:
                    return new UsbDeviceFinder(0XEB8, 0X300C);
                case ScaleType.LabelPrinter:
                case ScaleType.LabelPrinterOld:
                    return new UsbDeviceFinder(0XEB8, 0X3000); 
                default:
                    return new UsbDeviceFinder(0XEB8, 0X3000);
            }
        }
    }


    public void Dispose()
    {
        try
        {
            // Any error from closing, including a null device when none was ever opened, is
            // swallowed.
            _usbDevicePrinter.Close();
        }
        catch
        {
            
        }
    }



}
