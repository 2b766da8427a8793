using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Minoza.Scale.Hardware.Printer
{
    public interface IUsbDeviceFactory
    {
        /// <summary>The opened printer, or null when no printer is connected.</summary>
        UsbDevice? OpenUsbDevice();
    }
}
