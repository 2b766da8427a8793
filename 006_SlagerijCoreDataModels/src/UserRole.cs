namespace Slagerij.Core.Data.Models
{
    public enum UserRole
    {
        Default = 0,
        Admin = 1,
        SuperAdmin = 2
    }
}
