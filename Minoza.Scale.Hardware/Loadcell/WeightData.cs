/*
 * Holds the latest reading, which the weight service overwrites on each poll; it starts out
 * Unstable, and IsStable is true only for Stable.
 */
namespace Minoza.Scale.Hardware.Loadcell;

public class WeightData
{
    public decimal Weight { get; set; }
    public decimal NettWeight { get; set; }
    public decimal Tarra { get; set; }
    public LoadcellStatus LoadcellStatus { get; set; } = LoadcellStatus.Unstable;
    public bool IsStable => LoadcellStatus == LoadcellStatus.Stable;
}
