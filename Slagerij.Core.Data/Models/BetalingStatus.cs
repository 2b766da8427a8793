/*
 * Payment states numbered 0 to 6 in order, so Open is the default.
 */
namespace Slagerij.Core.Data.Models
{
    public enum BetalingStatus
    {
        Open,
        Canceld,
        Pending,
        Authorized,
        Expired,
        Failed,
        Paid
    }
}
