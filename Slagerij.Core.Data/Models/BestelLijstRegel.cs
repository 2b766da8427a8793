/*
 * One line of an order list in table bestelLijstRegels: a product, a unit, a decimal quantity and
 * a remark.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("bestelLijstRegels")]
    public class BestelLijstRegel
    {
        [Key]
        public int Id { get; set; }
        public string Omschrijving { get; set; }
        public decimal Aantal { get; set; }
        public string Opmerking { get; set; }
        /// <summary>
        /// Foreign key to the owning Bestellijst, whose OrderRegels collection holds these lines;
        /// the name follows EF Core's foreign-key convention.
        /// </summary>
        public int BestellijstId { get; set; }
        public int EenheidId { get; set; }
        public virtual Eenheid Eenheid { get; set; }
        public int ProductId { get; set; }
        public virtual Product Product { get; set; }
    }
}
