/*
 * Holds one flag that turns the loadcell simulator on or off.
 */
namespace Minoza.Scale.Shared;

public class LoadcellSimulatorOptions
{
    public bool Enabled { get; set; }
}
