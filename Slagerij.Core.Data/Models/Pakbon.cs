/*
 * Entity for the pakbonnen table. It links an Order and a Klant and holds a date, an optional
 * delivery time and a note. It owns its PakbonRegel lines and its Verzendlabel shipping labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("pakbonnen")]
    public class Pakbon
    {
        [Key]
        public int Id { get; set; }
        public virtual Order Order { get; set; }
        public virtual Klant Klant { get; set; }
        /// <summary>
        /// Nullable, unlike Datum, so a record can exist without a delivery time.
        /// </summary>
        public DateTime? Aflevertijd { get; set; }
        public DateTime Datum { get; set; }
        public string Opmerking { get; set; }
        /// <summary>
        /// Null means no invoice number is stored for this record.
        /// </summary>
        public int? FactuurNummer { get; set; }
        public bool IsClosed { get; set; }
        public string MailIdentifier { get; set; }
        public virtual List<PakbonRegel> Regels { get; set; }
        public virtual List<Verzendlabel> Verzendlabels { get; set; }
    }
}
