/*
 * MediatR request carrying what one label print needs: the label id, product, weight, prices,
 * batch data and best-before date.
 */
using MediatR;
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using SixLabors.ImageSharp;
using SQLite;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class PrintLabelRequest : IRequest
    {
        public int LabelId { get; set; }
        public Product Product { get; set; } = new Product();
        public decimal Weight { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public BatchData BacthData { get; set; } = new BatchData();
        public DateTime? BestBeforeDate { get; set; }
        /// <summary>
        /// The handler adds the generated label images to the print list this many times, so 0
        /// prints nothing.
        /// </summary>
        public int LabelQuantity { get; set; } = 1;
        public int ItemQuantity { get; set; } = 0;
    }
}
