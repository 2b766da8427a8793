using System.ComponentModel.DataAnnotations.Schema;

namespace Minoza.Scale.Data;

/// <summary>A production run of a recipe in the back-office (TelsaFen) database, written through Dommel.</summary>
public class RecipeProduction
{
    public int Id { get; set; }
    public int? RecipeId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string BatchNumber { get; set; } = string.Empty;
    public decimal TotalWeight { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime? DateFinished { get; set; }

    /// <summary>Id of the step being worked on.</summary>
    public int? ActiveStep { get; set; }

    [NotMapped]
    public List<RecipeProductionStep> Steps { get; set; } = new List<RecipeProductionStep>();
}
