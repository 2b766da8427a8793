using SQLite;

namespace Minoza.Scale.Data;

public class Product
{
    /// <summary>The back-office id; set by the sync, so no AutoIncrement.</summary>
    [PrimaryKey]
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public int DepartmentId { get; set; }
    public bool IsActive { get; set; }
    public int ProductGroupId { get; set; }

    [Ignore]
    public ProductGroup? ProductGroup { get; set; }

    public int PluCode { get; set; }
    public int? LabelId { get; set; }
    public Unit Unit { get; set; }
    public int DaysOfExpiration { get; set; }
    public string? Allergens { get; set; }
    public string? AllergensTracks { get; set; }
    public string? Ingredients { get; set; }
    public int? ParentProductId { get; set; }
    public string? ImagePath { get; set; }

    /// <summary>
    /// The in-store EAN (12 digits, the check digit is added by the barcode writer): 22 + PLU + price in cents for
    /// products sold per piece, else 25 + PLU + weight in grams.
    /// </summary>
    /// <param name="quantity">number of pieces on the label; the price is already the total price</param>
    public string GetEAN(decimal price, decimal weight, int quantity)
    {
        if (Unit == Unit.Piece)
        {
            return string.Format("22{0:0000}{1}", PluCode, (price * 100).ToString("000000"));
        }

        return string.Format("25{0:0000}{1}", PluCode, (weight * 1000).ToString("000000"));
    }
}
