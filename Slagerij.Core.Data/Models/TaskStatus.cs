/*
 * Task states; InProgress is 0, the value a new field starts with.
 */
namespace Slagerij.Core.Data.Models
{
    public enum TaskStatus
    {
        InProgress,
        Done,
        Failed,
        Canceled
    }
}
