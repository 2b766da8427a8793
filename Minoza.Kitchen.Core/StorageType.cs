namespace Minoza.Kitchen.Core;

/// <summary>
/// How a batch is kept. The value order is the sort order on screen and
/// the number the server carries.
/// </summary>
public enum StorageType
{
    Chilled,
    Frozen,
    Ambient,
    Thawed,
    HotHolding,
}
