/*
 * Prints an image label, feeds or calibrates; each call returns a PrinterStatus.
 */
using SixLabors.ImageSharp;

namespace Minoza.Scale.Hardware.Printer;

public interface ILabelPrinter
{
    PrinterStatus Print(Image label);
    PrinterStatus Feed();
    PrinterStatus Calibrate();
}
