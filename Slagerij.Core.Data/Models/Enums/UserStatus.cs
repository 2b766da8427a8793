/*
 * User states; New is 0, so an unset field holds New.
 */
namespace Slagerij.Core.Data.Models.Enums
{
    public enum UserStatus
    {
        New,
        Active,
        Inactive
    }
}
