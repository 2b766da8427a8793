/*
 * A farmer in table boeren, with address, farm name and ExternalId; batches reach farmers through
 * BatchBoer and Batch.Boer, animals through Dier.Boer.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("boeren")]
    public class Boer
    {
        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
        public string Adres { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string BoerderijNaam { get; set; }
        public int ExternalId { get; set; }
    }
}
