/*
 * Join row in ProductgroepProduct that places a product id in a product group, reachable through
 * Productgroep.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("ProductgroepProduct")]
    public class ProductGroepProduct
    {
        public int ProductId { get; set; }        
        public int ProductgroepId { get; set; }
        public virtual ProductGroep  Productgroep { get; set; }
    }
}
