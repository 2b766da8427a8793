namespace Minoza.Kitchen.Core;

/// <summary>
/// Scales an ingredient quantity to a wanted yield and checks weighed
/// amounts against their target.
/// </summary>
public static class RecipeScaler
{
    /// <summary>Factor that turns the recipe's yield into the wanted quantity.</summary>
    public static decimal FactorForYield(decimal recipeYield, decimal targetYield)
    {
        if (recipeYield <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(recipeYield),
                                                  "A recipe must yield more than 0");
        }
        return targetYield / recipeYield;
    }

    /// <summary>
    /// Scales and rounds a quantity per its unit: pieces to one decimal,
    /// spoons to halves, grams and milliliters to whole units.
    /// </summary>
    public static decimal Scale(decimal quantity, QuantityUnit unit, decimal factor)
    {
        decimal raw = quantity * factor;

        return unit switch
        {
            // Pieces are counted, so one decimal is plenty.
            QuantityUnit.Piece
                => Math.Round(raw, 1, MidpointRounding.AwayFromZero),

            // Spoons go by halves.
            QuantityUnit.Teaspoon or QuantityUnit.Tablespoon
                => Math.Round(raw * 2, 0, MidpointRounding.AwayFromZero) / 2,

            // Grams and milliliters round to whole units.
            _ => Math.Round(raw, 0, MidpointRounding.AwayFromZero),
        };
    }

    /// <summary>
    /// Tolerance around a weighing target: 2% with at least 2 g, so a tiny
    /// pinch still counts as "on target" despite scale granularity.
    /// </summary>
    public static decimal ToleranceGrams(decimal targetGrams)
        => Math.Max(2m, Math.Round(targetGrams * 0.02m, 0));

    /// <summary>Where a weighed amount stands against its target.</summary>
    public static WeighProgress Progress(decimal targetGrams, decimal weighedGrams)
    {
        decimal tolerance = ToleranceGrams(targetGrams);
        if (weighedGrams < targetGrams - tolerance)
        {
            return WeighProgress.TooLittle;
        }
        if (weighedGrams > targetGrams + tolerance)
        {
            return WeighProgress.TooMuch;
        }
        return WeighProgress.OnTarget;
    }
}

public enum WeighProgress
{
    TooLittle,
    OnTarget,
    TooMuch,
}
