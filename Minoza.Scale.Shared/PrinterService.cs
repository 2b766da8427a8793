/*
 * Drives a USB label printer. PrintLabel mirrors an image, sends it as raw bitmap data after a
 * fixed series of setup commands and reads back a printer status. PrintLabelListAsync repeats that
 * for each label on a background task, tracks LabelCount and PrintedCount, and raises OnChange so
 * the UI can show progress. Blazored modals report progress, end of roll and other statuses, and
 * when the printer cannot be opened PrintLabel shows the label in a simulator modal instead. The
 * printing, feed and calibration methods each get their own device from IUsbDeviceFactory.
 */
using Minoza.Scale.Hardware.Printer;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Microsoft.EntityFrameworkCore.ChangeTracking.Internal;
using Microsoft.Extensions.Logging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;
using System.IO.Ports;
using System.Text;
using static Minoza.Scale.Shared.Utils.PrinterUtils;
using Image = SixLabors.ImageSharp.Image;
using PrinterStatus = Minoza.Scale.Shared.Utils.PrinterUtils.PrinterStatus;

namespace Minoza.Scale.Shared
{
    public class PrinterService : IPrinterService
    {
        private readonly ILogger<PrinterService> _logger;
        private readonly IModalService _modalService;
        private readonly AlertService _alertService;
        /// <summary>
        /// _usbDeviceFactory supplies an already opened device for every hardware call;
        /// _modalService is null-checked at each use, so no modal appears when it is null.
        /// </summary>
        private readonly IUsbDeviceFactory _usbDeviceFactory;

        public PrinterService(
            ILogger<PrinterService> logger,
            IModalService modalService,
            AlertService alertService,
            IUsbDeviceFactory usbDeviceFactory
            )
        {
            _logger = logger;
            _modalService = modalService;
            _alertService = alertService;
            _usbDeviceFactory = usbDeviceFactory;
        }

        /// <summary>
        /// Raised after a modal is shown and after each label of a batch; in a batch it fires from
        /// inside the delegate run by Task.Factory.StartNew, not on the caller's thread.
        /// </summary>
        public event Action OnChange;
        public Image LastPrintedLabel { get; set; }
        /// <summary>
        /// Set by PrintLabelListAsync to the list size; PrintedCount is reset to 0 there and raised
        /// once per label whose final status is Normal.
        /// </summary>
        public int LabelCount { get; set; }
        public int PrintedCount { get; set; }
        private void NotifyStateChanged() => OnChange?.Invoke();

