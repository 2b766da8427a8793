namespace Minoza.Kitchen.Core;

/// <summary>
/// Dutch naming and short codes for the 14 declarable allergen groups.
/// The English enum name is a developer anchor only; printed labels use
/// these strings.
/// </summary>
public static class AllergenInfo
{
    /// <summary>The 14 declarable groups, in declaration order.</summary>
    public static IReadOnlyList<Allergens> All { get; } =
        Enum.GetValues<Allergens>().Where(a => a != Allergens.None).ToArray();

    public static string DutchName(this Allergens allergen) => allergen switch
    {
        Allergens.Gluten      => "Gluten",
        Allergens.Crustaceans => "Schaaldieren",
        Allergens.Eggs        => "Eieren",
        Allergens.Fish        => "Vis",
        Allergens.Peanuts     => "Pinda's",
        Allergens.Soy         => "Soja",
        Allergens.Milk        => "Melk",
        Allergens.Nuts        => "Noten",
        Allergens.Celery      => "Selderij",
        Allergens.Mustard     => "Mosterd",
        Allergens.Sesame      => "Sesamzaad",
        Allergens.Sulphites   => "Sulfiet",
        Allergens.Lupin       => "Lupine",
        Allergens.Molluscs    => "Weekdieren",
        _                     => allergen.ToString(),
    };

    /// <summary>Short form as printed on labels (e.g. "GL", "NO", "PI").</summary>
    public static string ShortCode(this Allergens allergen) => allergen switch
    {
        Allergens.Gluten      => "GL",
        Allergens.Crustaceans => "SD",
        Allergens.Eggs        => "EI",
        Allergens.Fish        => "VI",
        Allergens.Peanuts     => "PI",
        Allergens.Soy         => "SO",
        Allergens.Milk        => "ME",
        Allergens.Nuts        => "NO",
        Allergens.Celery      => "SE",
        Allergens.Mustard     => "MO",
        Allergens.Sesame      => "SZ",
        Allergens.Sulphites   => "SU",
        Allergens.Lupin       => "LU",
        Allergens.Molluscs    => "WD",
        _                     => "?",
    };

    /// <summary>The individual groups contained in a flagged combination, in canonical order.</summary>
    public static IEnumerable<Allergens> Split(this Allergens allergens) =>
        All.Where(a => allergens.HasFlag(a));

    /// <summary>"Melk, Gluten" - the wording for the label.</summary>
    public static string ToDutchList(this Allergens allergens, string separator = ", ") =>
        string.Join(separator, allergens.Split().Select(DutchName));

    public static int Count(this Allergens allergens) => allergens.Split().Count();
}
