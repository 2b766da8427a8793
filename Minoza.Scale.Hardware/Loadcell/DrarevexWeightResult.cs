/*
 * Carries one raw Drarevex reading: integer weight and tare, plus unit and state.
 */
namespace Minoza.Scale.Hardware.Loadcell;

public class DrarevexWeightResult
{
    public int Weight { get; set; }
    public int Tare { get; set; }
    public string? Unit { get; set; }
    public DrarevexLoadcellState State { get; set; }
}
