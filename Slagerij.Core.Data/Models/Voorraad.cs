/*
 * Stock entry in voorraad with a weight, product, batch, status, animal and mutation time. It can
 * point to a source stock entry and to the delivery line it arrived on.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("voorraad")]
    public class Voorraad
    {
        [Key]
        public int Id { get; set; }       
        public decimal Gewicht { get; set; }       
        public virtual Product Product { get; set; }        
        public virtual Batch Batch { get; set; }
        public VoorraadStatus Status { get; set; }
        public virtual Dier Dier { get; set; }
        public DateTime MutatieTijd { get; set; }
        public int? BronVoorraadId { get; set; }

        /// <summary>
        /// Self-reference: BronVoorraadId names another Voorraad row this one derives from, and
        /// null means none.
        /// </summary>
        [ForeignKey("BronVoorraadId")]
        public virtual Voorraad BronVoorraad { get; set; }
        public DateTime? Tht { get; set; }
        public int? LeveringRegelId { get; set; }

        /// <summary>
        /// Nullable link to the LeveringRegel this stock entry came from.
        /// </summary>
        [ForeignKey("LeveringRegelId")]
        public virtual LeveringRegel LeveringRegel { get; set; }

        /// <summary>
        /// Constant aliases: Available is InVoorraad and PartiallyFilled is InToonbank. Because
        /// they are constants, they work in switch cases and attributes.
        /// </summary>
        public static class StatusVoorraadValues
        {
            public const VoorraadStatus Available = VoorraadStatus.InVoorraad;
            public const VoorraadStatus PartiallyFilled = VoorraadStatus.InToonbank;
        }
    }
}
