/*
 * Five alert categories, numbered 0 to 4 in the order declared.
 */
namespace Slagerij.Core.Data.Models
{
    public enum AlertType
    {
        Invoice,
        Mail,
        Payment,
        Animal,
        Other
    }
}