        public async Task PrintLabelListAsync(List<Image> labels)
        {
            // The source times out after two minutes and is also handed to PrintLabelModal, so
            // either the timeout or the modal can stop a batch between print attempts; PrintLabel
            // itself never sees the token.
            CancellationTokenSource source = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            IModalReference modalReference = null;

            try
            {
                PrintedCount = 0;
                LabelCount = labels.Count;

                // A single label skips the progress modal and the background task and is printed
                // on the calling thread.
                if (LabelCount is 1)
                {
                    var status = PrintLabel(labels.First());
                    HandlePrinterStatus(status);
                    return;

                }

                var modalParameters = new ModalParameters();
                modalParameters.Add("CancellationTokenSource", source);
                modalReference = _modalService?.Show<PrintLabelModal>(null, modalParameters, new ModalOptions()
                {
                    HideHeader = true,
                    DisableBackgroundCancel = true
                });
                NotifyStateChanged();

                // Each label is retried while the printer answers RemoveLabel; a label answered
                // first with RemoveLabel and then Normal costs two PrintLabel calls and adds one
                // to PrintedCount.
                Func<PrinterStatus> action = () =>
                {
                    foreach (var label in labels)
                    {
                        var status = PrinterStatus.RemoveLabel;

                        // Only a label still waiting to be taken is sent again; end of roll and
                        // errors end the print and are reported.
                        while (status is PrinterStatus.RemoveLabel && !source.IsCancellationRequested)
                        {
                            status = PrintLabel(label);
                        }

                        // The progress modal is closed before HandlePrinterStatus opens its own
                        // modal for the returned status.
                        if (status is PrinterStatus.EndOfRoll or PrinterStatus.Error)
                        {
                            modalReference?.Close();
                            return status;
                        }

                        // Any other status that left the retry loop, such as RemoveLabel after
                        // cancellation, is not counted.
                        if (status is PrinterStatus.Normal)
                        {
                            PrintedCount++;
                        }

                        // If cancellation was already requested when a label comes up, the retry
                        // loop never runs, status stays RemoveLabel, nothing is sent and this
                        // check returns Cancelled.
                        if (source.IsCancellationRequested)
                        {
                            modalReference?.Close();
                            return PrinterStatus.Cancelled;
                        }

                        NotifyStateChanged();
                    }

                    // Reached only when every label left its loop without EndOfRoll, Error or
                    // cancellation; an empty list also ends here.
                    return PrinterStatus.Normal;
                };


                // StartNew runs the synchronous USB loop off the calling thread; the awaited
                // result is the status returned by the delegate.
                var result = await Task.Factory.StartNew(action);
                HandlePrinterStatus(result);
            }

            catch (Exception e)
            {
                // Exceptions from either path, including those thrown inside the delegate and
                // rethrown by await, are only logged and no modal is shown.
                _logger.LogError(e, "Something wrong when print multiple labels to Mettler label printer");
            }

            // Shared by the single-label and batch paths: EndOfRoll opens EndRolModal, any other
            // non-Normal status (Error, Cancelled, or RemoveLabel from a single-label print) opens
            // PrinterStatusAlert with that status, and Normal shows nothing. It overwrites the
            // captured modalReference.
            void HandlePrinterStatus(PrinterStatus status)
            {
                if (status == PrinterStatus.EndOfRoll)
                {
                    var endRolParameters = new ModalParameters();
                    modalReference = _modalService?.Show<EndRolModal>(null, endRolParameters, new ModalOptions()
                    {
                        HideHeader = true,
                        DisableBackgroundCancel = true
                    });
                    NotifyStateChanged();
                    return;
                }

                if (status is not PrinterStatus.Normal)
                {
                    var statusParameters = new ModalParameters();
                    statusParameters.Add("PrinterStatus", status);
                    modalReference = _modalService?.Show<PrinterStatusAlert>(null, statusParameters, new ModalOptions()
                    {
                        UseCustomLayout = true,
                        HideHeader = true,
                        DisableBackgroundCancel = true
                    });
                    NotifyStateChanged();
                }
            }
        }

        /// <summary>
        /// Plain getters over the same values as the LabelCount and PrintedCount properties.
        /// </summary>
        public int GetLabelCount()
        {
            return LabelCount;
        }

        public int GetPrintedCount()
        {
            return PrintedCount;
        }

