/*
 * Carries an edited packing slip to save, an optional row to mark deleted, and a Complete flag.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    public class UpdatePackingslipRequest : IRequest
    {
        public PakbonRegel? DeletedPakbonRegel { get; set; }
        public Pakbon PackingSlip { get; set; } = new Pakbon();
        public bool Complete { get; set; }
    }
}
