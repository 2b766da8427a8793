/*
 * Describes a batch in table batch with origin countries, slaughterhouse and cutting-plant
 * numbers, and links to species, breed, supplier and farmers, the farmers both singly and through
 * the BatchBoer join.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("batch")]
    public class Batch
    {
        [Key]
        public int Id { get; set; }
        public DateTime Datum { get; set; }
        public bool IsClosed { get; set; }
        public string RegistratieNummer { get; set; }
        /// <summary>
        /// Getter-only and computed, so EF Core does not map it. It is the Id digits followed by
        /// Datum as eight ddMMyyyy digits, so Id 12 yields ten characters; before the first save Id
        /// is 0 and the value starts with 0.
        /// </summary>
        public string VerzamelBatctNummer
        {
            get
            {
                return $"{Id}{Datum:ddMMyyyy}";
            }
        }
        public string ExternBatchNummer { get; set; }
        public string LandGeboren { get; set; }
        public string LandGemest { get; set; }
        public string LandGeslacht { get; set; }
        public string EgNummerSlachthuis { get; set; }
        public string EgNummerUitsnijderij { get; set; }
        public string LandUitgebeend { get; set; }
        public virtual Ras Ras { get; set; }
        public virtual DierSoort DierSoort { get; set; }
        public int DierSoortId { get; set; }

        public Boer Boer { get; set; }
        public ICollection<BatchBoer> Boeren { get; set; }

        public virtual Leverancier Leveracier { get; set; }
    }
}
