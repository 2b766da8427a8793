/*
 * Drives a USB label printer with escape-code commands. Each public operation goes through
 * WithPrinter, which opens the device from the factory, hands the bulk write and read endpoints to
 * a callback, and closes everything afterwards. Inside the callback every command is one write
 * followed by one read into a shared response buffer. Print checks the label size, mirrors the
 * image, encodes it as binary PBM, sends a graphic-field header carrying the height, then streams
 * the bitmap in chunks and derives the status from the last reply. Failure to open maps to
 * NotConnected, and any exception during the commands maps to Error.
 */
using System.Text;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Pbm;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Minoza.Scale.Hardware.Printer;

public class EvoLabelPrinter : ILabelPrinter
{
    private const int ChunkSize = 4000;  // max size of buffer data

    private readonly ILogger<EvoLabelPrinter> _logger;
    private readonly IUsbDeviceFactory _usbDeviceFactory;

    public EvoLabelPrinter(ILogger<EvoLabelPrinter> logger, IUsbDeviceFactory usbDeviceFactory)
    {
        _logger = logger;
        _usbDeviceFactory = usbDeviceFactory;
    }

    public PrinterStatus Print(Image label)
    {
        // The height is later sent as exactly three digits, so it cannot go above 999.
        if (label.Width != 432 || label.Height < 100
                               || label.Height > 999)
            throw new ArgumentException(
                $"Label must be 432 wide and 100-999 high, got {label.Width}x{label.Height}",
                nameof(label));

        return WithPrinter((writer, reader) =>
        {
            // Every read in this sequence overwrites the same buffer, so after the loop it holds
            // the reply to the last chunk, and that reply is what the status is taken from.
            var buffer = new byte[1024];
            // Rotating by 180 degrees and then flipping horizontally mirrors the image vertically
            // overall, so the bottom row is sent first.
            using (var rotated = label.Clone(ctx => ctx.RotateFlip(RotateMode.Rotate180, FlipMode.Horizontal)))
            {
                var data = ToPbmBits(rotated);
                Send(writer, reader, [1, (byte)'\x1b', (byte)'d'], buffer, 150);

                Send(writer, reader, [2, (byte)'\x1b', (byte)'Z'], buffer, 150);

                Send(writer, reader, [3, (byte)'\x1b', (byte)'\xbe'], buffer, 150);

                // beginGraphicField<setDot>
                var heightDigits = rotated.Height.ToString("000");
                // The three height digits are sent as ASCII characters, e.g. a height of 250 is
                // sent as '2', '5', '0'.
                Send(writer, reader,
                    [0x04, 0x1b, 0x57, 0x34, 0x33, 0x32, 0x30, (byte)heightDigits[0], (byte)heightDigits[1], (byte)heightDigits[2]], buffer,
                    150);

                // sendBuffer<setByte>
                for (var i = 0; i < data.Length; i += ChunkSize)
                {
                    var chunk = data[i..Math.Min(i + ChunkSize, data.Length)].ToArray();
                    // Only a timeout stops the transfer; any other error code is ignored and the
                    // next chunk is still sent.
                    var errorCode = writer.Write(chunk, 150, out _);
                    reader.Read(buffer, 150, out _);

                    // The rest of the label is not sent without a timed-out chunk, which would print it corrupted.
                    if (errorCode == ErrorCode.IoTimedOut)
                    {
                        writer.Reset();
                        return PrinterStatus.Error;
                    }
                }

                return GetPrinterStatus(buffer);
            }
        });
    }

    /// <summary>
    /// The reply is read but not checked, so Normal comes back unless opening the device or a
    /// command throws.
    /// </summary>
    public PrinterStatus Feed()
    {
        return WithPrinter((writer, reader) =>
        {
            var buffer = new byte[1024];
            Send(writer, reader, [1, (byte)'\x1b', (byte)'S'], buffer, 500);
            return PrinterStatus.Normal;
        });
    }

