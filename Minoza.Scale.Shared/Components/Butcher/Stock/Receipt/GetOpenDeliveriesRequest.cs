/*
 * Defines the request for open deliveries and the shapes it returns: each delivery with its lines,
 * and each line paired with a received weight and piece count.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public record GetOpenDeliveriesRequest : IRequest<List<ReceiptDelivery>>;

public class ReceiptLine
{
    public LeveringRegel Line { get; set; } = null!;
    public decimal ReceivedWeight { get; set; }
    public int ReceivedPieces { get; set; }
}

public class ReceiptDelivery
{
    public Levering Delivery { get; set; } = null!;
    public List<ReceiptLine> Lines { get; set; } = new();
}
