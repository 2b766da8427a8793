namespace Minoza.Kitchen.Core;

/// <summary>Unit of a shelf life: hours after preparation or whole days.</summary>
public enum ShelfLifeUnit
{
    Hours,
    Days,
}
