/*
 * Outcome of one background task row; Success is 0 and so the default.
 */
namespace Slagerij.Core.Data.Models
{
    public enum BackgroundTaskRowState
    {
        Success,
        Info,
        Error,
        Warn
    }

}
