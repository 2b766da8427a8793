/*
 * Stands in for LibUsbDotNet.Main (LibUsbDotNet is not served): the finder, endpoint ids, endpoint type and
 * error codes that Minoza.Scale.Hardware and Minoza.Scale.Shared use.
 */
namespace LibUsbDotNet.Main;

/// <summary>Selects a device by vendor and product id.</summary>
public class UsbDeviceFinder
{
    public UsbDeviceFinder(int vid, int pid)
    {
        Vid = vid;
        Pid = pid;
    }

    public int Vid { get; }
    public int Pid { get; }
}

public enum WriteEndpointID : byte
{
    Ep02 = 0x02,
}

public enum ReadEndpointID : byte
{
    Ep02 = 0x82,
}

public enum EndpointType : byte
{
    Bulk = 2,
}

public enum ErrorCode
{
    None = 0,
    IoTimedOut = -7,
    Device_Busy = -6,
}
