namespace Minoza.Scale.Data;

/// <summary>A step of a production run, copied from the recipe step with its scaled quantity.</summary>
public class RecipeProductionStep
{
    public int Id { get; set; }
    public int RecipeProductionId { get; set; }
    public int RecipeStepId { get; set; }
    public int StepOrder { get; set; }
    public DateTime DateCreated { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public StepType Type { get; set; }
    public RecipeUnit Unit { get; set; }

    /// <summary>Target quantity (kg for weight steps).</summary>
    public decimal Quantity { get; set; }

    /// <summary>Quantity actually weighed.</summary>
    public decimal RecipeQuantity { get; set; }

    public decimal? Temperature { get; set; }
    public decimal? Tolerance { get; set; }
    public TimeSpan Time { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? DateCompleted { get; set; }
}
