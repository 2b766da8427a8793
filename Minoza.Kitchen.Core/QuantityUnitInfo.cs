namespace Minoza.Kitchen.Core;

/// <summary>
/// Kitchen notation for quantity units on labels, recipes and step
/// instructions.
/// </summary>
public static class QuantityUnitInfo
{
    /// <summary>The notation as the kitchen and tools show it.</summary>
    public static string Abbreviation(this QuantityUnit unit) => unit switch
    {
        QuantityUnit.Gram       => "g",
        QuantityUnit.Milliliter => "ml",
        QuantityUnit.Piece      => "st",
        QuantityUnit.Teaspoon   => "tl",
        QuantityUnit.Tablespoon => "el",
        _                       => string.Empty,
    };

    /// <summary>
    /// True for units that are weighed (gram, milliliter), which are shown
    /// in kilograms and liters once the amount reaches 1000. Pieces and
    /// spoons stay as counted.
    /// </summary>
    public static bool IsWeighable(this QuantityUnit unit) => unit is QuantityUnit.Gram or QuantityUnit.Milliliter;

    /// <param name="quantity">The amount to show, in the given unit.</param>
    public static string Format(decimal quantity, QuantityUnit unit)
    {
        if (!IsWeighable(unit))
        {
            return $"{quantity.ToString("0.#", ShelfLife.Dutch)} {Abbreviation(unit)}";
        }

        return quantity >= 1000
            ? $"{(quantity / 1000m).ToString("0.###", ShelfLife.Dutch)} {(unit == QuantityUnit.Gram ? "kg" : "l")}"
            : $"{quantity.ToString("0", ShelfLife.Dutch)} {Abbreviation(unit)}";
    }
}
