/*
 * Carries a weight with an optional product, batch and animal id as a MediatR request whose
 * handler answers with a Voorraad record.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production;

public class AddToStockRequest : IRequest<Voorraad>
{
    public decimal Weight { get; set; }
    public Product? Product { get; set; }
    public Batch? Batch { get; set; }
    public int? AnimalId { get; set; }
}
