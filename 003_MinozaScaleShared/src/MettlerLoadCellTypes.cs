namespace Minoza.Scale.Shared
{
    public enum LoadcellStatus
    {
        Stable,
        Unstable,
        Underloaded,
        Overloaded
    }

    public enum LoadcellLogLevel
    {
        Info,
        Warning,
        Error
    }

    public enum DrarevexLoadcellState
    {
        Stabel,
        Unstable,
        Underloaded,
        Overloaded
    }
}
