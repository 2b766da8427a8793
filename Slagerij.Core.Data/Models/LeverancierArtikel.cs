/*
 * Maps a supplier's own article code to a product, with both links made required by non-nullable
 * keys named in explicit ForeignKey attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("leverancierArtikelen")]
    public class LeverancierArtikel
    {
        [Key]
        public int Id { get; set; }

        public int LeverancierId { get; set; }

        [ForeignKey("LeverancierId")]
        public virtual Leverancier Leverancier { get; set; }

        /// <summary>
        /// Limited to 50 characters, which sets the column length.
        /// </summary>
        [MaxLength(50)]
        public string LeverancierPlu { get; set; }
    
        public int ProductId { get; set; }

        [ForeignKey("ProductId")]
        public virtual Product Product { get; set; }
    }
}
