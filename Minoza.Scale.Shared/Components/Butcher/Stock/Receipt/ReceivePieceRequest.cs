using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

/// <summary>
/// Creates one stock piece from a delivery line.
/// </summary>
public record ReceivePieceRequest(int LineId, int ProductId, decimal WeightKg) : IRequest<Voorraad>;
