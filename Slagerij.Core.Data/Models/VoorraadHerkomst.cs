/*
 * Records how much weight one Voorraad entry took from a source Voorraad entry. Both ids are
 * required, so each row links exactly two stock entries. Several rows can describe one entry with
 * multiple sources.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("voorraadHerkomst")]
    public class VoorraadHerkomst
    {
        [Key]
        public int Id { get; set; }        
        public int VoorraadId { get; set; }

        [ForeignKey("VoorraadId")]
        public virtual Voorraad Voorraad { get; set; }
        public int BronVoorraadId { get; set; }

        [ForeignKey("BronVoorraadId")]
        public virtual Voorraad BronVoorraad { get; set; }
        public decimal Gewicht { get; set; }
    }
}
