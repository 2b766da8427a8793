/*
 * Entity for the productgroepen table: a product group with an Id, a name and free-text group
 * information.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("productgroepen")]
    public class ProductGroep
    {
        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
        public string GroepInformatie { get; set; }        
    }
}
