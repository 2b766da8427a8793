/*
 * Declares a parameterless request whose answer holds lists of animal types, farmers and breeds,
 * each starting empty rather than null.
 */
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public record GetManualAnimalOptionsRequest : IRequest<ManualAnimalOptions>;

public class ManualAnimalOptions
{
    public List<DierSoort> AnimalTypes { get; set; } = new();
    public List<Boer> Farmers { get; set; } = new();
    public List<Ras> Breeds { get; set; } = new();
}
