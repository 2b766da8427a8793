/*
 * A unit name; the seed adds Id 1 "ST" and Id 2 "GR", which order lines and order-list lines
 * reference.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("eenheid")]
    public class Eenheid
    {
        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
    }
}
