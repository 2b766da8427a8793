/*
 * Three severity levels in order Info, Warning, Error, valued 0, 1, 2.
 */
namespace Minoza.Scale.Shared
{
    public enum LoadcellLogLevel
    {
        Info,
        Warning,
        Error
    }
}
