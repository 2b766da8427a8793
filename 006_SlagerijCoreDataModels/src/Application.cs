namespace Slagerij.Core.Data.Models
{
    public enum Application
    {
        Portal,
        Order,
        API,
        All
    }
}
