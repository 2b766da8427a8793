/*
 * Asks for a new packing slip for one customer; the answer is its id or null.
 */
using MediatR;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Create;

public class CreatePackingslipRequest : IRequest<int?>
{
    public int CustomerId { get; set; }
}
