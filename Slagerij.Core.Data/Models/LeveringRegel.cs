/*
 * One delivery line in table leveringRegels: supplier code, description, whole count, decimal net
 * weight and lot number. It belongs to a required delivery and is optionally linked to a batch and
 * a product.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("leveringRegels")]
    public class LeveringRegel
    {
        [Key]
        public int Id { get; set; }

        public int LeveringId { get; set; }

        [ForeignKey("LeveringId")]
        public virtual Levering Levering { get; set; }

        [MaxLength(50)]
        public string LeverancierPlu { get; set; }

        [MaxLength(200)]
        public string Omschrijving { get; set; }

        public int Aantal { get; set; }

        public decimal NettoGewicht { get; set; }

        [MaxLength(50)]
        public string PartijNummer { get; set; }

        /// <summary>
        /// BatchId and ProductId are nullable, so a line can be saved before it is matched to a
        /// batch or a product.
        /// </summary>
        public int? BatchId { get; set; }

        [ForeignKey("BatchId")]
        public virtual Batch Batch { get; set; }

        public int? ProductId { get; set; }

        [ForeignKey("ProductId")]
        public virtual Product Product { get; set; }
    }
}
