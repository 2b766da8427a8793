namespace Minoza.Kitchen.Core.Contracts;

/// <summary>
/// The master data the kitchen-management server hands to a scale
/// (<c>GET api/scale/catalog</c>), kept offline by the scale.
/// </summary>
public class KitchenCatalog
{
    /// <summary>When the server made this catalog; <see cref="DateTime.MinValue"/> means none yet.</summary>
    public DateTime GeneratedAt { get; set; }

    public string BusinessName { get; set; } = string.Empty;

    /// <summary>Optional bottom line of the label.</summary>
    public string? LabelFooter { get; set; }

    /// <summary>Product categories in the order the kitchen wants them.</summary>
    public List<string> Categories { get; set; } = new();

    public List<ProductDto> Products { get; set; } = new();

    public List<RecipeDto> Recipes { get; set; } = new();

    public List<EmployeeDto> Employees { get; set; } = new();

    /// <summary>Batches of this kitchen that are not used up or discarded yet.</summary>
    public List<BatchDto> OpenBatches { get; set; } = new();
}

public class ProductDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Note { get; set; }

    public string? Category { get; set; }

    public Allergens Allergens { get; set; }

    /// <summary>Cross-contamination ("Kan sporen bevatten van ...").</summary>
    public Allergens MayContain { get; set; }

    /// <summary>The shelf life per way of storing.</summary>
    public List<ShelfLifeDto> ShelfLives { get; set; } = new();

    /// <summary>The label shows a weight.</summary>
    public bool Weighable { get; set; }

    public int DefaultLabelCount { get; set; }

    /// <summary>Recipe of which this product is the result.</summary>
    public int? RecipeId { get; set; }
}

public class ShelfLifeDto
{
    public StorageType Storage { get; set; }

    public int Value { get; set; }

    public ShelfLifeUnit Unit { get; set; }
}

public class RecipeDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Notes { get; set; }

    public decimal YieldQuantity { get; set; }

    public QuantityUnit YieldUnit { get; set; }

    public List<RecipeIngredientDto> Ingredients { get; set; } = new();

    public List<RecipeStepDto> Steps { get; set; } = new();

    /// <summary>Product that this recipe makes.</summary>
    public int? ProductId { get; set; }
}

public class RecipeIngredientDto
{
    public string Name { get; set; } = string.Empty;

    public string? Note { get; set; }

    /// <summary>Step after which the ingredient is added; 0 = before step 1.</summary>
    public int AfterStep { get; set; }

    public decimal Quantity { get; set; }

    public QuantityUnit Unit { get; set; }

    /// <summary>Weighed on the scale rather than counted.</summary>
    public bool Weigh { get; set; }

    public Allergens Allergens { get; set; }
}

public class RecipeStepDto
{
    public string Instruction { get; set; } = string.Empty;

    public int? TimerMinutes { get; set; }
}

public class EmployeeDto
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Initials { get; set; }
}
