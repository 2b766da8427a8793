/*
 * Row in the settings table. It holds the invoice number, mail texts for pakbon and order, printer
 * and scale settings, the environment name and the invoice logo. It also holds the chosen
 * ShipmentProvider and the keys for external services.
 */
using Slagerij.Core.Data.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("settings")]
    public class Settings
    {
        [Key]
        public int Id { get; set; }
        public int Factuurnummer { get; set; }
        public string PakbonMailTekst { get; set; }
        public string OrderMailTekst { get; set; }
        public string LabelPrinter { get; set; }
        public int BaudRateLabelPrinter { get; set; }
        public string BonPrinter { get; set; }
        public int BaudRateBonPrinter { get; set; }
        public string Weegschaal { get; set; }
        public string Environment { get; set; }
        /// <summary>
        /// API keys and customer codes are plain string columns here, so any code that reads a
        /// Settings row receives them too.
        /// </summary>
        public string SnelStartApiKey { get; set; }
        public string InvoiceLogo { get; set; }
        public string PostnlApiKey { get; set; }
        public string MyParcelApiKey { get; set; }
        /// <summary>
        /// The PostNL fields and the MyParcel key exist side by side whichever provider this value
        /// selects.
        /// </summary>
        public ShipmentProvider ShipmentProvider { get; set; }
        public string PostnlCustomerCode { get; set; }
        public string PostnlCustomerNumber { get; set; }
        public string PostnlLocationCode { get; set; }
        public string MollieApiKey { get; set; }
    }
}
