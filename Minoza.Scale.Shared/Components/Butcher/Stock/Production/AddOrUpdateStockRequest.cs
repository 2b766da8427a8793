/*
 * Carries the input for splitting one stock piece into new pieces: the piece being processed, each
 * new piece with its weight, product, batch and status, and whether leftover weight becomes waste.
 */
using MediatR;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production
{
    public class AddOrUpdateStockRequest :IRequest<Voorraad[]>
    {
        public Voorraad OriginalStock { get; set; } = new Voorraad();

        public List<SecundairStock> StockList { get; set; } = new List<SecundairStock>();

        /// <summary>
        /// Only has an effect when the new pieces weigh less than the original in total.
        /// </summary>
        public bool BookRemainderAsWaste { get; set; }
    }

    public class SecundairStock
    {
        public int? StockId { get; set; }

        public decimal Weight { get; set; }

        public Product Product { get; set; } = new Product();
        public Batch Batch {  get; set; } = new Batch();

        public VoorraadStatus VoorraadStatus { get; set; }
    }
}
