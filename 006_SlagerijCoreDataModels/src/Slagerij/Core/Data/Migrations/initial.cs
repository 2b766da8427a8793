using Microsoft.EntityFrameworkCore.Migrations;

namespace Slagerij.Core.Data.Migrations
{
    public partial class initial : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Alert");

            migrationBuilder.DropTable(
                name: "bedrijfsgegevens");

            migrationBuilder.DropTable(
                name: "Berichten");

            migrationBuilder.DropTable(
                name: "bestelLijstRegels");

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

            migrationBuilder.DropTable(
                name: "facturen");

            migrationBuilder.DropTable(
                name: "voorraad");

            migrationBuilder.DropTable(
                name: "productgroepen");

            migrationBuilder.DropTable(
                name: "verzendlabel");

            migrationBuilder.DropTable(
                name: "dieren");

            migrationBuilder.DropTable(
                name: "producten");

            migrationBuilder.DropTable(
                name: "pakbonnen");

            migrationBuilder.DropTable(
                name: "batch");

            migrationBuilder.DropTable(
                name: "grootboeken");

            migrationBuilder.DropTable(
                name: "eenheid");

            migrationBuilder.DropTable(
                name: "orders");

            migrationBuilder.DropTable(
                name: "boeren");

            migrationBuilder.DropTable(
                name: "dierSoorten");

            migrationBuilder.DropTable(
                name: "leveranciers");

            migrationBuilder.DropTable(
                name: "rassen");

            migrationBuilder.DropTable(
                name: "btw");

            migrationBuilder.DropTable(
                name: "klanten");

            migrationBuilder.DropTable(
                name: "bestellijsten");
        }
    }
}
