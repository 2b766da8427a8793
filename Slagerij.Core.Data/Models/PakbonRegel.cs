/*
 * Entity for one line of a pakbon, stored in pakbonregels. It holds quantity, price, unit, VAT and
 * ledger codes, and references to its product, batch and stock entry.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("pakbonregels")]
    public class PakbonRegel
    {
        [Key]        
        public int Id { get; set; }
        public string Omschrijving { get; set; }        
        public decimal Aantal { get; set; }
        public decimal Prijs { get; set; }
        public string Eenheid { get; set; }
        /// <summary>
        /// Bedrag is stored in the table, while Total is computed from Prijs and Aantal, so the two
        /// values can differ.
        /// </summary>
        public decimal Bedrag { get; set; }
        public string Opmerking { get; set; }
        public string Besteld { get; set; }
        public int Btw { get; set; }
        public int Grootboek { get; set; }

        /// <summary>
        /// Not mapped to a column, so it is recomputed on each read. Only the exact, case-sensitive
        /// unit "ST" multiplies Prijs by Aantal directly. Any other unit, null included, also
        /// divides by 1000. Prijs 12.50 with Aantal 500 gives 6.25, while the same values with "ST"
        /// give 6250.
        /// </summary>
        [NotMapped]
        public decimal Total => Eenheid == "ST"
                ? Prijs * Aantal:
                Prijs * Aantal / 1000;

        public System.DateTime? DeletedOn { get; set; }        
        public virtual Voorraad VoorrraadRegel { get; set; }
        public virtual Batch Batch { get; set; }
        public virtual Product Product { get; set; }
        /// <summary>
        /// BatchId is nullable, so a line may have no batch. ProductId and PakbonId are always set.
        /// </summary>
        public int? BatchId { get; set; }
        public int ProductId { get; set; }
        public int PakbonId { get; set; }
    }
}
