namespace Minoza.Scale.Data;

/// <summary>A step of a recipe in the back-office (TelsaFen) database, read through Dommel.</summary>
public class RecipeStep
{
    public int Id { get; set; }
    public int RecipeId { get; set; }
    public int StepOrder { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public StepType StepType { get; set; }
    public RecipeUnit Unit { get; set; }
    public decimal Quantity { get; set; }
    public decimal? Temperature { get; set; }
    public decimal? Tolerance { get; set; }
}
