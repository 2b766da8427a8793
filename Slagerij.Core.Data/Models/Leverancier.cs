/*
 * A supplier in table leveranciers with an address, an active flag and EgNumber; Id is the key by
 * EF Core convention, as no [Key] attribute is set.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("leveranciers")]
    public class Leverancier
    {        
        public int Id { get; set; }
        public string Naam { get; set; }
        public string Adres { get; set; }
        public string Plaats { get; set; }
        public string Postcode { get; set; }
        public bool IsActive { get; set; }
        public string EgNumber { get; set; }
    }
}
