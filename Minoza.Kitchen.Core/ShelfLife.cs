using System.Globalization;

namespace Minoza.Kitchen.Core;

/// <summary>
/// Shelf life ("houdbaarheid") in hours or days after preparation; the
/// use-by date/time is calculated from the moment of preparation.
/// </summary>
public static class ShelfLife
{
    /// <summary>Dutch culture (nl-NL), used for screen and label output.</summary>
    public static CultureInfo Dutch { get; } = CultureInfo.GetCultureInfo("nl-NL");

    /// <summary>
    /// 'Sell by' semantics for whole days: a product prepared on
    /// 27-04-2026 with 1 day of shelf life is usable during the whole day
    /// 28-04-2026, so its use-by lands at 28-04 23:59. Hours count from
    /// the prepared-at moment.
    /// </summary>
    public static DateTime CalculateUseBy(DateTime preparedAt, int value, ShelfLifeUnit unit)
        => unit switch
        {
            ShelfLifeUnit.Hours => preparedAt.AddHours(value),
            ShelfLifeUnit.Days  => preparedAt.Date.AddDays(value + 1).AddMinutes(-1),
            _ => throw new ArgumentOutOfRangeException(nameof(unit)),
        };

    /// <summary>The label text that goes next to the date: "2 dagen", "12 uur".</summary>
    public static string Describe(int value, ShelfLifeUnit unit) => unit switch
    {
        ShelfLifeUnit.Hours => value == 1 ? "1 uur" : $"{value} uur",
        ShelfLifeUnit.Days  => value == 1 ? "1 dag" : $"{value} dagen",
        _ => string.Empty,
    };

    /// <summary>"ma 27-04 12:00", or "wo 29-04" for whole days.</summary>
    public static string FormatUseBy(DateTime useBy, ShelfLifeUnit unit)
        => unit == ShelfLifeUnit.Days
            ? useBy.ToString("ddd dd-MM", Dutch)
            : useBy.ToString("ddd dd-MM HH:mm", Dutch);
}
