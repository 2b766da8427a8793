namespace Minoza.Kitchen.Core.Labels;

/// <summary>
/// Everything a product sticker (label) must show, gathered from the
/// product, the batch, the responsible employee and the business settings.
/// </summary>
public class LabelContent
{
    /// <summary>Product name as printed on the label.</summary>
    public string ProductName { get; set; } = string.Empty;

    public DateTime PreparedAt { get; set; }

    public DateTime UseBy { get; set; }

    /// <summary>Unit of the shelf life, for formatting the use-by date.</summary>
    public ShelfLifeUnit ShelfLifeUnit { get; set; } = ShelfLifeUnit.Days;

    public StorageType Storage { get; set; }

    /// <summary>Net weight; null when the batch recorded none.</summary>
    public decimal? WeightKg { get; set; }

    /// <summary>Initials of the responsible employee.</summary>
    public string? EmployeeInitials { get; set; }

    /// <summary>Batch code, e.g. "600000".</summary>
    public string BatchCode { get; set; } = string.Empty;

    /// <summary>Allergen groups the product contains.</summary>
    public Allergens Allergens { get; set; }

    /// <summary>Cross-contamination ("Kan sporen bevatten van ...").</summary>
    public Allergens MayContain { get; set; }

    /// <summary>Name of the business printed on the sticker.</summary>
    public string BusinessName { get; set; } = string.Empty;

    /// <summary>Optional bottom line of the sticker.</summary>
    public string? Footer { get; set; }
}
