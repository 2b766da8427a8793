/*
 * Checks the kitchen rules that need no hardware: recipe scaling with rounding per unit, the
 * weighing tolerance, use-by dates and their texts, and the Dutch names for allergens, storage and
 * quantities. Each assertion pins a worked value, so a changed rounding or tolerance rule shows up
 * here.
 */
using Minoza.Kitchen.Core;

namespace Minoza.Kitchen.Core.Tests;

public class KitchenRulesTests
{
    [Fact]
    public void Scaling_rounds_per_unit_and_needs_a_yield()
    {
        // The factor is the new yield over the recipe yield: 10 / 4 = 2.5.
        var factor = RecipeScaler.FactorForYield(4, 10);

        Assert.Equal(2.5m, factor);
        // 101 g × 2.5 = 252.5 is kept as 253, so grams round to whole units with the half going
        // up; 1.3 tbsp × 2.5 = 3.25 becomes 3.5, so tablespoons go to halves.
        Assert.Equal(253m, RecipeScaler.Scale(101, QuantityUnit.Gram, factor));
        Assert.Equal(3.5m, RecipeScaler.Scale(1.3m, QuantityUnit.Tablespoon, factor));
        // A yield of 3 cut to 1 gives a factor of one third, and one piece becomes 0.3, so pieces
        // keep one decimal.
        Assert.Equal(0.3m, RecipeScaler.Scale(1, QuantityUnit.Piece, RecipeScaler.FactorForYield(3, 1)));
        Assert.Throws<ArgumentOutOfRangeException>(() => RecipeScaler.FactorForYield(0, 10));
    }

    [Fact]
    public void Weighing_is_on_target_within_two_percent_or_two_grams()
    {
        // For 500 g the band is ±10 g, since 2 % is more than 2 g: 489 is 11 short, 510 is the
        // upper edge and 511 is over.
        Assert.Equal(WeighProgress.TooLittle, RecipeScaler.Progress(500, 489));
        Assert.Equal(WeighProgress.OnTarget, RecipeScaler.Progress(500, 510));
        Assert.Equal(WeighProgress.TooMuch, RecipeScaler.Progress(500, 511));
        // For 50 g, 2 % is only 1 g, so the 2 g floor sets the band: 52 passes and 53 is over.
        Assert.Equal(WeighProgress.OnTarget, RecipeScaler.Progress(50, 52));
        Assert.Equal(WeighProgress.TooMuch, RecipeScaler.Progress(50, 53));
    }

    [Fact]
    public void Shelf_life_in_days_lasts_the_whole_last_day()
    {
        var prepared = new DateTime(2026, 4, 27, 10, 15, 0);

        var days = ShelfLife.CalculateUseBy(prepared, 1, ShelfLifeUnit.Days);
        var hours = ShelfLife.CalculateUseBy(prepared, 12, ShelfLifeUnit.Hours);

        // A count in days ends at 23:59 of the last day, while hours are added exactly: 10:15 plus
        // 12 hours is 22:15 the same day.
        Assert.Equal(new DateTime(2026, 4, 28, 23, 59, 0), days);
        Assert.Equal("di 28-04", ShelfLife.FormatUseBy(days, ShelfLifeUnit.Days));
        Assert.Equal("ma 27-04 22:15", ShelfLife.FormatUseBy(hours, ShelfLifeUnit.Hours));
        Assert.Equal("2 dagen", ShelfLife.Describe(2, ShelfLifeUnit.Days));
        Assert.Equal("1 uur", ShelfLife.Describe(1, ShelfLifeUnit.Hours));
    }

    [Fact]
    public void Allergen_storage_and_quantity_texts_are_Dutch()
    {
        // The list comes out in a fixed order, not in the order the flags were combined.
        Assert.Equal("Gluten, Melk, Selderij", (Allergens.Celery | Allergens.Milk | Allergens.Gluten).ToDutchList());
        Assert.Equal(14, AllergenInfo.All.Count);
        Assert.Equal("Bewaren bij -18 °C", StorageType.Frozen.LabelText());
        Assert.Equal("Koeling", StorageType.Chilled.DutchName());
        Assert.Equal("1,25 kg", QuantityUnitInfo.Format(1250, QuantityUnit.Gram));
        Assert.Equal("2 el", QuantityUnitInfo.Format(2, QuantityUnit.Tablespoon));
    }
}
