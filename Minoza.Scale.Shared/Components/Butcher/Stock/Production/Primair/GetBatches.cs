/*
 * MediatR request without fields, answered by a GetBatchResponse holding a Batches array and a
 * DierSoorten array.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Primair
{
    public class GetBatches : IRequest<GetBatchResponse>
    {
    }
    public class GetBatchResponse
    {
        public Batch[] Batches { get; set; }
        public DierSoort[] DierSoorten { get; set; }
    }
}
