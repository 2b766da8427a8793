/*
 * Implements the label printer without hardware: Print raises LabelPrinted with an Rgba32 copy of
 * the label, Feed and Calibrate do nothing, and every call returns Normal.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Minoza.Scale.Hardware.Printer;

public class SimulatorLabelPrinter : ILabelPrinter
{
    public event Action<Image>? LabelPrinted;

    public PrinterStatus Print(Image label)
    {
        // With no subscriber the copy is not made and the label is dropped.
        LabelPrinted?.Invoke(label.CloneAs<Rgba32>());
        return PrinterStatus.Normal;
    }

    public PrinterStatus Feed()
    {
        return PrinterStatus.Normal;
    }

    public PrinterStatus Calibrate()
    {
        return PrinterStatus.Normal;
    }
}
