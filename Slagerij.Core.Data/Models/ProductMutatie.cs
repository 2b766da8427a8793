/*
 * Entity in productMutaties tied to a ParentProduct. It carries its own name, separate consumer
 * and horeca prices, ingredients, a default unit and a VAT rate.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("productMutaties")]
    public class ProductMutatie
    {
        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
        public decimal ConsumentPrijs { get; set; }
        public decimal HorecaPrijs { get; set; }
        public string Ingredienten { get; set; }
        public bool OpSite { get; set; }
        /// <summary>
        /// Nullable timestamp, null while no deletion time is recorded.
        /// </summary>
        public DateTime? DeletedOn { get; set; }        
        public virtual Product ParentProduct { get; set; }
        public virtual Eenheid StandaardEenheid { get; set; }
        public virtual Btw Btw { get; set; }
    }
}
