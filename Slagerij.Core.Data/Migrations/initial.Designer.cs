using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Slagerij.Core.Data.Migrations
{
    [DbContext(typeof(MySqlContext))]
    [Migration("20200628151712_initial")]
    public partial class initial : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "9.0.23")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            MySqlModelBuilderExtensions.AutoIncrementColumns(modelBuilder);

            modelBuilder.Entity("Slagerij.Core.Data.Models.Alert", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("Aangemaakt")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Data")
                        .HasColumnType("longtext");

                    b.Property<string>("Description")
                        .HasColumnType("longtext");

                    b.Property<bool>("IsRead")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("Level")
                        .HasColumnType("int");

                    b.Property<string>("Title")
                        .HasColumnType("longtext");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.Property<Guid>("VolgNummer")
                        .HasColumnType("char(36)");

                    b.HasKey("Id");

                    b.ToTable("Alert");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Batch", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("BoerId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Datum")
                        .HasColumnType("datetime(6)");

                    b.Property<int>("DierSoortId")
                        .HasColumnType("int");

                    b.Property<string>("EgNummerSlachthuis")
                        .HasColumnType("longtext");

                    b.Property<string>("EgNummerUitsnijderij")
                        .HasColumnType("longtext");

                    b.Property<string>("ExternBatchNummer")
                        .HasColumnType("longtext");

                    b.Property<bool>("IsClosed")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("LandGeboren")
                        .HasColumnType("longtext");

                    b.Property<string>("LandGemest")
                        .HasColumnType("longtext");

                    b.Property<string>("LandGeslacht")
                        .HasColumnType("longtext");

                    b.Property<string>("LandUitgebeend")
                        .HasColumnType("longtext");

                    b.Property<int?>("LeveracierId")
                        .HasColumnType("int");

                    b.Property<int?>("RasId")
                        .HasColumnType("int");

                    b.Property<string>("RegistratieNummer")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("BoerId");

                    b.HasIndex("DierSoortId");

                    b.HasIndex("LeveracierId");

                    b.HasIndex("RasId");

                    b.ToTable("batch");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Bedrijfsgegevens", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Address")
                        .HasColumnType("longtext");

                    b.Property<string>("City")
                        .HasColumnType("longtext");

                    b.Property<string>("CompanyName")
                        .HasColumnType("longtext");

                    b.Property<string>("EgNummer")
                        .HasColumnType("longtext");

                    b.Property<string>("EmailAddress")
                        .HasColumnType("longtext");

                    b.Property<string>("IBAN")
                        .HasColumnType("longtext");

                    b.Property<string>("Phonenumber")
                        .HasColumnType("longtext");

                    b.Property<string>("VatNumber")
                        .HasColumnType("longtext");

                    b.Property<string>("Website")
                        .HasColumnType("longtext");

                    b.Property<string>("ZipCode")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("bedrijfsgegevens");

                    b.HasData(
                        new
                        {
                            Id = 1,
                            Address = "Voorbeeldweg 1",
                            City = "Voorbeeldstad",
                            CompanyName = "BelsaTix",
                            EmailAddress = "info@belsatix.example",
                            IBAN = "NL12BANK32456789",
                            Phonenumber = "0200-000000",
                            VatNumber = "12345678",
                            Website = "www.belsatix.example",
                            ZipCode = "1000AA"
                        });
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Bericht", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Message")
                        .HasColumnType("longtext");

                    b.Property<bool>("ShowOnLogin")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Title")
                        .HasColumnType("longtext");

                    b.Property<string>("Url")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("Berichten");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.BestelLijstRegel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Aantal")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("BestellijstId")
                        .HasColumnType("int");

                    b.Property<int>("EenheidId")
                        .HasColumnType("int");

                    b.Property<string>("Omschrijving")
                        .HasColumnType("longtext");

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.Property<int>("ProductId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("BestellijstId");

                    b.HasIndex("EenheidId");

                    b.HasIndex("ProductId");

                    b.ToTable("bestelLijstRegels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Bestellijst", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("bestellijsten");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Betaling", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)");

                    b.Property<int>("FactuurId")
                        .HasColumnType("int");

                    b.Property<DateTime>("StartPaymentDate")
                        .HasColumnType("datetime(6)");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("FactuurId");

                    b.ToTable("Betalingen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Boer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Adres")
                        .HasColumnType("longtext");

                    b.Property<string>("BoerderijNaam")
                        .HasColumnType("longtext");

                    b.Property<int>("ExternalId")
                        .HasColumnType("int");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<string>("Plaats")
                        .HasColumnType("longtext");

                    b.Property<string>("Postcode")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("boeren");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Btw", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Berekening")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("Grootboek")
                        .HasColumnType("int");

                    b.Property<bool>("IsActive")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<int>("Percentage")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("btw");

                    b.HasData(
                        new
                        {
                            Id = 1,
                            Berekening = 1.09m,
                            Grootboek = 1950,
                            IsActive = true,
                            Naam = "9%",
                            Percentage = 9
                        },
                        new
                        {
                            Id = 2,
                            Berekening = 1.21m,
                            Grootboek = 1955,
                            IsActive = true,
                            Naam = "21%",
                            Percentage = 21
                        },
                        new
                        {
                            Id = 3,
                            Berekening = 0m,
                            Grootboek = 1953,
                            IsActive = true,
                            Naam = "0%",
                            Percentage = 0
                        });
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Dier", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("BatchId")
                        .HasColumnType("int");

                    b.Property<int?>("BoerId")
                        .HasColumnType("int");

                    b.Property<string>("DierNummer")
                        .HasColumnType("longtext");

                    b.Property<decimal>("GewichtKoud")
                        .HasColumnType("decimal(65,30)");

                    b.Property<decimal>("GewichtWarm")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("Nummer")
                        .HasColumnType("int");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("BatchId");

                    b.HasIndex("BoerId");

                    b.ToTable("dieren");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.DierSoort", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("dierSoorten");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Eenheid", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("eenheid");

                    b.HasData(
                        new
                        {
                            Id = 1,
                            Naam = "ST"
                        },
                        new
                        {
                            Id = 2,
                            Naam = "GR"
                        });
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Factuur", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("FactuurAanmaakDatum")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime>("FactuurDatum")
                        .HasColumnType("datetime(6)");

                    b.Property<int>("FactuurNummer")
                        .HasColumnType("int");

                    b.Property<bool>("IsExported")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsPaid")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsPaidWithMollie")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("KlantId")
                        .HasColumnType("int");

                    b.Property<Guid>("MailIdentifier")
                        .HasColumnType("char(36)");

                    b.Property<Guid>("PublicIdentifier")
                        .HasColumnType("char(36)");

                    b.HasKey("Id");

                    b.HasIndex("KlantId");

                    b.ToTable("facturen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Gebruiker", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)");

                    b.Property<string>("BonPrinter")
                        .HasColumnType("longtext");

                    b.Property<string>("Email")
                        .HasColumnType("longtext");

                    b.Property<int?>("KlantId")
                        .HasColumnType("int");

                    b.Property<string>("LabelPrinter")
                        .HasColumnType("longtext");

                    b.Property<string>("Name")
                        .HasColumnType("longtext");

                    b.Property<string>("Picture")
                        .HasColumnType("longtext");

                    b.Property<string>("PrintEnvironment")
                        .HasColumnType("longtext");

                    b.Property<string>("Weegschaal")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("KlantId");

                    b.ToTable("gebruikers");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Grootboek", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("BtwId")
                        .HasColumnType("int");

                    b.Property<bool>("IsActive")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsCredit")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsInclusive")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("Nummer")
                        .HasColumnType("int");

                    b.Property<string>("Omschrijving")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("BtwId");

                    b.ToTable("grootboeken");

                    b.HasData(
                        new
                        {
                            Id = 1,
                            BtwId = 1,
                            IsActive = true,
                            IsCredit = true,
                            IsInclusive = false,
                            Nummer = 1950,
                            Omschrijving = "BTW laag"
                        },
                        new
                        {
                            Id = 2,
                            BtwId = 2,
                            IsActive = true,
                            IsCredit = true,
                            IsInclusive = false,
                            Nummer = 1955,
                            Omschrijving = "BTW hoog"
                        },
                        new
                        {
                            Id = 3,
                            BtwId = 3,
                            IsActive = true,
                            IsCredit = true,
                            IsInclusive = false,
                            Nummer = 1953,
                            Omschrijving = "BTW nul"
                        });
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Klant", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Achternaam")
                        .HasColumnType("longtext");

                    b.Property<bool>("AddPaymentLinkToMailTemplate")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Adres")
                        .HasColumnType("longtext");

                    b.Property<string>("AdresToevoeging")
                        .HasColumnType("longtext");

                    b.Property<string>("Bedrijfsnaam")
                        .HasColumnType("longtext");

                    b.Property<int?>("BestellijstId")
                        .HasColumnType("int");

                    b.Property<string>("ContactEmailAdres")
                        .HasColumnType("longtext");

                    b.Property<string>("ContactPersoon")
                        .HasColumnType("longtext");

                    b.Property<string>("ContactTelefoonnummer")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieAdres")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieAdresToevoeging")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieContact")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieEmail")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieHuisnummer")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieHuisnummerToevoeging")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentiePlaats")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentiePostcode")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieStraat")
                        .HasColumnType("longtext");

                    b.Property<string>("CorrespondentieTelefoon")
                        .HasColumnType("longtext");

                    b.Property<int>("DebiteurNummer")
                        .HasColumnType("int");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Email")
                        .HasColumnType("longtext");

                    b.Property<string>("EmailFactuur")
                        .HasColumnType("longtext");

                    b.Property<string>("EmailPakbon")
                        .HasColumnType("longtext");

                    b.Property<string>("Huisnummer")
                        .HasColumnType("longtext");

                    b.Property<string>("HuisnummerToevoeging")
                        .HasColumnType("longtext");

                    b.Property<bool>("IsIncassoKlant")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsParticulier")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<string>("Notitie")
                        .HasColumnType("longtext");

                    b.Property<string>("Plaats")
                        .HasColumnType("longtext");

                    b.Property<string>("Postcode")
                        .HasColumnType("longtext");

                    b.Property<bool>("SendInvoiceDigital")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("SendOrderConfirmation")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("SendPackingSlipDigital")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Straat")
                        .HasColumnType("longtext");

                    b.Property<string>("Telefoon")
                        .HasColumnType("longtext");

                    b.Property<string>("Tussenvoegsel")
                        .HasColumnType("longtext");

                    b.Property<bool>("UseCorrespondentieAdresForInvoice")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Voornaam")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.HasIndex("BestellijstId");

                    b.ToTable("klanten");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Leverancier", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Adres")
                        .HasColumnType("longtext");

                    b.Property<string>("EgNumber")
                        .HasColumnType("longtext");

                    b.Property<bool>("IsActive")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<string>("Plaats")
                        .HasColumnType("longtext");

                    b.Property<string>("Postcode")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("leveranciers");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.MailStatus", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("KlantId")
                        .HasColumnType("int");

                    b.Property<string>("MailAddress")
                        .HasColumnType("longtext");

                    b.Property<Guid>("MailIdentifier")
                        .HasColumnType("char(36)");

                    b.Property<string>("Status")
                        .HasColumnType("longtext");

                    b.Property<string>("Subject")
                        .HasColumnType("longtext");

                    b.Property<DateTime>("Time")
                        .HasColumnType("datetime(6)");

                    b.HasKey("Id");

                    b.HasIndex("KlantId");

                    b.ToTable("MailStatus");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Melding", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<bool>("AdminOnly")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Bericht")
                        .HasColumnType("longtext");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<bool>("IsRead")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Titel")
                        .HasColumnType("longtext");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("meldingen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Order", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("BestelDatum")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("BesteldDoor")
                        .HasColumnType("longtext");

                    b.Property<bool>("Bezorgen")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsVerwerkt")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("KlantId")
                        .HasColumnType("int");

                    b.Property<DateTime>("LeverDatum")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.Property<decimal>("Totaalbedrag")
                        .HasColumnType("decimal(65,30)");

                    b.Property<decimal>("Verzendkosten")
                        .HasColumnType("decimal(65,30)");

                    b.HasKey("Id");

                    b.HasIndex("KlantId");

                    b.ToTable("orders");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.OrderRegel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Aantal")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("EenheidId")
                        .HasColumnType("int");

                    b.Property<string>("Omschrijving")
                        .HasColumnType("longtext");

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.Property<int?>("OrderId")
                        .HasColumnType("int");

                    b.Property<int>("ProductId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("EenheidId");

                    b.HasIndex("OrderId");

                    b.HasIndex("ProductId");

                    b.ToTable("orderregels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Pakbon", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<DateTime?>("Aflevertijd")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime>("Datum")
                        .HasColumnType("datetime(6)");

                    b.Property<int?>("FactuurNummer")
                        .HasColumnType("int");

                    b.Property<bool>("IsClosed")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("KlantId")
                        .HasColumnType("int");

                    b.Property<string>("MailIdentifier")
                        .HasColumnType("longtext");

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.Property<int?>("OrderId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("KlantId");

                    b.HasIndex("OrderId");

                    b.ToTable("pakbonnen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.PakbonRegel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<decimal>("Aantal")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int?>("BatchId")
                        .HasColumnType("int");

                    b.Property<decimal>("Bedrag")
                        .HasColumnType("decimal(65,30)");

                    b.Property<string>("Besteld")
                        .HasColumnType("longtext");

                    b.Property<int>("Btw")
                        .HasColumnType("int");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Eenheid")
                        .HasColumnType("longtext");

                    b.Property<int>("Grootboek")
                        .HasColumnType("int");

                    b.Property<string>("Omschrijving")
                        .HasColumnType("longtext");

                    b.Property<string>("Opmerking")
                        .HasColumnType("longtext");

                    b.Property<int>("PakbonId")
                        .HasColumnType("int");

                    b.Property<decimal>("Prijs")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("ProductId")
                        .HasColumnType("int");

                    b.Property<int?>("VoorrraadRegelId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("BatchId");

                    b.HasIndex("PakbonId");

                    b.HasIndex("ProductId");

                    b.HasIndex("VoorrraadRegelId");

                    b.ToTable("pakbonregels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Product", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Bereiding")
                        .HasColumnType("longtext");

                    b.Property<int?>("BtwId")
                        .HasColumnType("int");

                    b.Property<decimal>("ConsumentPrijs")
                        .HasColumnType("decimal(65,30)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("FotoPad")
                        .HasColumnType("longtext");

                    b.Property<bool>("GebruikProductGroepInfo")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("GrootboekId")
                        .HasColumnType("int");

                    b.Property<decimal>("HorecaPrijs")
                        .HasColumnType("decimal(65,30)");

                    b.Property<int>("Houdbaarheid")
                        .HasColumnType("int");

                    b.Property<bool>("InWeegsysteem")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Ingredienten")
                        .HasColumnType("longtext");

                    b.Property<int?>("LabelId")
                        .HasColumnType("int");

                    b.Property<string>("MetaData")
                        .HasColumnType("longtext");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<string>("Omschrijving")
                        .HasColumnType("longtext");

                    b.Property<bool>("OpHorecaSite")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("OpWebsite")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("ProductMutationId")
                        .HasColumnType("int");

                    b.Property<string>("ProductieNaam")
                        .HasColumnType("longtext");

                    b.Property<int?>("StandaardEenheidId")
                        .HasColumnType("int");

                    b.Property<int?>("StoreWorldNumber")
                        .HasColumnType("int");

                    b.Property<decimal?>("StukGewicht")
                        .HasColumnType("decimal(65,30)");

                    b.Property<bool>("UseForSaleScale")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Id");

                    b.HasIndex("BtwId");

                    b.HasIndex("GrootboekId");

                    b.HasIndex("ProductMutationId");

                    b.HasIndex("StandaardEenheidId");

                    b.ToTable("producten");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductEenheid", b =>
                {
                    b.Property<int>("ProductId")
                        .HasColumnType("int");

                    b.Property<int>("EenheidId")
                        .HasColumnType("int");

                    b.HasKey("ProductId", "EenheidId");

                    b.HasIndex("EenheidId");

                    b.ToTable("productEenheid");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductGroep", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("GroepInformatie")
                        .HasColumnType("longtext");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("productgroepen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductGroepProduct", b =>
                {
                    b.Property<int>("ProductId")
                        .HasColumnType("int");

                    b.Property<int>("ProductgroepId")
                        .HasColumnType("int");

                    b.HasKey("ProductId", "ProductgroepId");

                    b.HasIndex("ProductgroepId");

                    b.ToTable("ProductgroepProduct");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductMutatie", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("BtwId")
                        .HasColumnType("int");

                    b.Property<decimal>("ConsumentPrijs")
                        .HasColumnType("decimal(65,30)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<decimal>("HorecaPrijs")
                        .HasColumnType("decimal(65,30)");

                    b.Property<string>("Ingredienten")
                        .HasColumnType("longtext");

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.Property<bool>("OpSite")
                        .HasColumnType("tinyint(1)");

                    b.Property<int?>("ParentProductId")
                        .HasColumnType("int");

                    b.Property<int?>("StandaardEenheidId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("BtwId");

                    b.HasIndex("ParentProductId");

                    b.HasIndex("StandaardEenheidId");

                    b.ToTable("productMutaties");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductRelation", b =>
                {
                    b.Property<int>("ParentProductId")
                        .HasColumnType("int");

                    b.Property<int>("ChildProductId")
                        .HasColumnType("int");

                    b.HasKey("ParentProductId", "ChildProductId");

                    b.HasIndex("ChildProductId");

                    b.ToTable("ProductRelations");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.PushSubscription", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("char(36)");

                    b.Property<string>("Auth")
                        .HasColumnType("longtext");

                    b.Property<string>("Endpoint")
                        .HasColumnType("longtext");

                    b.Property<bool>("IsAdmin")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("P256DH")
                        .HasColumnType("longtext");

                    b.Property<int>("UserId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("pushSubscription");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Ras", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<string>("Naam")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("rassen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Settings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("BaudRateBonPrinter")
                        .HasColumnType("int");

                    b.Property<int>("BaudRateLabelPrinter")
                        .HasColumnType("int");

                    b.Property<string>("BonPrinter")
                        .HasColumnType("longtext");

                    b.Property<string>("Environment")
                        .HasColumnType("longtext");

                    b.Property<int>("Factuurnummer")
                        .HasColumnType("int");

                    b.Property<string>("InvoiceLogo")
                        .HasColumnType("longtext");

                    b.Property<string>("LabelPrinter")
                        .HasColumnType("longtext");

                    b.Property<string>("MollieApiKey")
                        .HasColumnType("longtext");

                    b.Property<string>("MyParcelApiKey")
                        .HasColumnType("longtext");

                    b.Property<string>("OrderMailTekst")
                        .HasColumnType("longtext");

                    b.Property<string>("PakbonMailTekst")
                        .HasColumnType("longtext");

                    b.Property<string>("PostnlApiKey")
                        .HasColumnType("longtext");

                    b.Property<string>("PostnlCustomerCode")
                        .HasColumnType("longtext");

                    b.Property<string>("PostnlCustomerNumber")
                        .HasColumnType("longtext");

                    b.Property<string>("PostnlLocationCode")
                        .HasColumnType("longtext");

                    b.Property<int>("ShipmentProvider")
                        .HasColumnType("int");

                    b.Property<string>("SnelStartApiKey")
                        .HasColumnType("longtext");

                    b.Property<string>("Weegschaal")
                        .HasColumnType("longtext");

                    b.HasKey("Id");

                    b.ToTable("settings");

                    b.HasData(
                        new
                        {
                            Id = 1,
                            BaudRateBonPrinter = 9600,
                            BaudRateLabelPrinter = 9600,
                            Factuurnummer = 1,
                            ShipmentProvider = 0
                        });
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Verzendlabel", b =>
                {
                    b.Property<string>("Barcode")
                        .HasColumnType("varchar(255)");

                    b.Property<string>("AdresToevoeging")
                        .HasColumnType("longtext");

                    b.Property<DateTime>("ChangedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime>("CreatedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime?>("DeletedOn")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime?>("DeliveredOn")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Email")
                        .HasColumnType("longtext");

                    b.Property<string>("Gewicht")
                        .HasColumnType("longtext");

                    b.Property<string>("Huisnummer")
                        .HasColumnType("longtext");

                    b.Property<string>("HuisnummerToevoeging")
                        .HasColumnType("longtext");

                    b.Property<int?>("Id")
                        .HasColumnType("int");

                    b.Property<string>("KlantNaam")
                        .HasColumnType("longtext");

                    b.Property<int?>("PakbonId")
                        .HasColumnType("int");

                    b.Property<string>("Phone")
                        .HasColumnType("longtext");

                    b.Property<string>("Plaats")
                        .HasColumnType("longtext");

                    b.Property<string>("Postcode")
                        .HasColumnType("longtext");

                    b.Property<string>("PrintCommand")
                        .HasColumnType("longtext");

                    b.Property<string>("Straat")
                        .HasColumnType("longtext");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Barcode");

                    b.HasIndex("PakbonId");

                    b.ToTable("verzendlabel");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.VerzendlabelStatus", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int>("StatusCode")
                        .HasColumnType("int");

                    b.Property<DateTime>("UpdateTijd")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("VerzendlabelBarcode")
                        .HasColumnType("varchar(255)");

                    b.HasKey("Id");

                    b.HasIndex("VerzendlabelBarcode");

                    b.ToTable("VerzendlabelStatus");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Voorraad", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    MySqlPropertyBuilderExtensions.UseMySqlIdentityColumn(b.Property<int>("Id"));

                    b.Property<int?>("BatchId")
                        .HasColumnType("int");

                    b.Property<int?>("BronVoorraadId")
                        .HasColumnType("int");

                    b.Property<int?>("DierId")
                        .HasColumnType("int");

                    b.Property<decimal>("Gewicht")
                        .HasColumnType("decimal(65,30)");

                    b.Property<DateTime>("MutatieTijd")
                        .HasColumnType("datetime(6)");

                    b.Property<int?>("ProductId")
                        .HasColumnType("int");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.Property<DateTime?>("Tht")
                        .HasColumnType("datetime(6)");

                    b.HasKey("Id");

                    b.HasIndex("BatchId");

                    b.HasIndex("BronVoorraadId");

                    b.HasIndex("DierId");

                    b.HasIndex("ProductId");

                    b.ToTable("voorraad");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Batch", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Boer", "Boer")
                        .WithMany()
                        .HasForeignKey("BoerId");

                    b.HasOne("Slagerij.Core.Data.Models.DierSoort", "DierSoort")
                        .WithMany()
                        .HasForeignKey("DierSoortId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Leverancier", "Leveracier")
                        .WithMany()
                        .HasForeignKey("LeveracierId");

                    b.HasOne("Slagerij.Core.Data.Models.Ras", "Ras")
                        .WithMany()
                        .HasForeignKey("RasId");

                    b.Navigation("Boer");

                    b.Navigation("DierSoort");

                    b.Navigation("Leveracier");

                    b.Navigation("Ras");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.BestelLijstRegel", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Bestellijst", null)
                        .WithMany("OrderRegels")
                        .HasForeignKey("BestellijstId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Eenheid", "Eenheid")
                        .WithMany()
                        .HasForeignKey("EenheidId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Product", "Product")
                        .WithMany()
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Eenheid");

                    b.Navigation("Product");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Betaling", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Factuur", null)
                        .WithMany("Payments")
                        .HasForeignKey("FactuurId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Dier", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Batch", "Batch")
                        .WithMany()
                        .HasForeignKey("BatchId");

                    b.HasOne("Slagerij.Core.Data.Models.Boer", "Boer")
                        .WithMany()
                        .HasForeignKey("BoerId");

                    b.Navigation("Batch");

                    b.Navigation("Boer");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Factuur", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Klant", "Klant")
                        .WithMany()
                        .HasForeignKey("KlantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Klant");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Gebruiker", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Klant", "Klant")
                        .WithMany()
                        .HasForeignKey("KlantId");

                    b.Navigation("Klant");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Grootboek", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Btw", "Btw")
                        .WithMany()
                        .HasForeignKey("BtwId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Btw");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Klant", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Bestellijst", "Bestellijst")
                        .WithMany()
                        .HasForeignKey("BestellijstId");

                    b.Navigation("Bestellijst");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.MailStatus", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Klant", "Klant")
                        .WithMany()
                        .HasForeignKey("KlantId");

                    b.Navigation("Klant");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Order", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Klant", "Klant")
                        .WithMany()
                        .HasForeignKey("KlantId");

                    b.Navigation("Klant");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.OrderRegel", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Eenheid", "Eenheid")
                        .WithMany()
                        .HasForeignKey("EenheidId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Order", null)
                        .WithMany("OrderRegels")
                        .HasForeignKey("OrderId");

                    b.HasOne("Slagerij.Core.Data.Models.Product", "Product")
                        .WithMany()
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Eenheid");

                    b.Navigation("Product");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Pakbon", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Klant", "Klant")
                        .WithMany()
                        .HasForeignKey("KlantId");

                    b.HasOne("Slagerij.Core.Data.Models.Order", "Order")
                        .WithMany()
                        .HasForeignKey("OrderId");

                    b.Navigation("Klant");

                    b.Navigation("Order");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.PakbonRegel", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Batch", "Batch")
                        .WithMany()
                        .HasForeignKey("BatchId");

                    b.HasOne("Slagerij.Core.Data.Models.Pakbon", null)
                        .WithMany("Regels")
                        .HasForeignKey("PakbonId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Product", "Product")
                        .WithMany()
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Voorraad", "VoorrraadRegel")
                        .WithMany()
                        .HasForeignKey("VoorrraadRegelId");

                    b.Navigation("Batch");

                    b.Navigation("Product");

                    b.Navigation("VoorrraadRegel");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Product", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Btw", "Btw")
                        .WithMany()
                        .HasForeignKey("BtwId");

                    b.HasOne("Slagerij.Core.Data.Models.Grootboek", "Grootboek")
                        .WithMany()
                        .HasForeignKey("GrootboekId");

                    b.HasOne("Slagerij.Core.Data.Models.Product", "ProductMutation")
                        .WithMany()
                        .HasForeignKey("ProductMutationId");

                    b.HasOne("Slagerij.Core.Data.Models.Eenheid", "StandaardEenheid")
                        .WithMany()
                        .HasForeignKey("StandaardEenheidId");

                    b.Navigation("Btw");

                    b.Navigation("Grootboek");

                    b.Navigation("ProductMutation");

                    b.Navigation("StandaardEenheid");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductEenheid", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Eenheid", "Eenheid")
                        .WithMany()
                        .HasForeignKey("EenheidId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Product", null)
                        .WithMany("ProductEenheden")
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Eenheid");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductGroepProduct", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Product", null)
                        .WithMany("ProductGroepen")
                        .HasForeignKey("ProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.ProductGroep", "Productgroep")
                        .WithMany()
                        .HasForeignKey("ProductgroepId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Productgroep");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductMutatie", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Btw", "Btw")
                        .WithMany()
                        .HasForeignKey("BtwId");

                    b.HasOne("Slagerij.Core.Data.Models.Product", "ParentProduct")
                        .WithMany()
                        .HasForeignKey("ParentProductId");

                    b.HasOne("Slagerij.Core.Data.Models.Eenheid", "StandaardEenheid")
                        .WithMany()
                        .HasForeignKey("StandaardEenheidId");

                    b.Navigation("Btw");

                    b.Navigation("ParentProduct");

                    b.Navigation("StandaardEenheid");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.ProductRelation", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Product", "ChildProduct")
                        .WithMany("ProductAsParent")
                        .HasForeignKey("ChildProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("Slagerij.Core.Data.Models.Product", "ParentProduct")
                        .WithMany("ProducsAsChild")
                        .HasForeignKey("ParentProductId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("ChildProduct");

                    b.Navigation("ParentProduct");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Verzendlabel", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Pakbon", null)
                        .WithMany("Verzendlabels")
                        .HasForeignKey("PakbonId");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.VerzendlabelStatus", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Verzendlabel", null)
                        .WithMany("Verzendstatussen")
                        .HasForeignKey("VerzendlabelBarcode");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Voorraad", b =>
                {
                    b.HasOne("Slagerij.Core.Data.Models.Batch", "Batch")
                        .WithMany()
                        .HasForeignKey("BatchId");

                    b.HasOne("Slagerij.Core.Data.Models.Voorraad", "BronVoorraad")
                        .WithMany()
                        .HasForeignKey("BronVoorraadId");

                    b.HasOne("Slagerij.Core.Data.Models.Dier", "Dier")
                        .WithMany()
                        .HasForeignKey("DierId");

                    b.HasOne("Slagerij.Core.Data.Models.Product", "Product")
                        .WithMany()
                        .HasForeignKey("ProductId");

                    b.Navigation("Batch");

                    b.Navigation("BronVoorraad");

                    b.Navigation("Dier");

                    b.Navigation("Product");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Bestellijst", b =>
                {
                    b.Navigation("OrderRegels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Factuur", b =>
                {
                    b.Navigation("Payments");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Order", b =>
                {
                    b.Navigation("OrderRegels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Pakbon", b =>
                {
                    b.Navigation("Regels");

                    b.Navigation("Verzendlabels");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Product", b =>
                {
                    b.Navigation("ProducsAsChild");

                    b.Navigation("ProductAsParent");

                    b.Navigation("ProductEenheden");

                    b.Navigation("ProductGroepen");
                });

            modelBuilder.Entity("Slagerij.Core.Data.Models.Verzendlabel", b =>
                {
                    b.Navigation("Verzendstatussen");
                });
#pragma warning restore 612, 618
        }
    }
}
