/*
 * One order line in table orderregels: a product and a unit by required keys, a decimal quantity,
 * a description and a remark; its owning order is known only from Order.OrderRegels.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("orderregels")]
    public class OrderRegel
    {
        [Key]
        public int Id { get; set; }
        public string Omschrijving { get; set; }
        public decimal Aantal { get; set; }
        public string Opmerking { get; set; }
        public int EenheidId { get; set; }
        public virtual Eenheid Eenheid { get; set; }
        public int ProductId { get; set; }
        public virtual Product Product { get; set; }
    }
}
