/*
 * Parses an 18-character fixed-width animal barcode into slaughter date, animal number, farmer id
 * and warm weight, returning false on any malformed field.
 */
using System.Globalization;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public record AnimalBarcode(DateTime SlaughterDate, int AnimalNumber, int FarmerExternalId, decimal WarmWeightGrams)
{
  public const int Length = 18;

  public static bool TryParse(string barcode, out AnimalBarcode result)
  {
    result = null;

    if (barcode == null || barcode.Length != Length)
      return false;

    if (!DateTime.TryParseExact(barcode[..6], "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None,
          out var slaughterDate))
      return false;

    if (!int.TryParse(barcode.AsSpan(6, 3), out var animalNumber))
      return false;

    if (!int.TryParse(barcode.AsSpan(9, 3), out var farmerExternalId))
      return false;

    // Characters 12–16 hold the weight in tens of grams, so "01234" becomes 12340 grams; character
    // 17 is never read.
    if (!int.TryParse(barcode.AsSpan(12, 5), out var weightTens))
      return false;

    result = new AnimalBarcode(slaughterDate, animalNumber, farmerExternalId, weightTens * 10m);
    return true;
  }
}
