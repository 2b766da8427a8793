/*
 * Creates the full MySQL schema for the application's Entity Framework Core model. Up sets the
 * database character set and creates each table with its columns, primary key and foreign keys. It
 * then seeds a few reference rows and adds non-unique indexes on foreign-key columns. Tables are
 * created in dependency order, each principal table before any table whose foreign key names it,
 * and the grootboeken seed follows the btw rows it points to. Down drops every table Up created,
 * dependents before principals, so no drop is refused by a remaining constraint. The migrations
 * runner calls Up to apply and Down to revert, and the two share no state but the database.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Slagerij.Core.Data.Migrations
{
    public partial class initial : Migration
    {
        /// <summary>
        /// Runs as one sequence of operations that the migrations runner turns into MySQL
        /// statements, in the order written here. Order matters in three places: a table must come
        /// after every table its foreign keys name, seed rows must come after the rows they point
        /// to, and indexes need their tables to exist. Moving a CreateTable above one of its
        /// principal tables makes that statement fail, because the referenced table does not exist
        /// yet. MySQL commits each table change on its own, so a failure partway through leaves the
        /// earlier tables in place.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Sets utf8mb4 as the database's default character set. Every table and every string
            // column below also carries its own utf8mb4 annotation, so none of them depends on
            // this default. utf8mb4 stores up to four bytes per character, which covers characters
            // outside the Basic Multilingual Plane such as emoji.
            migrationBuilder.AlterDatabase()
                .Annotation("MySql:CharSet", "utf8mb4");

            // Alert rows get an AUTO_INCREMENT int key from the IdentityColumn strategy, so
            // inserts leave Id unset and MySQL assigns the next number. VolgNummer is a Guid
            // stored as char(36): its text form is 32 hex digits plus 4 hyphens, 36 characters in
            // all. The ascii_general_ci collation keeps it at one byte per character and compares
            // it without regard to case. It has no unique constraint, so two rows may carry the
            // same VolgNummer.
            migrationBuilder.CreateTable(
                name: "Alert",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    VolgNummer = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Title = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Aangemaakt = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    IsRead = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Level = table.Column<int>(type: "int", nullable: false),
                    Data = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Primary key on the identity column. InnoDB clusters each table by its
                    // primary key, so rows are stored in Id order; the same pattern repeats for
                    // every identity-keyed table below.
                    table.PrimaryKey("PK_Alert", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Holds company details. No constraint limits the table to one row; the row present
            // after migration comes from the seed insert near the end of Up, which uses Id 1.
            // Every string column is nullable longtext, which MySQL cannot index without a prefix
            // length, so none of these columns can serve as a key as declared.
            migrationBuilder.CreateTable(
                name: "bedrijfsgegevens",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    CompanyName = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Address = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ZipCode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    City = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Website = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Phonenumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EmailAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IBAN = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    VatNumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EgNummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_bedrijfsgegevens", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Berichten rows keep a Title, a Message, an optional Url and a required ShowOnLogin
            // flag. CreatedOn and DeletedOn are both non-nullable datetime(6), so each row holds a
            // value in both. datetime(6) keeps six fractional second digits, for example
            // 14:05:09.123456.
            migrationBuilder.CreateTable(
                name: "Berichten",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Title = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Message = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Url = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ShowOnLogin = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Berichten", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // bestellijsten holds only a key and an optional Opmerking; the rest of its data sits
            // in tables that point here. klanten.BestellijstId and bestelLijstRegels.BestellijstId
            // both reference it, which is why it is created before both of them and dropped last
            // in Down.
            migrationBuilder.CreateTable(
                name: "bestellijsten",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_bestellijsten", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // boeren is the principal table for batch.BoerId and dieren.BoerId, neither of which
            // cascades. ExternalId is a required int with no unique index, so two rows may carry
            // the same ExternalId.
            migrationBuilder.CreateTable(
                name: "boeren",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Adres = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Postcode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Plaats = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BoerderijNaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExternalId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_boeren", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // btw rows hold a whole-number Percentage and a Berekening of type decimal(65,30): 65
            // digits in total, 30 after the point, leaving 35 before it. In the seeded rows for 9
            // and 21, Berekening equals 1 + Percentage / 100, giving 1.09 and 1.21. Grootboek is a
            // plain int with no foreign key; the seed gives it the same numbers as
            // grootboeken.Nummer, but nothing in the schema keeps the two in step. grootboeken,
            // producten and productMutaties all reference this table, so it must exist before
            // them.
            migrationBuilder.CreateTable(
                name: "btw",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Percentage = table.Column<int>(type: "int", nullable: false),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Berekening = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Grootboek = table.Column<int>(type: "int", nullable: false),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_btw", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // dierSoorten is referenced by batch.DierSoortId, a required key with cascade delete.
            // Deleting a dierSoorten row therefore removes every batch row that uses it. The whole
            // delete fails if dieren, voorraad or pakbonregels rows still point at one of those
            // batch rows.
            migrationBuilder.CreateTable(
                name: "dierSoorten",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dierSoorten", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // eenheid is referenced by five tables. producten and productMutaties reach it through
            // optional StandaardEenheidId keys with no delete action. bestelLijstRegels,
            // orderregels and productEenheid use required keys that cascade. Deleting an eenheid
            // row therefore removes the bestelLijstRegels, orderregels and productEenheid rows
            // that use it, but the delete fails while any producten or productMutaties row names
            // it as StandaardEenheidId.
            migrationBuilder.CreateTable(
                name: "eenheid",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_eenheid", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // leveranciers is referenced only by batch.LeveracierId, an optional key with no
            // delete action, so a leveranciers row cannot be deleted while a batch row names it.
            // IsActive is a required flag and EgNumber is nullable text; neither ties to another
            // table.
            migrationBuilder.CreateTable(
                name: "leveranciers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Adres = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Plaats = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Postcode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    EgNumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_leveranciers", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // meldingen has no foreign keys in or out. IsRead, Type and AdminOnly are
            // non-nullable, so every row carries a value for each. Type is a plain int with no
            // check constraint, so the database accepts any int there.
            migrationBuilder.CreateTable(
                name: "meldingen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    CreatedOn = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Titel = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Bericht = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsRead = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    AdminOnly = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_meldingen", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // productgroepen links to producten only through the join table ProductgroepProduct,
            // which cascades from both sides. Deleting a productgroepen row therefore removes its
            // memberships but leaves the producten rows themselves.
            migrationBuilder.CreateTable(
                name: "productgroepen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    GroepInformatie = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_productgroepen", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // pushSubscription has a Guid key with no value-generation annotation, so the
            // application supplies each Id. Endpoint, P256DH and Auth are nullable text. UserId is
            // a required int with no foreign key, so the database does not check it against any
            // table.
            migrationBuilder.CreateTable(
                name: "pushSubscription",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Endpoint = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    P256DH = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Auth = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    UserId = table.Column<int>(type: "int", nullable: false),
                    IsAdmin = table.Column<bool>(type: "tinyint(1)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_pushSubscription", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // rassen is referenced by batch.RasId, an optional key with no delete action. A batch
            // row may leave RasId null, and a rassen row cannot be deleted while any batch row
            // names it.
            migrationBuilder.CreateTable(
                name: "rassen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_rassen", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // settings holds scalar configuration and is seeded later with a single row whose Id
            // is 1. The two baud-rate columns and ShipmentProvider are required ints with no check
            // constraint. The printer and Weegschaal columns are text, and the four columns whose
            // names end in ApiKey are nullable longtext.
            migrationBuilder.CreateTable(
                name: "settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Factuurnummer = table.Column<int>(type: "int", nullable: false),
                    PakbonMailTekst = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    OrderMailTekst = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LabelPrinter = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaudRateLabelPrinter = table.Column<int>(type: "int", nullable: false),
                    BonPrinter = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BaudRateBonPrinter = table.Column<int>(type: "int", nullable: false),
                    Weegschaal = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Environment = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    SnelStartApiKey = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InvoiceLogo = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PostnlApiKey = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MyParcelApiKey = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ShipmentProvider = table.Column<int>(type: "int", nullable: false),
                    PostnlCustomerCode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PostnlCustomerNumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PostnlLocationCode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MollieApiKey = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_settings", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // klanten carries two parallel address groups: the plain one (Adres, Straat,
            // Huisnummer, HuisnummerToevoeging, AdresToevoeging, Postcode, Plaats) and the one
            // prefixed Correspondentie. The UseCorrespondentieAdresForInvoice flag sits beside
            // them, and the schema requires neither group to be filled. DeletedOn is nullable, so
            // both null and a set timestamp are valid. DebiteurNummer is a required int with no
            // unique index, so duplicates are accepted.
            migrationBuilder.CreateTable(
                name: "klanten",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Voornaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Tussenvoegsel = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Achternaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Bedrijfsnaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Adres = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Straat = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Huisnummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HuisnummerToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AdresToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Postcode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Plaats = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Telefoon = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Email = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EmailPakbon = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EmailFactuur = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DebiteurNummer = table.Column<int>(type: "int", nullable: false),
                    IsParticulier = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsIncassoKlant = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SendInvoiceDigital = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SendPackingSlipDigital = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    SendOrderConfirmation = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    UseCorrespondentieAdresForInvoice = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    AddPaymentLinkToMailTemplate = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ContactPersoon = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ContactEmailAdres = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ContactTelefoonnummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Notitie = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieAdres = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieStraat = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieHuisnummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieHuisnummerToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieAdresToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentiePostcode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentiePlaats = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieEmail = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieTelefoon = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CorrespondentieContact = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    BestellijstId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_klanten", x => x.Id);
                    // No onDelete is given, so the builder's default, NoAction, applies. In MySQL
                    // that acts like RESTRICT, so deleting a bestellijsten row fails while any
                    // klanten row still points to it. Because bestellijsten is created earlier in
                    // Up, this constraint can be declared inside the same CREATE TABLE.
                    table.ForeignKey(
                        name: "FK_klanten_bestellijsten_BestellijstId",
                        column: x => x.BestellijstId,
                        principalTable: "bestellijsten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each grootboeken row has a Nummer and three required flags, and must name a btw row
            // through the required BtwId. Nummer has no unique index. The table is created after
            // btw because of that key, and producten.GrootboekId later points back here.
            migrationBuilder.CreateTable(
                name: "grootboeken",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Nummer = table.Column<int>(type: "int", nullable: false),
                    Omschrijving = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsCredit = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsInclusive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsActive = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BtwId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_grootboeken", x => x.Id);
                    // Cascade: deleting a btw row deletes its grootboeken rows.
                    // producten.GrootboekId references grootboeken with NoAction, so that cascade
                    // is refused, and the btw delete with it, while any producten row uses one of
                    // those rows. producten.BtwId and productMutaties.BtwId add the same
                    // restriction on the btw row directly.
                    table.ForeignKey(
                        name: "FK_grootboeken_btw_BtwId",
                        column: x => x.BtwId,
                        principalTable: "btw",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each batch row requires a DierSoortId, while BoerId, LeveracierId and RasId are
            // nullable. The Land and EgNummer columns are free text that references no other
            // table. This table must come after boeren, dierSoorten, leveranciers and rassen, the
            // four tables its keys name.
            migrationBuilder.CreateTable(
                name: "batch",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Datum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    IsClosed = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    RegistratieNummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ExternBatchNummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LandGeboren = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LandGemest = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LandGeslacht = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EgNummerSlachthuis = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EgNummerUitsnijderij = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LandUitgebeend = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    RasId = table.Column<int>(type: "int", nullable: true),
                    DierSoortId = table.Column<int>(type: "int", nullable: false),
                    BoerId = table.Column<int>(type: "int", nullable: true),
                    LeveracierId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_batch", x => x.Id);
                    // The optional BoerId link has no delete action, so a boeren row cannot be
                    // deleted while any batch row names it.
                    table.ForeignKey(
                        name: "FK_batch_boeren_BoerId",
                        column: x => x.BoerId,
                        principalTable: "boeren",
                        principalColumn: "Id");
                    // The one cascading key on batch: deleting a dierSoorten row deletes the batch
                    // rows that use it. The cascade stops there, because dieren, voorraad and
                    // pakbonregels reference batch with NoAction. If any of them points at one of
                    // those batch rows, the whole delete fails.
                    table.ForeignKey(
                        name: "FK_batch_dierSoorten_DierSoortId",
                        column: x => x.DierSoortId,
                        principalTable: "dierSoorten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The column name LeveracierId appears here, in this constraint's name, and in
                    // the index IX_batch_LeveracierId below, so all three are tied to the same
                    // spelling.
                    table.ForeignKey(
                        name: "FK_batch_leveranciers_LeveracierId",
                        column: x => x.LeveracierId,
                        principalTable: "leveranciers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_batch_rassen_RasId",
                        column: x => x.RasId,
                        principalTable: "rassen",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each facturen row requires a klanten row. FactuurNummer is a required int with no
            // unique index; settings has its own Factuurnummer column, but nothing in the schema
            // ties the two together. PublicIdentifier and MailIdentifier are required char(36)
            // Guids without unique indexes. The boolean flags are tinyint(1), stored as 0 or 1.
            migrationBuilder.CreateTable(
                name: "facturen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    FactuurNummer = table.Column<int>(type: "int", nullable: false),
                    FactuurAanmaakDatum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    FactuurDatum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    KlantId = table.Column<int>(type: "int", nullable: false),
                    IsExported = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsPaid = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    IsPaidWithMollie = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    PublicIdentifier = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    MailIdentifier = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_facturen", x => x.Id);
                    // Cascade from klanten: deleting a klanten row deletes its facturen, and
                    // Betalingen cascades from facturen, so one klanten delete also removes the
                    // Betalingen rows of those facturen. The same delete still fails if any
                    // gebruikers, MailStatus, orders or pakbonnen row points to the klanten row,
                    // since those keys use NoAction.
                    table.ForeignKey(
                        name: "FK_facturen_klanten_KlantId",
                        column: x => x.KlantId,
                        principalTable: "klanten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // gebruikers has an application-supplied Guid key with no generation annotation.
            // KlantId is optional, so a row may exist with no klanten link. The PrintEnvironment,
            // BonPrinter, LabelPrinter and Weegschaal columns are per-row text; they share names
            // with columns in settings but have no link to them.
            migrationBuilder.CreateTable(
                name: "gebruikers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Name = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Email = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Picture = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    PrintEnvironment = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BonPrinter = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    LabelPrinter = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Weegschaal = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    KlantId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_gebruikers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_gebruikers_klanten_KlantId",
                        column: x => x.KlantId,
                        principalTable: "klanten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each MailStatus row stores a Status text, a required Time, a Subject and a
            // MailAddress. MailIdentifier is a required char(36) with no foreign key and no unique
            // index, so several rows may share one identifier. It can match the MailIdentifier
            // values in facturen only by equal value, not through a declared constraint.
            migrationBuilder.CreateTable(
                name: "MailStatus",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    MailIdentifier = table.Column<Guid>(type: "char(36)", nullable: false, collation: "ascii_general_ci"),
                    Status = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Time = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    KlantId = table.Column<int>(type: "int", nullable: true),
                    Subject = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    MailAddress = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MailStatus", x => x.Id);
                    // Optional KlantId with NoAction: a klanten row cannot be deleted while
                    // MailStatus rows point to it, even though the facturen rows of the same
                    // klanten row would cascade.
                    table.ForeignKey(
                        name: "FK_MailStatus_klanten_KlantId",
                        column: x => x.KlantId,
                        principalTable: "klanten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // orders stores its amounts as decimal(65,30); a Totaalbedrag of 12.50 is kept with 30
            // fractional digits, as 12.500000000000000000000000000000. KlantId is optional, so an
            // orders row may have no klanten link. Bezorgen and IsVerwerkt are required flags.
            migrationBuilder.CreateTable(
                name: "orders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    BestelDatum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    LeverDatum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Totaalbedrag = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Verzendkosten = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Bezorgen = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    BesteldDoor = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    IsVerwerkt = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    KlantId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_orders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_orders_klanten_KlantId",
                        column: x => x.KlantId,
                        principalTable: "klanten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // producten is referenced by bestelLijstRegels, orderregels, pakbonregels,
            // productEenheid, ProductgroepProduct, productMutaties, ProductRelations, voorraad and
            // itself. Its own four keys are all nullable and none cascades, so a row may exist
            // with no eenheid, btw, grootboeken or ProductMutationId link. StukGewicht is a
            // nullable decimal while both prices are required. StoreWorldNumber and LabelId are
            // plain nullable ints with no foreign key.
            migrationBuilder.CreateTable(
                name: "producten",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    MetaData = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Omschrijving = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Bereiding = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    InWeegsysteem = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    ProductieNaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ConsumentPrijs = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    HorecaPrijs = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    OpWebsite = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    OpHorecaSite = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    GebruikProductGroepInfo = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    StukGewicht = table.Column<decimal>(type: "decimal(65,30)", nullable: true),
                    Ingredienten = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FotoPad = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Houdbaarheid = table.Column<int>(type: "int", nullable: false),
                    UseForSaleScale = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    StoreWorldNumber = table.Column<int>(type: "int", nullable: true),
                    LabelId = table.Column<int>(type: "int", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    StandaardEenheidId = table.Column<int>(type: "int", nullable: true),
                    BtwId = table.Column<int>(type: "int", nullable: true),
                    GrootboekId = table.Column<int>(type: "int", nullable: true),
                    ProductMutationId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_producten", x => x.Id);
                    table.ForeignKey(
                        name: "FK_producten_btw_BtwId",
                        column: x => x.BtwId,
                        principalTable: "btw",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_producten_eenheid_StandaardEenheidId",
                        column: x => x.StandaardEenheidId,
                        principalTable: "eenheid",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_producten_grootboeken_GrootboekId",
                        column: x => x.GrootboekId,
                        principalTable: "grootboeken",
                        principalColumn: "Id");
                    // Self-reference: ProductMutationId points to another producten row, and
                    // nothing stops it naming its own row. With NoAction, a producten row cannot
                    // be deleted while another row names it here; that reference has to be cleared
                    // first. productMutaties.ParentProductId is a separate link from
                    // productMutaties back to producten, not this column.
                    table.ForeignKey(
                        name: "FK_producten_producten_ProductMutationId",
                        column: x => x.ProductMutationId,
                        principalTable: "producten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // dieren rows hold two required weights, GewichtKoud and GewichtWarm, and optional
            // links to batch and boeren, neither of which cascades. Type and Nummer are required
            // ints with no check or unique constraint. voorraad.DierId references this table, so
            // Down must drop dieren after voorraad.
            migrationBuilder.CreateTable(
                name: "dieren",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Nummer = table.Column<int>(type: "int", nullable: false),
                    GewichtKoud = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    GewichtWarm = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    DierNummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BatchId = table.Column<int>(type: "int", nullable: true),
                    BoerId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_dieren", x => x.Id);
                    table.ForeignKey(
                        name: "FK_dieren_batch_BatchId",
                        column: x => x.BatchId,
                        principalTable: "batch",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_dieren_boeren_BoerId",
                        column: x => x.BoerId,
                        principalTable: "boeren",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Betalingen is keyed by a string rather than an identity int, so the application
            // supplies each Id. The key is varchar(255) because MySQL cannot index a longtext
            // column without a prefix length; 255 utf8mb4 characters take at most 255 × 4 = 1020
            // bytes in the index. StartPaymentDate and the int Status are required.
            migrationBuilder.CreateTable(
                name: "Betalingen",
                columns: table => new
                {
                    Id = table.Column<string>(type: "varchar(255)", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Status = table.Column<int>(type: "int", nullable: false),
                    FactuurId = table.Column<int>(type: "int", nullable: false),
                    StartPaymentDate = table.Column<DateTime>(type: "datetime(6)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Betalingen", x => x.Id);
                    // Cascade from facturen; together with the facturen cascade from klanten this
                    // forms a two-step chain, klanten to facturen to Betalingen.
                    table.ForeignKey(
                        name: "FK_Betalingen_facturen_FactuurId",
                        column: x => x.FactuurId,
                        principalTable: "facturen",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // pakbonnen rows optionally link to orders and klanten. Neither key cascades, so
            // deleting an orders or klanten row still named here fails. FactuurNummer is a
            // nullable int with no foreign key to facturen. MailIdentifier is nullable longtext
            // rather than the char(36) Guid used in facturen and MailStatus, so any comparison
            // with those columns works on text values only.
            migrationBuilder.CreateTable(
                name: "pakbonnen",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    OrderId = table.Column<int>(type: "int", nullable: true),
                    KlantId = table.Column<int>(type: "int", nullable: true),
                    Aflevertijd = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    Datum = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    FactuurNummer = table.Column<int>(type: "int", nullable: true),
                    IsClosed = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    MailIdentifier = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Primary key only; verzendlabel.PakbonId and pakbonregels.PakbonId later
                    // point here, which is why pakbonnen is created before both.
                    table.PrimaryKey("PK_pakbonnen", x => x.Id);
                    table.ForeignKey(
                        name: "FK_pakbonnen_klanten_KlantId",
                        column: x => x.KlantId,
                        principalTable: "klanten",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_pakbonnen_orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "orders",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each bestelLijstRegels row requires a bestellijsten, an eenheid and a producten row,
            // and each of the three keys cascades. Deleting any one of those principal rows
            // removes the lines that use it. Aantal is a required decimal(65,30).
            migrationBuilder.CreateTable(
                name: "bestelLijstRegels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Omschrijving = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Aantal = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    BestellijstId = table.Column<int>(type: "int", nullable: false),
                    EenheidId = table.Column<int>(type: "int", nullable: false),
                    ProductId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_bestelLijstRegels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_bestelLijstRegels_bestellijsten_BestellijstId",
                        column: x => x.BestellijstId,
                        principalTable: "bestellijsten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_bestelLijstRegels_eenheid_EenheidId",
                        column: x => x.EenheidId,
                        principalTable: "eenheid",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_bestelLijstRegels_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // orderregels requires eenheid and producten rows through cascading keys, while
            // OrderId is nullable with no delete action. Deleting a producten or eenheid row
            // removes its orderregels rows, but deleting an orders row fails while lines still
            // point to it. Those lines have to be removed or their OrderId set to null first.
            migrationBuilder.CreateTable(
                name: "orderregels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Omschrijving = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Aantal = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    EenheidId = table.Column<int>(type: "int", nullable: false),
                    ProductId = table.Column<int>(type: "int", nullable: false),
                    OrderId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_orderregels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_orderregels_eenheid_EenheidId",
                        column: x => x.EenheidId,
                        principalTable: "eenheid",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_orderregels_orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "orders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_orderregels_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // productEenheid is a join table between producten and eenheid with no other columns.
            // Its composite key (ProductId, EenheidId) allows each pair once: ProductId 5 with
            // EenheidId 2 can appear once, while ProductId 5 with EenheidId 1 is a separate row.
            // Both keys cascade, so deleting either side removes the pairing.
            migrationBuilder.CreateTable(
                name: "productEenheid",
                columns: table => new
                {
                    ProductId = table.Column<int>(type: "int", nullable: false),
                    EenheidId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_productEenheid", x => new { x.ProductId, x.EenheidId });
                    table.ForeignKey(
                        name: "FK_productEenheid_eenheid_EenheidId",
                        column: x => x.EenheidId,
                        principalTable: "eenheid",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_productEenheid_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // ProductgroepProduct joins producten and productgroepen with the key (ProductId,
            // ProductgroepId), so a producten row belongs to a given productgroepen row at most
            // once. ProductId leads the key, which is why only ProductgroepId receives a separate
            // index later.
            migrationBuilder.CreateTable(
                name: "ProductgroepProduct",
                columns: table => new
                {
                    ProductId = table.Column<int>(type: "int", nullable: false),
                    ProductgroepId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductgroepProduct", x => new { x.ProductId, x.ProductgroepId });
                    table.ForeignKey(
                        name: "FK_ProductgroepProduct_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductgroepProduct_productgroepen_ProductgroepId",
                        column: x => x.ProductgroepId,
                        principalTable: "productgroepen",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // productMutaties rows point to an optional parent producten row, an optional eenheid
            // and an optional btw row, with no delete action on any of them. None of those
            // principal rows can be deleted while a productMutaties row names it. DeletedOn is
            // nullable, both prices are required decimals and OpSite is a required flag.
            migrationBuilder.CreateTable(
                name: "productMutaties",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Naam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    ConsumentPrijs = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    HorecaPrijs = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Ingredienten = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    OpSite = table.Column<bool>(type: "tinyint(1)", nullable: false),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    ParentProductId = table.Column<int>(type: "int", nullable: true),
                    StandaardEenheidId = table.Column<int>(type: "int", nullable: true),
                    BtwId = table.Column<int>(type: "int", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_productMutaties", x => x.Id);
                    table.ForeignKey(
                        name: "FK_productMutaties_btw_BtwId",
                        column: x => x.BtwId,
                        principalTable: "btw",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_productMutaties_eenheid_StandaardEenheidId",
                        column: x => x.StandaardEenheidId,
                        principalTable: "eenheid",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_productMutaties_producten_ParentProductId",
                        column: x => x.ParentProductId,
                        principalTable: "producten",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // ProductRelations links two producten rows as parent and child, with the key
            // (ParentProductId, ChildProductId). A given parent–child pair is stored once, and the
            // pair in the opposite direction is a different row. Both keys cascade, so deleting a
            // producten row removes every relation in which it appears on either side.
            migrationBuilder.CreateTable(
                name: "ProductRelations",
                columns: table => new
                {
                    ParentProductId = table.Column<int>(type: "int", nullable: false),
                    ChildProductId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductRelations", x => new { x.ParentProductId, x.ChildProductId });
                    table.ForeignKey(
                        name: "FK_ProductRelations_producten_ChildProductId",
                        column: x => x.ChildProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductRelations_producten_ParentProductId",
                        column: x => x.ParentProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each voorraad row holds a required Gewicht, Status and MutatieTijd and an optional
            // Tht date. It has optional links to producten, batch, dieren and another voorraad
            // row, and none of the four keys cascades. pakbonregels.VoorrraadRegelId points here,
            // so voorraad must exist before pakbonregels.
            migrationBuilder.CreateTable(
                name: "voorraad",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Gewicht = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    ProductId = table.Column<int>(type: "int", nullable: true),
                    BatchId = table.Column<int>(type: "int", nullable: true),
                    Status = table.Column<int>(type: "int", nullable: false),
                    DierId = table.Column<int>(type: "int", nullable: true),
                    MutatieTijd = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    BronVoorraadId = table.Column<int>(type: "int", nullable: true),
                    Tht = table.Column<DateTime>(type: "datetime(6)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_voorraad", x => x.Id);
                    table.ForeignKey(
                        name: "FK_voorraad_batch_BatchId",
                        column: x => x.BatchId,
                        principalTable: "batch",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_voorraad_dieren_DierId",
                        column: x => x.DierId,
                        principalTable: "dieren",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_voorraad_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id");
                    // Self-reference through BronVoorraadId: a voorraad row can name another
                    // voorraad row as its source. With NoAction, a row cannot be deleted while
                    // another names it. In a chain where row 10 names 7 and row 7 names 3, the
                    // deletes must go 10, then 7, then 3.
                    table.ForeignKey(
                        name: "FK_voorraad_voorraad_BronVoorraadId",
                        column: x => x.BronVoorraadId,
                        principalTable: "voorraad",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // verzendlabel is keyed by Barcode, a varchar(255) the application supplies. Id here
            // is a nullable int with no identity annotation and no index. The address and contact
            // fields are this table's own text columns, with no link to klanten. CreatedOn and
            // ChangedOn are required, DeliveredOn and DeletedOn are nullable, and PakbonId
            // optionally links to pakbonnen.
            migrationBuilder.CreateTable(
                name: "verzendlabel",
                columns: table => new
                {
                    Barcode = table.Column<string>(type: "varchar(255)", nullable: false)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Id = table.Column<int>(type: "int", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Gewicht = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Straat = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Huisnummer = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    HuisnummerToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Postcode = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Plaats = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    AdresToevoeging = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    KlantNaam = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Email = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Phone = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    CreatedOn = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    ChangedOn = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    DeliveredOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    PakbonId = table.Column<int>(type: "int", nullable: true),
                    PrintCommand = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    // Primary key on the string column. VerzendlabelStatus.VerzendlabelBarcode
                    // uses the same varchar(255) type and utf8mb4 character set, which MySQL
                    // requires before it accepts a foreign key between string columns.
                    table.PrimaryKey("PK_verzendlabel", x => x.Barcode);
                    table.ForeignKey(
                        name: "FK_verzendlabel_pakbonnen_PakbonId",
                        column: x => x.PakbonId,
                        principalTable: "pakbonnen",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Each pakbonregels row needs a pakbonnen and a producten row, both cascading, and may
            // name a batch and a voorraad row, neither cascading. Btw and Grootboek are plain ints
            // and Eenheid is text, none of them a foreign key. Editing a btw, grootboeken or
            // eenheid row later leaves existing lines unchanged, and nothing checks that those
            // values exist. Aantal, Prijs and Bedrag are three independent required decimals; the
            // schema neither computes nor checks one from the others.
            migrationBuilder.CreateTable(
                name: "pakbonregels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Omschrijving = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Aantal = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Prijs = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Eenheid = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Bedrag = table.Column<decimal>(type: "decimal(65,30)", nullable: false),
                    Opmerking = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Besteld = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Btw = table.Column<int>(type: "int", nullable: false),
                    Grootboek = table.Column<int>(type: "int", nullable: false),
                    DeletedOn = table.Column<DateTime>(type: "datetime(6)", nullable: true),
                    VoorrraadRegelId = table.Column<int>(type: "int", nullable: true),
                    BatchId = table.Column<int>(type: "int", nullable: true),
                    ProductId = table.Column<int>(type: "int", nullable: false),
                    PakbonId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_pakbonregels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_pakbonregels_batch_BatchId",
                        column: x => x.BatchId,
                        principalTable: "batch",
                        principalColumn: "Id");
                    // Cascade from pakbonnen: deleting a pakbonnen row deletes its lines. The
                    // delete still fails while any verzendlabel row names that pakbonnen row,
                    // since that key uses NoAction.
                    table.ForeignKey(
                        name: "FK_pakbonregels_pakbonnen_PakbonId",
                        column: x => x.PakbonId,
                        principalTable: "pakbonnen",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_pakbonregels_producten_ProductId",
                        column: x => x.ProductId,
                        principalTable: "producten",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // The spelling VoorrraadRegelId is shared by this column, this constraint's
                    // name and the index IX_pakbonregels_VoorrraadRegelId. The link has no delete
                    // action, so a voorraad row cannot be deleted while any line points to it.
                    table.ForeignKey(
                        name: "FK_pakbonregels_voorraad_VoorrraadRegelId",
                        column: x => x.VoorrraadRegelId,
                        principalTable: "voorraad",
                        principalColumn: "Id");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // VerzendlabelStatus records a required StatusCode and UpdateTijd per row, with an
            // optional barcode link to verzendlabel. Several rows can point at one label, since
            // the index on the barcode is non-unique. It is the last table created because it
            // depends on verzendlabel, which itself depends on pakbonnen.
            migrationBuilder.CreateTable(
                name: "VerzendlabelStatus",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    StatusCode = table.Column<int>(type: "int", nullable: false),
                    UpdateTijd = table.Column<DateTime>(type: "datetime(6)", nullable: false),
                    VerzendlabelBarcode = table.Column<string>(type: "varchar(255)", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VerzendlabelStatus", x => x.Id);
                    // NoAction: a verzendlabel row cannot be deleted while status rows still
                    // reference its Barcode.
                    table.ForeignKey(
                        name: "FK_VerzendlabelStatus_verzendlabel_VerzendlabelBarcode",
                        column: x => x.VerzendlabelBarcode,
                        principalTable: "verzendlabel",
                        principalColumn: "Barcode");
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // Seeds a single bedrijfsgegevens row with Id 1 and leaves EgNummer null. InsertData
            // pairs columns and values by position, so the column list, alphabetical after Id, and
            // the values array must stay in the same order. After an explicit value is inserted
            // into an AUTO_INCREMENT column, MySQL generates later ids above it.
            migrationBuilder.InsertData(
                table: "bedrijfsgegevens",
                columns: new[] { "Id", "Address", "City", "CompanyName", "EgNummer", "EmailAddress", "IBAN", "Phonenumber", "VatNumber", "Website", "ZipCode" },
                values: new object[] { 1, "Voorbeeldweg 1", "Voorbeeldstad", "BelsaTix", null, "info@belsatix.example", "NL12BANK32456789", "0200-000000", "12345678", "www.belsatix.example", "1000AA" });

            // Seeds three btw rows with explicit Ids 1 to 3. In the object[,] form each inner set
            // is one row, in the order of the columns array; for Id 1 that gives Berekening 1.09,
            // Grootboek 1950, IsActive true, Naam "9%" and Percentage 9. The Grootboek numbers
            // match grootboeken.Nummer in the seed below. These rows must exist before the
            // grootboeken seed, whose BtwId values 1 to 3 point to them.
            migrationBuilder.InsertData(
                table: "btw",
                columns: new[] { "Id", "Berekening", "Grootboek", "IsActive", "Naam", "Percentage" },
                values: new object[,]
                {
                    { 1, 1.09m, 1950, true, "9%", 9 },
                    { 2, 1.21m, 1955, true, "21%", 21 },
                    { 3, 0m, 1953, true, "0%", 0 }
                });

            // Seeds eenheid rows with Id 1 and 2. Any later row whose EenheidId or
            // StandaardEenheidId is 1 or 2 refers to one of these rows.
            migrationBuilder.InsertData(
                table: "eenheid",
                columns: new[] { "Id", "Naam" },
                values: new object[,]
                {
                    { 1, "ST" },
                    { 2, "GR" }
                });

            // Seeds the single settings row, Id 1, with both baud rates at 9600, Factuurnummer 1,
            // ShipmentProvider 0 and every text column null. Values map by position onto the
            // alphabetical column list, so the second and third values, 9600 and 9600, land in
            // BaudRateBonPrinter and BaudRateLabelPrinter. Adding a column to one array without
            // the matching value in the other shifts every later value.
            migrationBuilder.InsertData(
                table: "settings",
                columns: new[] { "Id", "BaudRateBonPrinter", "BaudRateLabelPrinter", "BonPrinter", "Environment", "Factuurnummer", "InvoiceLogo", "LabelPrinter", "MollieApiKey", "MyParcelApiKey", "OrderMailTekst", "PakbonMailTekst", "PostnlApiKey", "PostnlCustomerCode", "PostnlCustomerNumber", "PostnlLocationCode", "ShipmentProvider", "SnelStartApiKey", "Weegschaal" },
                values: new object[] { 1, 9600, 9600, null, null, 1, null, null, null, null, null, null, null, null, null, null, 0, null, null });

            // Seeds three grootboeken rows, each tied to the btw row with the same Id: grootboeken
            // 1 has BtwId 1 and Nummer 1950, matching the Grootboek value of btw 1. This insert
            // comes after the btw seed because MySQL checks the required BtwId foreign key as each
            // row goes in.
            migrationBuilder.InsertData(
                table: "grootboeken",
                columns: new[] { "Id", "BtwId", "IsActive", "IsCredit", "IsInclusive", "Nummer", "Omschrijving" },
                values: new object[,]
                {
                    { 1, 1, true, true, false, 1950, "BTW laag" },
                    { 2, 2, true, true, false, 1955, "BTW hoog" },
                    { 3, 3, true, true, false, 1953, "BTW nul" }
                });

            // From here Up adds a non-unique index for each foreign-key column that does not lead
            // a primary key. Names follow the IX_<table>_<column> form. Down drops no index on its
            // own, because dropping a table removes its indexes with it.
            migrationBuilder.CreateIndex(
                name: "IX_batch_BoerId",
                table: "batch",
                column: "BoerId");

            migrationBuilder.CreateIndex(
                name: "IX_batch_DierSoortId",
                table: "batch",
                column: "DierSoortId");

            migrationBuilder.CreateIndex(
                name: "IX_batch_LeveracierId",
                table: "batch",
                column: "LeveracierId");

            migrationBuilder.CreateIndex(
                name: "IX_batch_RasId",
                table: "batch",
                column: "RasId");

            // bestelLijstRegels gets one index per cascading key. This lets MySQL find the lines
            // to delete when a bestellijsten, eenheid or producten row is removed, without
            // scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_bestelLijstRegels_BestellijstId",
                table: "bestelLijstRegels",
                column: "BestellijstId");

            migrationBuilder.CreateIndex(
                name: "IX_bestelLijstRegels_EenheidId",
                table: "bestelLijstRegels",
                column: "EenheidId");

            migrationBuilder.CreateIndex(
                name: "IX_bestelLijstRegels_ProductId",
                table: "bestelLijstRegels",
                column: "ProductId");

            // Index on Betalingen.FactuurId; it is non-unique, so several Betalingen rows may
            // share one FactuurId, and the cascade from facturen finds them through this index.
            migrationBuilder.CreateIndex(
                name: "IX_Betalingen_FactuurId",
                table: "Betalingen",
                column: "FactuurId");

            migrationBuilder.CreateIndex(
                name: "IX_dieren_BatchId",
                table: "dieren",
                column: "BatchId");

            migrationBuilder.CreateIndex(
                name: "IX_dieren_BoerId",
                table: "dieren",
                column: "BoerId");

            // facturen, gebruikers and MailStatus each get an index on KlantId. MySQL uses these
            // indexes when a klanten delete checks or cascades into those tables.
            migrationBuilder.CreateIndex(
                name: "IX_facturen_KlantId",
                table: "facturen",
                column: "KlantId");

            migrationBuilder.CreateIndex(
                name: "IX_gebruikers_KlantId",
                table: "gebruikers",
                column: "KlantId");

            // Index on grootboeken.BtwId, used by the cascade from btw to find the grootboeken
            // rows that belong to a deleted btw row.
            migrationBuilder.CreateIndex(
                name: "IX_grootboeken_BtwId",
                table: "grootboeken",
                column: "BtwId");

            migrationBuilder.CreateIndex(
                name: "IX_klanten_BestellijstId",
                table: "klanten",
                column: "BestellijstId");

            migrationBuilder.CreateIndex(
                name: "IX_MailStatus_KlantId",
                table: "MailStatus",
                column: "KlantId");

            migrationBuilder.CreateIndex(
                name: "IX_orderregels_EenheidId",
                table: "orderregels",
                column: "EenheidId");

            migrationBuilder.CreateIndex(
                name: "IX_orderregels_OrderId",
                table: "orderregels",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_orderregels_ProductId",
                table: "orderregels",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_orders_KlantId",
                table: "orders",
                column: "KlantId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonnen_KlantId",
                table: "pakbonnen",
                column: "KlantId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonnen_OrderId",
                table: "pakbonnen",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonregels_BatchId",
                table: "pakbonregels",
                column: "BatchId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonregels_PakbonId",
                table: "pakbonregels",
                column: "PakbonId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonregels_ProductId",
                table: "pakbonregels",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_pakbonregels_VoorrraadRegelId",
                table: "pakbonregels",
                column: "VoorrraadRegelId");

            // Only EenheidId is indexed for productEenheid. The composite primary key starts with
            // ProductId, so it already serves lookups by ProductId, while a search on EenheidId
            // alone could not use it.
            migrationBuilder.CreateIndex(
                name: "IX_productEenheid_EenheidId",
                table: "productEenheid",
                column: "EenheidId");

            migrationBuilder.CreateIndex(
                name: "IX_producten_BtwId",
                table: "producten",
                column: "BtwId");

            migrationBuilder.CreateIndex(
                name: "IX_producten_GrootboekId",
                table: "producten",
                column: "GrootboekId");

            // Index for the ProductMutationId self-reference. MySQL uses it to check whether a
            // producten row being deleted is still named by another producten row.
            migrationBuilder.CreateIndex(
                name: "IX_producten_ProductMutationId",
                table: "producten",
                column: "ProductMutationId");

            migrationBuilder.CreateIndex(
                name: "IX_producten_StandaardEenheidId",
                table: "producten",
                column: "StandaardEenheidId");

            // As with productEenheid, ProductId leads the composite key, so only ProductgroepId
            // needs an index of its own.
            migrationBuilder.CreateIndex(
                name: "IX_ProductgroepProduct_ProductgroepId",
                table: "ProductgroepProduct",
                column: "ProductgroepId");

            migrationBuilder.CreateIndex(
                name: "IX_productMutaties_BtwId",
                table: "productMutaties",
                column: "BtwId");

            migrationBuilder.CreateIndex(
                name: "IX_productMutaties_ParentProductId",
                table: "productMutaties",
                column: "ParentProductId");

            migrationBuilder.CreateIndex(
                name: "IX_productMutaties_StandaardEenheidId",
                table: "productMutaties",
                column: "StandaardEenheidId");

            // ChildProductId is indexed because the key (ParentProductId, ChildProductId) only
            // serves searches that start from the parent. Finding every parent of a given
            // producten row uses this index instead.
            migrationBuilder.CreateIndex(
                name: "IX_ProductRelations_ChildProductId",
                table: "ProductRelations",
                column: "ChildProductId");

            // Index on verzendlabel.PakbonId; it is non-unique, so several labels may point to one
            // pakbonnen row.
            migrationBuilder.CreateIndex(
                name: "IX_verzendlabel_PakbonId",
                table: "verzendlabel",
                column: "PakbonId");

            // The index here is on a varchar(255) column, which MySQL can index in full; a
            // longtext column would have needed a prefix length.
            migrationBuilder.CreateIndex(
                name: "IX_VerzendlabelStatus_VerzendlabelBarcode",
                table: "VerzendlabelStatus",
                column: "VerzendlabelBarcode");

            migrationBuilder.CreateIndex(
                name: "IX_voorraad_BatchId",
                table: "voorraad",
                column: "BatchId");

            // Index on the BronVoorraadId self-reference. It lets MySQL find rows that name a
            // given voorraad row as their source, which is the check that blocks deleting a
            // referenced source row.
            migrationBuilder.CreateIndex(
                name: "IX_voorraad_BronVoorraadId",
                table: "voorraad",
                column: "BronVoorraadId");

            migrationBuilder.CreateIndex(
                name: "IX_voorraad_DierId",
                table: "voorraad",
                column: "DierId");

            // Last index. After it, every foreign-key column in the schema either has an index of
            // its own or leads a primary key.
            migrationBuilder.CreateIndex(
                name: "IX_voorraad_ProductId",
                table: "voorraad",
                column: "ProductId");
        }

        /// <summary>
        /// Reverts Up by dropping every table. Each DropTable removes the table together with its
        /// rows, indexes and foreign keys, so the seeded data goes with it. The order follows the
        /// foreign keys: a table is dropped only after every table that references it, because
        /// MySQL refuses to drop a table that another table's foreign key still names. Down leaves
        /// the database character set that Up set at its start unchanged.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The first seventeen drops, Alert through VerzendlabelStatus in this list, remove
            // tables that no foreign key references. Their order among themselves does not matter.
            migrationBuilder.DropTable(
                name: "Alert");

            migrationBuilder.DropTable(
                name: "bedrijfsgegevens");

            migrationBuilder.DropTable(
                name: "Berichten");

            // bestelLijstRegels can go early: it references bestellijsten, eenheid and producten,
            // all of which are dropped later.
            migrationBuilder.DropTable(
                name: "bestelLijstRegels");

            // Betalingen must be gone before facturen below, since its FactuurId key names
            // facturen.
            migrationBuilder.DropTable(
                name: "Betalingen");

            migrationBuilder.DropTable(
                name: "gebruikers");

            migrationBuilder.DropTable(
                name: "MailStatus");

            migrationBuilder.DropTable(
                name: "meldingen");

            migrationBuilder.DropTable(
                name: "orderregels");

            migrationBuilder.DropTable(
                name: "pakbonregels");

            migrationBuilder.DropTable(
                name: "productEenheid");

            migrationBuilder.DropTable(
                name: "ProductgroepProduct");

            migrationBuilder.DropTable(
                name: "productMutaties");

            migrationBuilder.DropTable(
                name: "ProductRelations");

            migrationBuilder.DropTable(
                name: "pushSubscription");

            migrationBuilder.DropTable(
                name: "settings");

            migrationBuilder.DropTable(
                name: "VerzendlabelStatus");

            // facturen can go once Betalingen is gone. Its own key to klanten does not block this,
            // because only tables that are referenced are restricted.
            migrationBuilder.DropTable(
                name: "facturen");

            // voorraad follows pakbonregels, whose VoorrraadRegelId pointed here. Its
            // BronVoorraadId self-reference does not block dropping the table itself.
            migrationBuilder.DropTable(
                name: "voorraad");

            migrationBuilder.DropTable(
                name: "productgroepen");

            // verzendlabel can go after VerzendlabelStatus, the only table whose key named it.
            migrationBuilder.DropTable(
                name: "verzendlabel");

            // dieren can be dropped only after voorraad, whose DierId named it.
            migrationBuilder.DropTable(
                name: "dieren");

            // producten waits until every table that named it is gone: bestelLijstRegels,
            // orderregels, pakbonregels, productEenheid, ProductgroepProduct, productMutaties,
            // ProductRelations and voorraad, all dropped above.
            migrationBuilder.DropTable(
                name: "producten");

            // pakbonnen follows verzendlabel and pakbonregels, the two tables with PakbonId keys.
            migrationBuilder.DropTable(
                name: "pakbonnen");

            // batch follows dieren, voorraad and pakbonregels, which all held BatchId keys.
            migrationBuilder.DropTable(
                name: "batch");

            // grootboeken can go now that producten, whose GrootboekId referenced it, is gone.
            migrationBuilder.DropTable(
                name: "grootboeken");

            // eenheid follows producten, productMutaties, bestelLijstRegels, orderregels and
            // productEenheid, the five tables that named it.
            migrationBuilder.DropTable(
                name: "eenheid");

            // orders follows pakbonnen and orderregels, the two tables with OrderId keys.
            migrationBuilder.DropTable(
                name: "orders");

            // boeren, dierSoorten, leveranciers and rassen can go once batch is gone; dieren, the
            // other table naming boeren, was dropped earlier.
            migrationBuilder.DropTable(
                name: "boeren");

            migrationBuilder.DropTable(
                name: "dierSoorten");

            migrationBuilder.DropTable(
                name: "leveranciers");

            migrationBuilder.DropTable(
                name: "rassen");

            // btw follows grootboeken, producten and productMutaties, each of which had a BtwId
            // key.
            migrationBuilder.DropTable(
                name: "btw");

            // klanten follows facturen, gebruikers, MailStatus, orders and pakbonnen, all of which
            // held KlantId keys.
            migrationBuilder.DropTable(
                name: "klanten");

            // bestellijsten is dropped last because klanten.BestellijstId referenced it until the
            // drop just before.
            migrationBuilder.DropTable(
                name: "bestellijsten");
        }
    }
}
