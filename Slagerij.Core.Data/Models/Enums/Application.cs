/*
 * Application targets; All is the plain value 3, not a combinable flag.
 */
namespace Slagerij.Core.Data.Models.Enums
{
    public enum Application
    {
        Portal,
        Order,
        API,
        All
    }
}
