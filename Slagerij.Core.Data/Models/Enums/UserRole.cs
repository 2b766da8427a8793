/*
 * Explicit values 0, 1 and 2 keep each role's number fixed if the members are reordered.
 */
namespace Slagerij.Core.Data.Models.Enums
{
    public enum UserRole
    {
        Default = 0,
        Admin = 1,
        SuperAdmin = 2
    }
}
