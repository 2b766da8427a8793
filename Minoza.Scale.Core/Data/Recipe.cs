using System.ComponentModel.DataAnnotations.Schema;

namespace Minoza.Scale.Data;

/// <summary>A recipe in the back-office (TelsaFen) database, read through Dommel.</summary>
public class Recipe
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int? LabelId { get; set; }

    [NotMapped]
    public List<RecipeStep> RecipeSteps { get; set; } = new List<RecipeStep>();
}
