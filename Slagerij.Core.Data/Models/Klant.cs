/*
 * A customer in table klanten with name parts, visiting and correspondence addresses, contact
 * data, a debtor number and flags for digital sending and payment links. The two name helpers
 * choose differently: VolledigeNaam prefers a non-empty Bedrijfsnaam, while GetFullName goes by
 * IsParticulier. DeletedOn stays null until it is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("klanten")]
    public class Klant
    {
        [Key]
        public int Id { get; set; }
        public string Naam { get; set; }
        public string Voornaam { get; set; }
        public string Tussenvoegsel { get; set; }
        public string Achternaam { get; set; }
        public string Bedrijfsnaam { get; set; }

        /// <summary>
        /// Getter-only, so EF Core does not map it. A non-empty Bedrijfsnaam wins; otherwise the
        /// three parts are joined with single spaces, and a null part becomes empty, so Voornaam
        /// "A", no Tussenvoegsel and Achternaam "B" give "A  B" with two spaces.
        /// </summary>
        public string VolledigeNaam
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Bedrijfsnaam))
                {
                    return Bedrijfsnaam;
                }

                return Voornaam + " " + Tussenvoegsel + " " + Achternaam;
            }
        }
        public string Adres { get; set; }
        public string Straat { get; set; }
        public string Huisnummer { get; set; }
        public string HuisnummerToevoeging { get; set; }
        public string AdresToevoeging { get; set; }
        public string Postcode { get; set; }
        public string Plaats { get; set; }
        public string Telefoon { get; set; }
        public string Email { get; set; }
        public string EmailPakbon { get; set; }
        public string EmailFactuur { get; set; }
        public int DebiteurNummer { get; set; }

        public bool IsParticulier { get; set; }
        public bool IsIncassoKlant { get; set; }

        public bool SendInvoiceDigital { get; set; }
        public bool SendPackingSlipDigital { get; set; }
        public bool SendOrderConfirmation { get; set; }

        public bool UseCorrespondentieAdresForInvoice { get; set; }

        public bool AddPaymentLinkToMailTemplate { get; set; }

        public string ContactPersoon { get; set; }
        public string ContactEmailAdres { get; set; }
        public string ContactTelefoonnummer { get; set; }
        public string Notitie { get; set; }

        public string CorrespondentieAdres { get; set; }
        public string CorrespondentieStraat { get; set; }
        public string CorrespondentieHuisnummer { get; set; }
        public string CorrespondentieHuisnummerToevoeging { get; set; }
        public string CorrespondentieAdresToevoeging { get; set; }
        public string CorrespondentiePostcode { get; set; }
        public string CorrespondentiePlaats { get; set; }
        public string CorrespondentieEmail { get; set; }
        public string CorrespondentieTelefoon { get; set; }
        public string CorrespondentieContact { get; set; }
        public DateTime? DeletedOn { get; set; }

        public virtual Bestellijst Bestellijst { get; set; }

        /// <summary>
        /// Unlike VolledigeNaam this checks IsParticulier, not Bedrijfsnaam: a non-private customer
        /// gets Bedrijfsnaam even when it is null or empty, and a private one always gets the
        /// three-part name, with the same double space when a part is missing.
        /// </summary>
        public string GetFullName()
        {
            if (!IsParticulier)
                return Bedrijfsnaam;
            else
                return Voornaam + " " + Tussenvoegsel + " " + Achternaam;
        }
    }
}
