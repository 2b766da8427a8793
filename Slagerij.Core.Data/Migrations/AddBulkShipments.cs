/*
 * Adds an optional link from shipping labels to a new bulk-shipment table. Up adds a nullable
 * VerzendBulkId column to verzendlabel, creates VerzendBulks with an identity key and four
 * nullable utf8mb4 text columns, then indexes the new column and makes it a foreign key. Down
 * undoes these steps in reverse dependency order.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Slagerij.Core.Data.Migrations
{
    [DbContext(typeof(MySqlContext))]
    [Migration("20200701000000_AddBulkShipments")]
    public partial class AddBulkShipments : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing labels get null and need no bulk row.
            migrationBuilder.AddColumn<int>(
                name: "VerzendBulkId",
                table: "verzendlabel",
                type: "int",
                nullable: true);

            migrationBuilder.CreateTable(
                name: "VerzendBulks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySql:ValueGenerationStrategy", MySqlValueGenerationStrategy.IdentityColumn),
                    Description = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Email = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Phonenumber = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4"),
                    Weight = table.Column<string>(type: "longtext", nullable: true)
                        .Annotation("MySql:CharSet", "utf8mb4")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VerzendBulks", x => x.Id);
                })
                .Annotation("MySql:CharSet", "utf8mb4");

            // The index covers the column that the foreign key below uses, so lookups of a bulk's
            // labels can use it.
            migrationBuilder.CreateIndex(
                name: "IX_verzendlabel_VerzendBulkId",
                table: "verzendlabel",
                column: "VerzendBulkId");

            // No onDelete is passed, so the builder's default of no action applies, and the
            // database refuses to delete a bulk row that labels still refer to.
            migrationBuilder.AddForeignKey(
                name: "FK_verzendlabel_VerzendBulks_VerzendBulkId",
                table: "verzendlabel",
                column: "VerzendBulkId",
                principalTable: "VerzendBulks",
                principalColumn: "Id");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The key has to go first, because the table cannot be dropped while labels still
            // refer to it.
            migrationBuilder.DropForeignKey(
                name: "FK_verzendlabel_VerzendBulks_VerzendBulkId",
                table: "verzendlabel");

            migrationBuilder.DropTable(
                name: "VerzendBulks");

            // The index is removed only after the foreign key that relied on it is gone.
            migrationBuilder.DropIndex(
                name: "IX_verzendlabel_VerzendBulkId",
                table: "verzendlabel");

            // Dropping the column last removes every label's bulk link.
            migrationBuilder.DropColumn(
                name: "VerzendBulkId",
                table: "verzendlabel");
        }
    }
}
