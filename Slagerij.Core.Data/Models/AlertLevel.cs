/*
 * Three alert severities; Info is value 0 and so the default.
 */
namespace Slagerij.Core.Data.Models
{
    public enum AlertLevel
    {
        Info,
        Warning,
        Error
    }
}
