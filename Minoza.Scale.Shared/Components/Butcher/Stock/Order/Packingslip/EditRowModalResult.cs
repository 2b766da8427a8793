/*
 * Carries the outcome of editing one packing-slip row: the edited row, and whether it was deleted.
 */
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class EditRowModalResult
{
    public PakbonRegel? PackingslipRow { get; set; }
    public bool IsDeleted { get; set; } = false;
}
