/*
 * Maps a product row of the "producten" table and derives values from its columns: the consumer
 * price with VAT, a best-before date counted from today, and an EAN barcode string built from a
 * price or a weight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("producten")]
    public class Product
    {
        public Dictionary<string, object> MetaData { get; set; } = new();
        
        public Product()
        {
            MetaData = new();
        }

        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
        public string Omschrijving { get; set; }
        public string Bereiding { get; set; }
        public bool InWeegsysteem { get; set; }
        public string ProductieNaam { get; set; }
        public decimal ConsumentPrijs { get; set; }
        /// <summary>
        /// Multiplies the price by Btw.Berekening, or by 1.09 when no Btw is set. For example,
        /// 10.00 with no Btw gives 10.90.
        /// </summary>
        public decimal ConsumentPrijsIncBtw => ConsumentPrijs * (Btw == null ? 1.09M : Btw.Berekening);
        public decimal HorecaPrijs { get; set; }
        public bool OpWebsite { get; set; }
        public bool OpHorecaSite { get; set; }
        public bool GebruikProductGroepInfo { get; set; }
        public decimal? StukGewicht { get; set; }
        public string Ingredienten { get; set; }
        public string FotoPad { get; set; }
        public int Houdbaarheid { get; set; }
        public bool UseForSaleScale { get; set; }
        public int? StoreWorldNumber { get; set; }
        public int? LabelId { get; set; }
        public System.DateTime? DeletedOn { get; set; }        
        public DateTime GetTHTDate()
        {
            // Adds Houdbaarheid days to the current UTC time, so 0 gives today. Example: 5 gives
            // five days from now.
            return DateTime.UtcNow.AddDays(this.Houdbaarheid);
        }

        public virtual Eenheid StandaardEenheid { get; set; }
        public virtual Btw Btw { get; set; }       
        public virtual Grootboek Grootboek { get; set; }
        public virtual List<ProductEenheid> ProductEenheden { get; set; }
        public virtual List<ProductGroepProduct> ProductGroepen { get; set; }
        public virtual List<ProductRelation> ProductAsParent { get; set; }
        public virtual List<ProductRelation> ProducsAsChild { get; set; }
        public virtual Product ProductMutation { get; set; }        

        /// <summary>
        /// "ST" units get prefix 22 and the price in cents, and all other units get 25 and the
        /// weight times 1000. StoreWorldNumber is placed between them, and a null number adds
        /// nothing. For example, StoreWorldNumber 12 and price 3.45 give "2212000345". A weight of
        /// 0.5 gives "2512000500". Fractions are rounded away by the six-zero format, and amounts
        /// over 999999 add digits. A null StandaardEenheid throws a NullReferenceException.
        /// </summary>
        public string GetEAN(decimal price, decimal weight)
        {
            if (StandaardEenheid.Naam == "ST")
            {
                return string.Format("22{0}{1}", this.StoreWorldNumber, (price * 100).ToString("000000"));
            }

            return string.Format("25{0}{1}", this.StoreWorldNumber, (weight * 1000).ToString("000000"));
        }
    }
}
