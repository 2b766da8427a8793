/*
 * Entity for the rassen table that holds only an integer id and a name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("rassen")]
    public class Ras
    {
        public int Id { get; set; }
        public string Naam { get; set; }
    }
}
