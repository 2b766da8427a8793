/*
 * MediatR request without a response that carries only a batch id.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Secundair;
public class GetBatchStockRequest
    : IRequest
{
    public int BatchId { get; set; }
}
