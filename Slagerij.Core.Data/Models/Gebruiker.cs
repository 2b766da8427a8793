/*
 * An application user keyed by Guid, with name, email, picture, chosen print environment, receipt
 * printer, label printer, scale and an optional linked customer whose key EF Core adds as a shadow
 * property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("gebruikers")]
    public class Gebruiker
    {
        [Key]
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Picture { get; set; }
        public string PrintEnvironment { get; set; }
        public string BonPrinter { get; set; }
        public string LabelPrinter { get; set; }
        public string Weegschaal { get; set; }
        public virtual Klant Klant { get; set; }
    }
}
