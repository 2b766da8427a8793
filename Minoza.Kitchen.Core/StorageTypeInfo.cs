namespace Minoza.Kitchen.Core;

/// <summary>
/// Dutch kitchen names for labels and screens, next to the plain enum.
/// </summary>
public static class StorageTypeInfo
{
    public static string DutchName(this StorageType storage) => storage switch
    {
        StorageType.Chilled    => "Koeling",
        StorageType.Frozen     => "Vriezer",
        StorageType.Ambient    => "Kamertemperatuur",
        StorageType.Thawed     => "Ontdooid",
        StorageType.HotHolding => "Warmhouden",
        _                      => storage.ToString(),
    };

    /// <summary>The handling hint printed on the label.</summary>
    public static string LabelText(this StorageType storage) => storage switch
    {
        StorageType.Chilled    => "Gekoeld bewaren 0-7 °C",
        StorageType.Frozen     => "Bewaren bij -18 °C",
        StorageType.Ambient    => "Droog en koel bewaren",
        StorageType.Thawed     => "Ontdooid, gekoeld bewaren 0-7 °C",
        StorageType.HotHolding => "Warmhouden boven 60 °C",
        _                      => string.Empty,
    };
}
