/*
 * Printer contract. Feeding, printing, reprinting and calibrating each return a PrinterStatus, two
 * counters report labels, a label list prints asynchronously, and OnChange signals state changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Minoza.Scale.Shared.Utils;
using SixLabors.ImageSharp;

namespace Minoza.Scale.Shared
{
    public interface IPrinterService
    {
        PrinterUtils.PrinterStatus FeedLabel();

        PrinterUtils.PrinterStatus PrintLabel(Image label);

        PrinterUtils.PrinterStatus RePrintLabel();

        PrinterUtils.PrinterStatus CalibratePrinter();

        int GetLabelCount();
        int GetPrintedCount();

        Task PrintLabelListAsync(List<Image> labels);

        public event Action OnChange;
    }
}
