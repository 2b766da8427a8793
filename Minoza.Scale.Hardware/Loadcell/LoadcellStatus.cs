/*
 * The state of a loadcell reading. The callers name the same states in several ways; those names are
 * aliases of one value.
 */
namespace Minoza.Scale.Hardware.Loadcell;

public enum LoadcellStatus
{
    Stable,
    Ok = Stable,
    OK = Stable,
    StableReading = Stable,

    Unstable,
    NotStable = Unstable,
    UnstableReading = Unstable,

    Underloaded,
    Underload = Underloaded,

    Overloaded,
    Overload = Overloaded,
}

public enum DrarevexLoadcellState
{
    Stabel,
    Unstable,
    Underloaded,
    Overloaded
}
