/*
 * One animal with a number, warm and cold weights and a type code, belonging to a batch and a
 * farmer through navigations whose keys EF Core adds as shadow properties.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("dieren")]
    public class Dier
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public int Nummer { get; set; }
        public decimal GewichtKoud { get; set; }
        public decimal GewichtWarm { get; set; }
        public string DierNummer { get; set; }

        public virtual Batch Batch { get; set; }
        public virtual Boer Boer { get; set; }
    }
}
