/*
 * Holds the company's own details: name, address, contact data, bank account and VAT number.
 * ModelBuilderExtensions seeds one row with Id 1 and leaves EgNummer unset, so it starts out null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("bedrijfsgegevens")]
    public class Bedrijfsgegevens
    {
        [Key]
        public int Id { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Website { get; set; }
        public string Phonenumber { get; set; }
        public string EmailAddress { get; set; }
        public string IBAN { get; set; }
        public string VatNumber { get; set; }
        public string EgNummer { get; set; }
    }
}
