/*
 * Seeds fixed reference rows into the EF Core model: three VAT rates, two units, one settings row,
 * one company-details row and three ledger accounts. MySqlContext.OnModelCreating calls Seed after
 * its own key and relationship setup, so these rows become part of the model and migrations insert
 * or update them. Each row carries an explicit Id, as HasData requires. The VAT rows and ledger
 * rows point at each other, so the two sets must be changed together.
 */
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;

namespace Slagerij.Core.Data
{
    public static class ModelBuilderExtensions
    {
        public static void Seed(this ModelBuilder modelBuilder)
        {
            // The Grootboek value of each rate equals the Nummer of the ledger row seeded below
            // whose BtwId points back at it, e.g. Id 2 with 1955. For the 9% and 21% rows
            // Berekening is 1 + Percentage/100, so 100 times 1.09 gives 109.
            modelBuilder.Entity<Btw>().HasData(
                new Btw
                {
                    Id = 1,
                    Naam = "9%",
                    Berekening = 1.09M,
                    Grootboek = 1950,
                    Percentage = 9,
                    IsActive = true
                },
                new Btw
                {
                    Id = 2,
                    Naam = "21%",
                    Berekening = 1.21M,
                    Grootboek = 1955,
                    Percentage = 21,
                    IsActive = true
                },
                new Btw
                {
                    Id = 3,
                    Naam = "0%",
                    Berekening = 0,
                    Grootboek = 1953,
                    Percentage = 0,
                    IsActive = true
                }
            );

            modelBuilder.Entity<Eenheid>().HasData(
                new Eenheid
                {
                    Id = 1,
                    Naam = "ST"
                },
                new Eenheid
                {
                    Id = 2,
                    Naam = "GR"
                }
            );

            // The single settings row starts invoice numbering at 1 and sets both serial printers
            // to 9600 baud.
            modelBuilder.Entity<Settings>().HasData(
                new Settings
                {
                    Id = 1,
                    Factuurnummer = 1,
                    BaudRateBonPrinter = 9600,
                    BaudRateLabelPrinter = 9600
                }
            );

            modelBuilder.Entity<Bedrijfsgegevens>().HasData(
                new Bedrijfsgegevens
                {
                    Id = 1,
                    CompanyName = "BelsaTix",
                    Address = "Voorbeeldweg 1",
                    City = "Voorbeeldstad",
                    ZipCode = "1000AA",
                    Phonenumber = "0200-000000",
                    VatNumber = "12345678",
                    EmailAddress = "info@belsatix.example",
                    IBAN = "NL12BANK32456789",
                    Website = "www.belsatix.example"
                }
            );

            // Each BtwId must match an Id seeded in the Btw block above; editing one side alone
            // leaves the number and key pairs out of step.
            modelBuilder.Entity<Grootboek>().HasData(
                new Grootboek {
                    Id = 1,
                    Nummer = 1950,
                    IsActive = true,
                    IsCredit = true,
                    IsInclusive = false,
                    Omschrijving = "BTW laag",
                    BtwId = 1
                },
                new Grootboek
                {
                    Id = 2,
                    Nummer = 1955,
                    IsActive = true,
                    IsCredit = true,
                    IsInclusive = false,
                    Omschrijving = "BTW hoog",
                    BtwId = 2
                },
                new Grootboek
                {
                    Id = 3,
                    Nummer = 1953,
                    IsActive = true,
                    IsCredit = true,
                    IsInclusive = false,
                    Omschrijving = "BTW nul",
                    BtwId = 3
                }
            );
        }
    }
}
