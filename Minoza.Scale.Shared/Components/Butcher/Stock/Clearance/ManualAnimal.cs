/*
 * Holds one hand-entered animal for the save handler, with weights in grams.
 */
namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public class ManualAnimal {
    public int AnimalTypeId { get; set; }
    public DateTime SlaughterDate { get; set; } = DateTime.Today;
    public int FarmerId { get; set; }
    public int? BreedId { get; set; }
    /// <summary>
    /// Must be positive, or saving throws before the database is touched.
    /// </summary>
    public int Number { get; set; }
    public string LifeNumber { get; set; } = string.Empty;
    public decimal WarmWeightGrams { get; set; }
    public decimal ColdWeightGrams { get; set; }
}
