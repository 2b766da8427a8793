/*
 * An invoice in table facturen for one customer, with export and payment flags, two Guid
 * identifiers and its payments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("facturen")]
    public class Factuur
    {
        [Key]
        public int Id { get; set; }
        public int FactuurNummer { get; set; }
        public DateTime FactuurAanmaakDatum { get; set; }
        public DateTime FactuurDatum { get; set; }
        public int KlantId { get; set; }
        public bool IsExported { get; set; }
        public bool IsPaid { get; set; }
        public bool IsPaidWithMollie { get; set; }
        /// <summary>
        /// MailStatus also has a MailIdentifier, but MySqlContext sets up no relationship between
        /// the two, so any match is by value only.
        /// </summary>
        public Guid PublicIdentifier { get; set; }
        public Guid MailIdentifier { get; set; }
        public virtual Klant Klant { get; set; }

        public virtual List<Betaling> Payments { get; set; }
    }
}
