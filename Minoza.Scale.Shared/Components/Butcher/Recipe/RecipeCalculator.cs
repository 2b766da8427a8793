/*
 * Holds the arithmetic of a production run: it scales recipe steps to a batch weight, converts
 * units to kilograms and turns time steps into spans. It also checks a weighing against a
 * tolerance band and formats weights and durations for display.
 */
namespace Minoza.Scale.Shared.Components.Butcher.Recipe;

public static class RecipeCalculator
{
    public const decimal DefaultTolerancePercentage = 2M;

    public const decimal MinimumToleranceKg = 0.005M;

    public static bool IsWeightStep(Data.StepType type) =>
        type is Data.StepType.Weight or Data.StepType.Percentage;

    /// <summary>
    /// The base (unscaled) weight of a production: sum of all weight-based step quantities in kg.
    /// Percentage steps and steps measured in percent are excluded, as their quantity is relative to the batch.
    /// </summary>
    public static decimal BaseBatchKg(IEnumerable<Data.RecipeStep> steps)
    {
        return steps
            .Where(s => s.StepType == Data.StepType.Weight && s.Unit != Data.RecipeUnit.Percent)
            .Sum(s => ToKg(s.Quantity, s.Unit));
    }

    /// <summary>
    /// The target weight (in kg) for a single step, given the batch weight provided.
    /// </summary>
    public static decimal TargetKg(Data.RecipeStep step, decimal batchKg, decimal baseBatchKg)
    {
        // Percentage quantities ignore the base batch: 1.5 % of a 20.4 kg batch is 20.4 * 1.5 /
        // 100 = 0.306 kg, rounded to three decimals, which is whole grams.
        if (step.Unit == Data.RecipeUnit.Percent || step.StepType == Data.StepType.Percentage)
        {
            return System.Math.Round((batchKg * step.Quantity) / 100m, 3);
        }

        var targetKg = ToKg(step.Quantity, step.Unit);

        // Avoids dividing by zero when the recipe has no absolute weight steps; the unscaled
        // quantity in kg is returned instead.
        if (baseBatchKg <= 0)
        {
            return targetKg;
        }

        // Scales by batch / base. With 10 kg meat and 200 g salt the base is 10.2 kg, so for a
        // 20.4 kg batch the salt becomes 0.2 * 20.4 / 10.2 = 0.4 kg.
        return System.Math.Round((targetKg * batchKg) / baseBatchKg, 3);
    }

    /// <summary>
    /// Only the Hour unit is read as hours; every other unit is read as minutes.
    /// </summary>
    public static TimeSpan Duration(Data.RecipeStep step) =>
        step.Unit == Data.RecipeUnit.Hour
            ? TimeSpan.FromHours((double)step.Quantity)
            : TimeSpan.FromMinutes((double)step.Quantity);

    /// <summary>
    /// Converts a gram/milligram quantity to kilograms; other units are taken as kilograms.
    /// </summary>
    public static decimal ToKg(decimal quantity, Data.RecipeUnit unit) =>
        unit switch
        {
            Data.RecipeUnit.Gram => quantity / 1_000m,
            Data.RecipeUnit.Milligram => quantity / 1_000_000m,
            _ => quantity,
        };

    /// <summary>
    /// The band is a percentage of the target, 2 % when none is given, but never below 5 g. A 0.4
    /// kg target gets 0.008 kg, while a 0.1 kg target gets 0.005 kg instead of 0.002.
    /// </summary>
    public static decimal ToleranceKg(decimal targetKg, decimal? tolerancePercentage) =>
        System.Math.Max(
            targetKg * (tolerancePercentage ?? DefaultTolerancePercentage) / 100M,
            MinimumToleranceKg
        );

    public static WeighResult Check(
        decimal weighedKg,
        decimal targetKg,
        decimal? tolerancePercentage
    )
    {
        // Both band edges count as Ok. With a 0.4 kg target and a 0.008 kg band, 0.39 kg is Under
        // and 0.392 kg is Ok.
        var tolerance = ToleranceKg(targetKg, tolerancePercentage);

        if (weighedKg < targetKg - tolerance)
        {
            return WeighResult.Under;
        }

        if (weighedKg > targetKg + tolerance)
        {
            return WeighResult.Over;
        }

        return WeighResult.Ok;
    }

    /// <summary>
    /// Below 1 kg, of either sign, the weight shows as whole grams, so 0.4 gives "400 g"; otherwise
    /// it shows three decimals in kg. Separators follow the current culture.
    /// </summary>
    public static string FormatWeight(decimal kg) =>
        System.Math.Abs(kg) < 1 ? $"{kg * 1000:0} g" : $"{kg:0.000} kg";

    /// <summary>
    /// Seconds are dropped once the span reaches an hour, and under an hour the minutes are always
    /// shown: 90 minutes gives "1 uur 30 min" and 45 seconds gives "0 min 45 sec".
    /// </summary>
    public static string FormatDuration(TimeSpan time) =>
        time.TotalHours >= 1
            ? time.Minutes != 0 ? $"{(int)time.TotalHours} uur {time.Minutes} min" : $"{(int)time.TotalHours} uur"
            : time.Seconds != 0 ? $"{(int)time.TotalMinutes} min {time.Seconds} sec" : $"{(int)time.TotalMinutes} min";
}
