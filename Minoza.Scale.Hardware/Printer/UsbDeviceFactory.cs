/*
 * Finds the label printer on USB by vendor and product id, choosing the product id from the
 * IsDrarevex option. It returns null when no device matches; otherwise it returns the device
 * opened, with configuration 1 selected and interface 0 claimed.
 */
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Minoza.Scale.Hardware.Printer;

public class UsbDeviceFactory : IUsbDeviceFactory
{
    private readonly ScaleHardwareOptions _options;

    public UsbDeviceFactory(ScaleHardwareOptions options)
    {
        _options = options;
    }

    public UsbDevice? OpenUsbDevice()
    {
        var usbDeviceFinder = _options.IsDrarevex
            ? new UsbDeviceFinder(3768, 12300)
            : new UsbDeviceFinder(3768, 12288);

        var usbDevice = UsbDevice.OpenUsbDevice(usbDeviceFinder);
        if (usbDevice == null)
            return null;

        try
        {
            usbDevice.Open();

            // Devices that are not IUsbDevice skip configuration and interface setup and are
            // returned just opened.
            if (usbDevice is IUsbDevice wholeUsbDevice)
            {
                // Select config #1
                wholeUsbDevice.SetConfiguration(1);

                // Claim interface #0.
                wholeUsbDevice.ClaimInterface(0);
            }

            return usbDevice;
        }
        catch
        {
            // The device is closed before rethrowing; EvoLabelPrinter.WithPrinter logs the
            // exception and reports NotConnected.
            usbDevice.Close();
            throw;
        }
    }
}
