/*
 * Shipping label stored in verzendlabel and keyed by its barcode, not by Id. It holds the
 * recipient's address and contact data, timestamps, a print command and a history of
 * VerzendlabelStatus entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("verzendlabel")]
    public class Verzendlabel
    {        
        /// <summary>
        /// Nullable and not the key; Barcode is the primary key, so each barcode can be stored only
        /// once.
        /// </summary>
        public int? Id { get; set; }
        public ShipmentType Type { get; set; }
        [Key]
        public string Barcode { get; set; }
        /// <summary>
        /// Weight is text, like VerzendBulk.Weight, so arithmetic needs parsing first.
        /// </summary>
        public string Gewicht { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string HuisnummerToevoeging { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string AdresToevoeging { get; set; }
        public string KlantNaam { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ChangedOn { get; set; }
        public DateTime? DeliveredOn { get; set; }
        public DateTime? DeletedOn { get; set; }
        /// <summary>
        /// Both references are nullable, so a label may belong to a Pakbon, a VerzendBulk, both or
        /// neither.
        /// </summary>
        public int? PakbonId { get; set; }
        public int? VerzendBulkId { get; set; }
        public string PrintCommand { get; set; }
        public virtual List<VerzendlabelStatus> Verzendstatussen { get; set; }
    }
}
