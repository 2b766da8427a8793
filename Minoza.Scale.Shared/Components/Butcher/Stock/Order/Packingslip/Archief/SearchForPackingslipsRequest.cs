/*
 * Request carrying a customer and a date, answered with a Pakbon array.
 */
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Archief;

public class SearchForPackingslipsRequest : IRequest<Pakbon[]>
{
    public Klant? selectedCustomer { get; set; }
    public DateTime date { get; set; }
}
