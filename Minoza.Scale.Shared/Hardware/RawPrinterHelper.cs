/*
 * Sends raw bytes (ESC/POS text) to a named receipt printer, bypassing the printer driver. On
 * Windows through the spooler (winspool.drv: OpenPrinter, StartDocPrinter with data type RAW,
 * WritePrinter); elsewhere through CUPS (`lp -d <name> -o raw`). Each character of the text is one
 * byte (Latin-1), so the ESC/POS control characters pass unchanged. Returns false when the printer
 * can't be reached.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Minoza.Scale.Shared.Hardware;

public static class RawPrinterHelper
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private class DocInfo
    {
        public string? DocName;
        public string? OutputFile;
        public string? DataType;
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr printer);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndDocPrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool StartPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

    public static bool SendStringToPrinter(string printerName, string text)
    {
        return SendBytesToPrinter(printerName, Encoding.Latin1.GetBytes(text));
    }

    public static bool SendBytesToPrinter(string printerName, byte[] bytes)
    {
        if (OperatingSystem.IsWindows())
        {
            if (!OpenPrinter(printerName, out var printer, IntPtr.Zero))
            {
                return false;
            }

            var written = 0;
            try
            {
                if (StartDocPrinter(printer, 1, new DocInfo { DocName = "Bon", DataType = "RAW" }))
                {
                    if (StartPagePrinter(printer))
                    {
                        WritePrinter(printer, bytes, bytes.Length, out written);
                        EndPagePrinter(printer);
                    }
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }
            return written == bytes.Length;
        }

        try
        {
            using var lp = Process.Start(new ProcessStartInfo("lp", new[] { "-d", printerName, "-o", "raw" })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            if (lp == null) return false;
            lp.StandardInput.BaseStream.Write(bytes);
            lp.StandardInput.Close();
            lp.WaitForExit();
            return lp.ExitCode == 0;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
