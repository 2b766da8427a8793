/*
 * Stands in for LibUsbDotNet's UsbDevice, IUsbDevice and endpoint classes (LibUsbDotNet is not served).
 * Only the members that Minoza.Scale.Hardware and Minoza.Scale.Shared call. No USB backend is bound here, so OpenUsbDevice finds no device and
 * returns null; the callers then report the printer as not connected. UsbDevice is IDisposable because the
 * callers open it in `using`.
 */
using LibUsbDotNet.Main;

namespace LibUsbDotNet;

public abstract class UsbDevice : IDisposable
{
    /// <summary>Opens the first device that matches the finder, or returns null when there is none.</summary>
    public static UsbDevice? OpenUsbDevice(UsbDeviceFinder usbDeviceFinder) => null;

    public abstract bool Open();

    public abstract bool Close();

    public abstract UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID, EndpointType endpointType);

    public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID);

    public void Dispose()
    {
        Close();
        GC.SuppressFinalize(this);
    }
}

/// <summary>A whole device (not one interface of it), whose configuration and interfaces can be chosen.</summary>
public interface IUsbDevice
{
    bool SetConfiguration(byte config);

    bool ClaimInterface(int interfaceID);
}

public abstract class UsbEndpointBase : IDisposable
{
    public abstract bool Reset();

    public abstract bool Abort();

    public virtual void Dispose() => GC.SuppressFinalize(this);
}

public abstract class UsbEndpointWriter : UsbEndpointBase
{
    public abstract ErrorCode Write(byte[] buffer, int timeout, out int transferLength);
}

public abstract class UsbEndpointReader : UsbEndpointBase
{
    public abstract ErrorCode Read(byte[] buffer, int timeout, out int transferLength);
}
