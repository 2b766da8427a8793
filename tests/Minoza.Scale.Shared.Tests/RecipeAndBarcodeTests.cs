using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Butcher.Recipe;
using Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

namespace Minoza.Scale.Shared.Tests;

public class RecipeAndBarcodeTests
{
    [Fact]
    public void Weigh_steps_under_every_name_scale_with_the_batch_and_time_steps_do_not()
    {
        RecipeStep[] steps =
        [
            new() { StepType = StepType.Weigh, Unit = RecipeUnit.Kilogram, Quantity = 10 },
            new() { StepType = StepType.Weight, Unit = RecipeUnit.Gram, Quantity = 200 },
            new() { StepType = StepType.ReWeigh, Unit = RecipeUnit.Percent, Quantity = 1.5m },
            new() { StepType = StepType.Wait, Unit = RecipeUnit.Hour, Quantity = 2 },
        ];

        var baseKg = RecipeCalculator.BaseBatchKg(steps);

        Assert.Equal(10.2m, baseKg);
        Assert.Equal([true, true, true, false], steps.Select(i => RecipeCalculator.IsWeightStep(i.StepType)));
        Assert.Equal([20m, 0.4m, 0.306m], steps[..3].Select(i => RecipeCalculator.TargetKg(i, 20.4m, baseKg)));
        Assert.Equal(TimeSpan.FromHours(2), RecipeCalculator.Duration(steps[3]));

        // A percentage step keeps out of the base batch whatever unit it is written in.
        steps[2].Unit = RecipeUnit.Kilogram;
        Assert.Equal(10.2m, RecipeCalculator.BaseBatchKg(steps));
    }

    [Fact]
    public void A_carcass_barcode_gives_date_animal_farmer_and_warm_weight_in_grams()
    {
        Assert.True(AnimalBarcode.TryParse("250314042017315429", out var code));
        Assert.Equal(new AnimalBarcode(new DateTime(2025, 3, 14), 42, 17, 315420m), code);

        Assert.False(AnimalBarcode.TryParse("25031404201731542", out _));
        Assert.False(AnimalBarcode.TryParse("251314042017315429", out _));
    }
}
