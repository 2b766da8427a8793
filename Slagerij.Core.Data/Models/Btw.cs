/*
 * A VAT rate. Grootboek stores a ledger number that matches Grootboek.Nummer by value in the seed
 * data; it is not a key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("btw")]
    public class Btw
    {
        public int Id { get; set; }
        public int Percentage { get; set; }
        public string Naam { get; set; }
        public decimal Berekening { get; set; }
        public int Grootboek { get; set; }
        public bool IsActive { get; set; }
    }
}