        /// <summary>
        /// Returns Normal both after a successful print and when the outer catch handles a failure.
        /// It returns Error when a transfer fails inside the inner try, and otherwise whatever
        /// GetPrinterStatus reads from the last reply.
        /// </summary>
        public PrinterStatus PrintLabel(Image label)
        {


            try
            {
                using (var usbDevicePrinter = _usbDeviceFactory.OpenUsbDevice())
                {
                    // The rotation and flip are applied to a clone, so the caller's image stays
                    // unchanged for the simulator fallback and for later retries of the same
                    // label.
                    using (var clonedLabel = label.Clone(ctx =>
                           {
                               ctx.RotateFlip(RotateMode.Rotate180, FlipMode.Horizontal);
                           }))
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Encoded as binary 1-bit black-and-white PBM, one bit per pixel.
                        clonedLabel.Save(stream, new SixLabors.ImageSharp.Formats.Pbm.PbmEncoder()
                        {
                            ColorType = SixLabors.ImageSharp.Formats.Pbm.PbmColorType.BlackAndWhite,
                            ComponentType = SixLabors.ImageSharp.Formats.Pbm.PbmComponentType.Bit,
                            Encoding = SixLabors.ImageSharp.Formats.Pbm.PbmEncoding.Binary
                        });

                        // The first 11 bytes of the encoded stream are dropped and the remainder
                        // is passed to PrinterUtils.Split with 4000; each resulting part later
                        // goes out as one bulk write.
                        var command = PrinterUtils.Split(stream.ToArray()[11..], 4000);

                        // Both endpoints use Ep02: the bulk writer sends commands and the reader
                        // collects a reply after each write.
                        UsbEndpointWriter print = usbDevicePrinter.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
                        UsbEndpointReader printReader = usbDevicePrinter.OpenEndpointReader(ReadEndpointID.Ep02);

                        try
                        {
                            int timeOut = 150;
                            int transferredPrinter;
                            byte[] printerBuff = new byte[1024];

                            // Every write here is followed by a read into the same 1024-byte
                            // buffer with a 150 ms timeout; only the image chunk writes below have
                            // their error code checked.
                            print.Write(new byte[] { 1, 27, 100 }, timeOut, out transferredPrinter);
                            printReader.Read(printerBuff, timeOut, out transferredPrinter);

                            print.Write(new byte[] { 2, 27, 90 }, timeOut, out transferredPrinter);
                            printReader.Read(printerBuff, timeOut, out transferredPrinter);


                            print.Write(new byte[] { 3, 27, 190 }, timeOut, out transferredPrinter);
                            printReader.Read(printerBuff, timeOut, out transferredPrinter);

                            // The height is sent as three ASCII digits by adding 48 to each
                            // decimal digit: a height of 75 gives "075" and bytes 48, 55, 53. A
                            // height of 1000 or more yields four digits and only the first three
                            // are sent, so 1200 goes out as 120.
                            var digits = label.Height.ToString("000").Select(digit => int.Parse(digit.ToString())).ToArray();
                            int labelHeightPart1 = 48 + digits[0];
                            int labelHeightPart2 = 48 + digits[1];
                            int labelHeightPart3 = 48 + digits[2];

                            print.Write(new byte[] { 4, 27, 87, 52, 51, 50, 48, (byte)labelHeightPart1, (byte)labelHeightPart2, (byte)labelHeightPart3 }, timeOut, out transferredPrinter);
                            printReader.Read(printerBuff, timeOut, out transferredPrinter);


                            // Chunks are sent in order; a Device_Busy result stops the whole label
                            // through the exception below, and other error codes do not stop the
                            // loop.
                            foreach (var commandPart in command)
                            {
                                var errorCode = print.Write(commandPart, timeOut, out transferredPrinter);
                                printReader.Read(printerBuff, timeOut, out transferredPrinter);

                                if (errorCode is ErrorCode.Device_Busy)
                                {
                                    print.Reset();
                                    // The chunk did not go out; sending the rest would print a corrupted label
                                    throw new IOException("Label printer busy, a part of the label was not sent");
                                }
                            }



                            // The status comes from whatever the last read left in printerBuff,
                            // normally the reply to the final chunk, or to the height command when
                            // there were no chunks; a read that fills nothing leaves the earlier
                            // reply in place.
                            var status = GetPrinterStatus(printerBuff);
                            // On a non-Normal status the endpoints are released and the device is
                            // closed before returning, with no beep.
                            if (status is not PrinterStatus.Normal)
                            {
                                print.Reset();
                                print.Abort();
                                print.Dispose();

                                printReader.Reset();
                                printReader.Abort();
                                printReader.Dispose();

                                usbDevicePrinter.Close();

                                return status;
                            }

                            print.Reset();
                            print.Abort();
                            print.Dispose();

                            printReader.Reset();
                            printReader.Abort();
                            printReader.Dispose();

                            // Only a Normal status reaches this beep and return.
                            BeepService.SuccessBeep();
                            return status;
                        }
                        catch (Exception exc)
                        {
                            // Reached by the Device_Busy exception and any other failure after the
                            // endpoints were opened; returning Error here keeps the outer catch,
                            // and with it the simulator modal, from running.
                            print.Reset();
                            print.Abort();
                            print.Dispose();

                            printReader.Reset();
                            printReader.Abort();
                            printReader.Dispose();

                            usbDevicePrinter.Close();

                            BeepService.ErrorBeep();
                            Console.WriteLine(exc.StackTrace);
                            _logger.LogError(exc, "An error occurent when print a label");
                            return PrinterStatus.Error;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception not handled inside, such as the one OpenUsbDevice throws when no
                // printer is found, shows the label as a base64 PNG in LabelPrinterSimulatorModal
                // and reports Normal, so a batch counts the label as printed.
                string imageString = label.ToBase64String(PngFormat.Instance);
                var simulatorParameters = new ModalParameters();
                simulatorParameters.Add("ImageString", imageString);
                _modalService?.Show<LabelPrinterSimulatorModal>(null, simulatorParameters, new ModalOptions()
                {
                    HideHeader = true,
                    DisableBackgroundCancel = true
                });
                NotifyStateChanged();
                return PrinterStatus.Normal;
            }
        }


        /// <summary>
        /// Reports Normal without touching the device or any stored label.
        /// </summary>
        public PrinterStatus RePrintLabel()
        {
            return PrinterStatus.Normal;
        }


        /// <summary>
        /// Sends one fixed command with a 500 ms timeout and does not inspect the reply; a single
        /// 500 ms tone marks success and two 300 ms tones mark failure.
        /// </summary>
        public PrinterStatus FeedLabel()
        {
            using (var usbDevicePrinter = _usbDeviceFactory.OpenUsbDevice())
            {
                try
                {
                    usbDevicePrinter.Open();


                    IUsbDevice wholeUsbDevice = usbDevicePrinter as IUsbDevice;
                    if (!ReferenceEquals(wholeUsbDevice, null))
                    {
                        wholeUsbDevice.SetConfiguration(1);
                        wholeUsbDevice.ClaimInterface(0);
                    }

                    int transferredPrinter;
                    byte[] printerBuff = new byte[1024];
                    int timeOut = 500;
                    var printer = usbDevicePrinter.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
                    UsbEndpointReader printReader = usbDevicePrinter.OpenEndpointReader(ReadEndpointID.Ep02);


                    printer.Write(new byte[] { 1, 27, 83 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);
                    Console.Beep(3000, 500);
                    return PrinterStatus.Normal;
                }
                catch (Exception e)
                {
                    // Only the exception message goes to the console; nothing is logged through
                    // _logger here.
                    usbDevicePrinter.Close();
                    Console.WriteLine(e.Message);
                    Console.Beep(3000, 300);
                    Console.Beep(3000, 300);
                    return PrinterStatus.Error;
                }
            }
        }

        /// <summary>
        /// Sends eleven fixed commands in order, each starting with a counter byte and followed by
        /// a read whose reply is not inspected, so the result is Normal whenever no exception is
        /// thrown.
        /// </summary>
        public PrinterStatus CalibratePrinter()
        {
            using (var usbDevicePrinter = _usbDeviceFactory.OpenUsbDevice())
            {
                try
                {
                    usbDevicePrinter.Open();

                    IUsbDevice wholeUsbDevice = usbDevicePrinter as IUsbDevice;
                    if (!ReferenceEquals(wholeUsbDevice, null))
                    {
                        wholeUsbDevice.SetConfiguration(1);
                        wholeUsbDevice.ClaimInterface(0);
                    }


                    int transferredPrinter;
                    byte[] printerBuff = new byte[1024];
                    int timeOut = 500;
                    var printer = usbDevicePrinter.OpenEndpointWriter(WriteEndpointID.Ep02, EndpointType.Bulk);
                    UsbEndpointReader printReader = usbDevicePrinter.OpenEndpointReader(ReadEndpointID.Ep02);


                    // Calibrate Sequence
                    printer.Write(new byte[] { 0x1, 27, 65, 49 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x2, 27, 159 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x3, 0x1b, 0x78, 0x33, 0x30, 0x30, 0x30, 0x30, 0x30 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x4, 0x1b, 0x78, 0x35, 0x30, 0x30, 0x30, 0x30, 0x30 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x5, 0x1b, 0x78, 0x35, 0x30, 0x30, 0x30, 0x30, 0x30 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x6, 0x1b, 90 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x7, 27, 123 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x8, 0x1b, 90 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x9, 0x1b, 83 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x10, 0x1b, 90 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    printer.Write(new byte[] { 0x11, 0x1b, 65, 49 }, timeOut, out transferredPrinter);
                    printReader.Read(printerBuff, timeOut, out transferredPrinter);

                    // Endpoints are reset, aborted and disposed only on this success path.
                    printer.Reset();
                    printer.Abort();
                    printer.Dispose();
                    printReader.Reset();
                    printReader.Abort();
                    printReader.Dispose();
                    return PrinterStatus.Normal;
                }
                catch (Exception exc)
                {
                    // Failures are logged and reported as Error without a beep.
                    _logger.LogError(exc, "An error occurent when calibrate printer");
                    return PrinterStatus.Error;
                }
            }
        }
    }
}
