/*
 * The latest scale reading, shared by reference; Weight is 1 and NettWeight 1000 until the first
 * parsed reply.
 */
using Minoza.Scale.Hardware.Loadcell;
namespace Minoza.Scale.Shared;

public class WeightData
{
    public decimal Weight { get; set; } = 1;

    public decimal NettWeight { get; set; } = 1000;

    public decimal Tarra { get; set; }

    public string? WeightString { get; set; }

    public LoadcellStatus LoadcellStatus { get; set; }
}
