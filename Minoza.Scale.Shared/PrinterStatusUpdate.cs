/*
 * A plain data holder with a done flag and two label counts, and no behavior.
 */
namespace Minoza.Scale.Shared;

public class PrinterStatusUpdate
{
    public bool IsDone { get; set; }
    public int LabelCount { get; set; }
    public int PrintedCount { get; set; }
}
