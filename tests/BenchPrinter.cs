using LibUsbDotNet;
using LibUsbDotNet.Main;
using Minoza.Scale.Hardware.Printer;

namespace Minoza.Scale.Tests;

// A printer on the test bench: keeps every write, answers it with the write result chosen by its number and
// each read with the given status bytes.
internal sealed class BenchPrinter(Func<int, ErrorCode> writeResult, byte[] answer) : UsbDevice, IUsbDeviceFactory
{
    public readonly List<byte[]> Written = [];
    private readonly Func<int, ErrorCode> _writeResult = writeResult;
    private readonly byte[] _answer = answer;
    public UsbDevice? OpenUsbDevice() => this;
    public override bool Open() => true;
    public override bool Close() => true;
    public override UsbEndpointWriter OpenEndpointWriter(WriteEndpointID id, EndpointType type) => new Writer(this);
    public override UsbEndpointReader OpenEndpointReader(ReadEndpointID id) => new Reader(this);

    private sealed class Writer(BenchPrinter usb) : UsbEndpointWriter
    {
        public override bool Reset() => true;
        public override bool Abort() => true;
        public override ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
        {
            usb.Written.Add(buffer);
            transferLength = buffer.Length;
            return usb._writeResult(usb.Written.Count);
        }
    }

    private sealed class Reader(BenchPrinter usb) : UsbEndpointReader
    {
        public override bool Reset() => true;
        public override bool Abort() => true;
        public override ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
        {
            usb._answer.CopyTo(buffer, 0);
            transferLength = usb._answer.Length;
            return ErrorCode.None;
        }
    }
}
