/*
 * Join row in productEenheid that pairs a product id with a unit id and exposes the Eenheid.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("productEenheid")]
    public class ProductEenheid
    {
        public int ProductId { get; set; }
        public int EenheidId { get; set; }
        public virtual Eenheid Eenheid { get; set; }        
    }
}
