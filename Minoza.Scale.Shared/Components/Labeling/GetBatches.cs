using MediatR;

namespace Minoza.Scale.Shared.Components.Labeling
{
    /// <summary>
    /// The batch to print on a label for the product with this PLU (the butcher's StoreWorldNumber).
    /// </summary>
    public record GetBatches(int Plu) : IRequest<GetBatchesResponse>;

    public class GetBatchesResponse
    {
        public List<Slagerij.Core.Data.Models.Batch> Batches { get; set; } = new();
    }
}
