using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace Minoza.Scale.Shared
{
    public interface IUsbDeviceFactory
    {
        UsbDevice OpenUsbDevice();
    }
}