    public PrinterStatus Calibrate()
    {
        return WithPrinter((writer, reader) =>
        {
            var buffer = new byte[1024];
            // Sent in this order, each with a 500 ms timeout; the replies are not inspected.
            byte[][] commands =
            [
                [1, (byte)'\x1b', (byte)'A', 0x31],
                [2, (byte)'\x1b', (byte)'\x9f'],
                [3, (byte)'\x1b', (byte)'x', 0x33, 0x30, 0x30, 0x30, 0x30, 0x30],
                [4, (byte)'\x1b', (byte)'x', 0x35, 0x30, 0x30, 0x30, 0x30, 0x30],
                [5, (byte)'\x1b', (byte)'x', 0x35, 0x30, 0x30, 0x30, 0x30, 0x30],
                [6, (byte)'\x1b', (byte)'Z'],
                [7, (byte)'\x1b', (byte)'{'],
                [8, (byte)'\x1b', (byte)'Z'],
                [9, (byte)'\x1b', (byte)'S'],
                [16, 27, 90],
                [17, 27, 65, 49]
            ];
            foreach (var cmd in commands) Send(writer, reader, cmd, buffer, 500);
            return PrinterStatus.Normal;
        });
    }

    /// <summary>
    /// Owns the device for a single operation: the writer, the reader and the device are closed in
    /// the finally block on every path after a successful open, including early returns from the
    /// action. An exception from the factory is logged and reported as NotConnected, the same as a
    /// null device.
    /// </summary>
    private PrinterStatus WithPrinter(Func<UsbEndpointWriter, UsbEndpointReader, PrinterStatus> action)
    {
        UsbDevice? usbDevice;
        try
        {
            usbDevice = _usbDeviceFactory.OpenUsbDevice();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not open the label printer");
            return PrinterStatus.NotConnected;
        }

        if (usbDevice == null)
            return PrinterStatus.NotConnected;

        var writer = usbDevice.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
        var reader = usbDevice.OpenEndpointReader(ReadEndpointID.Ep02);

        try
        {
            return action(writer, reader);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Label printer command failed");
            return PrinterStatus.Error;
        }
        finally
        {
            Close(writer, reader);
            usbDevice.Close();
        }
    }

    /// <summary>
    /// The error code and the transferred byte counts of both calls are discarded; callers that
    /// need the write result, like the chunk loop in Print, call Write themselves.
    /// </summary>
    internal static void Send(UsbEndpointWriter writer, UsbEndpointReader reader, byte[] command, byte[] response,
        int timeout)
    {
        writer.Write(command, timeout, out _); // send
        reader.Read(response, timeout, out _); // receive
    }

    /// <summary>
    /// Any exception is swallowed so that the finally block in WithPrinter still goes on to close
    /// the device.
    /// </summary>
    internal static void Close(UsbEndpointWriter writer, UsbEndpointReader reader)
    {
        try
        {
            writer.Reset();
            writer.Abort();
            writer.Dispose();
            reader.Reset();
            reader.Abort();
            reader.Dispose();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Walks the header byte by byte: a run of whitespace counts once, and only when it ends a
    /// token. For "P4", whitespace, "432", whitespace, "250", whitespace, the third token ends at
    /// the third whitespace byte, and the slice starts at the byte after it.
    /// </summary>
    private static byte[] ToPbmBits(Image image)
    {
        using var ms = new MemoryStream();
        // The printer takes the binary (P4) PBM payload without its header.
        image.Save(ms, new PbmEncoder
        {
            ColorType = PbmColorType.BlackAndWhite,
            Encoding = PbmEncoding.Binary,
            ComponentType = PbmComponentType.Bit
        });

        var all = ms.ToArray();
        var tokensSeen = 0;
        var inToken = false;
        // Walk the whitespace-delimited header tokens (P4 / width / height);
        // the payload starts right after the whitespace byte that ends the third.
        for (var i = 0; i < all.Length; i++)
        {
            var b = all[i];
            var isWs = b is (byte)' ' or (byte)'\n' or (byte)'\r' or (byte)'\t';
            if (!isWs)
            {
                inToken = true;
                continue;
            }

            if (!inToken) continue;
            inToken = false;
            tokensSeen++;
            if (tokensSeen == 3) return all[(i + 1)..];
        }

        // Reached when fewer than three tokens are followed by whitespace.
        throw new InvalidOperationException("Invalid PBM data");
    }

    /// <summary>
    /// Searches the whole buffer, so a match counts wherever it lies; the first pattern is checked
    /// first, and an all-zero or unmatched reply gives Normal.
    /// </summary>
    internal static PrinterStatus GetPrinterStatus(byte[] response)
    {
        if (Contains(response, [48, 21, 190])) return PrinterStatus.RemoveLabel;
        if (Contains(response, [49, 21, 190])) return PrinterStatus.EndOfRoll;
        return PrinterStatus.Normal;
    }

    private static bool Contains(byte[] data, byte[] pattern)
    {
        return data.AsSpan().IndexOf(pattern) >= 0;
    }
}
