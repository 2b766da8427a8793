/*
 * A delivery in table leveringen with a packing-slip number, a date, a creation time, a received
 * flag and its lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("leveringen")]
    public class Levering
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a delivery may be stored without a supplier.
        /// </summary>
        public int? LeverancierId { get; set; }

        [ForeignKey("LeverancierId")]
        public virtual Leverancier Leverancier { get; set; }

        [MaxLength(50)]
        public string PakbonNummer { get; set; }

        public DateTime Datum { get; set; }

        public DateTime AangemaaktOp { get; set; }

        public bool IsOntvangen { get; set; }

        /// <summary>
        /// Starts as an empty list, so new deliveries never carry a null Regels; lines link back
        /// through LeveringRegel.LeveringId.
        /// </summary>
        public virtual List<LeveringRegel> Regels { get; set; } = new List<LeveringRegel>();
    }
}
