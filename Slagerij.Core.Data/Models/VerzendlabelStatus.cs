/*
 * Timestamped status code entry for a shipping label. It links to the label by its barcode string,
 * the Verzendlabel key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("VerzendlabelStatus")]
    public class VerzendlabelStatus
    {
        [Key]
        public int Id { get; set; }
        public int StatusCode { get; set; }
        public DateTime UpdateTijd { get; set; }
        public string VerzendlabelBarcode { get; set; }
    }
}
