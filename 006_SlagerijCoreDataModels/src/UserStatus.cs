namespace Slagerij.Core.Data.Models
{
    public enum UserStatus
    {
        New,
        Active,
        Inactive
    }
}
