/*
 * Outcome of editing an order row: the edited row, or a flag that the row was deleted.
 */
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Create;

public class EditRowModalResult
{
    public OrderRegel? OrderRegel { get; set; }
    public bool IsDeleted { get; set; }
}
