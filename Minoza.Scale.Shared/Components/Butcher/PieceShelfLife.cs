using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher;

/// <summary>
/// Shelf-life date of a stock piece, derived from the pieces it is made from
/// and the product's preset shelf life (<c>Products.Houdbaarheid</c>, in days).
/// </summary>
public static class PieceShelfLife
{
    /// <summary>
    /// The earliest of the source pieces' shelf-life dates and, when the product
    /// has a preset shelf life, today plus that number of days. null when neither exists.
    /// </summary>
    public static DateTime? For(Product product, params Voorraad[] sources) => For(product, (IEnumerable<Voorraad>)sources);

    public static DateTime? For(Product product, IEnumerable<Voorraad> sources)
    {
        var dates = sources.Where(i => i.Tht.HasValue).Select(i => i.Tht!.Value).ToList();

        if (product.Houdbaarheid > 0)
        {
            dates.Add(DateTime.Today.AddDays(product.Houdbaarheid));
        }

        return dates.Count > 0 ? dates.Min() : (DateTime?)null;
    }

    /// <summary>True when the piece's shelf-life date is already in the past.</summary>
    public static bool IsExpired(Voorraad piece) => piece.Tht is { } bestBefore && bestBefore.Date < DateTime.Today;
}
