/*
 * An order list with a remark and its lines; Klant.Bestellijst refers to it. OrderRegels is not
 * initialised, so it stays null until loaded or assigned.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("bestellijsten")]
    public class Bestellijst
    {
        [Key]
        public int Id { get; set; }
        public string Opmerking { get; set; }
        public virtual List<BestelLijstRegel> OrderRegels { get; set; }
    }
}
