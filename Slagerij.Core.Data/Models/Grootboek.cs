/*
 * A ledger account with a number, a description and credit, inclusive and active flags, bound to
 * one VAT rate through BtwId; the seed adds three, one for each rate.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("grootboeken")]
    public class Grootboek
    {
        [Key]
        public int Id { get; set; }
        public int Nummer { get; set; }
        public string Omschrijving { get; set; }
        public bool IsCredit { get; set; }
        public bool IsInclusive { get; set; }
        public bool IsActive { get; set; }
        public int BtwId { get; set; }
        public virtual Btw Btw { get; set; }
    }
}
