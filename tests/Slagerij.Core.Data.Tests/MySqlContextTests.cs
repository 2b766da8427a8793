/*
 * Runs the EF Core MySqlContext against a real MariaDB server. Each test instance builds its
 * context on a new database with a random name and drops that database in Dispose, so no test sees
 * another's rows. One test applies the migrations and checks their seed data, another creates the
 * schema straight from the model and runs a stock query like the app's, and one checks a price
 * computation that needs no database.
 */
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;

namespace Slagerij.Core.Data.Tests;

// Needs the MariaDB of .ci/mariadb.sh; SLAGERIJ_TEST_DB holds the server part of the connection string.
public sealed class MySqlContextTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own database name. Without
    /// SLAGERIJ_TEST_DB set, a local server on port 3307 is used.
    /// </summary>
    private readonly MySqlContext _db = new(
        (Environment.GetEnvironmentVariable("SLAGERIJ_TEST_DB") ?? "server=127.0.0.1;port=3307;user=root;password=;")
        + $"database=slagerij_test_{Guid.NewGuid():N};");

    public void Dispose()
    {
        // Drops the test's database before the context is disposed.
        _db.Database.EnsureDeleted();
        _db.Dispose();
    }

    [Fact]
    public void Migrate_creates_the_initial_schema_with_its_seed()
    {
        _db.Database.Migrate();

        // Exactly these two migrations must be applied, in this order.
        Assert.Equal(["20200628151712_initial", "20200701000000_AddBulkShipments"], _db.Database.GetAppliedMigrations());
        // The seeded VAT names sort as strings, so "21%" comes before "9%".
        Assert.Equal(["0%", "21%", "9%"], _db.Btw.Select(i => i.Naam).OrderBy(i => i).ToList());
        // Every seeded VAT rate's ledger account, found by its number, must point back to that
        // rate.
        Assert.All(_db.Btw.ToList(), btw => Assert.Equal(btw.Id, _db.Grootboeken.Single(i => i.Nummer == btw.Grootboek).BtwId));
        // Queries the bulk shipments with their labels, which the migrations have to have created.
        Assert.Empty(_db.VerzendBulks.Include(i => i.VerzendLabels).ToList());
    }

    [Fact]
    public void A_product_whose_vat_rate_is_not_loaded_adds_nine_percent()
    {
        // With no VAT rate loaded, 9% is added: 10 × 1.09 = 10.90.
        Assert.Equal(10.90m, new Product { ConsumentPrijs = 10m }.ConsumentPrijsIncBtw);
    }

    [Fact]
    public void Stock_of_a_product_in_cold_store_or_counter_is_found_with_its_product_and_batch()
    {
        // EnsureCreated builds the schema from the model without running migrations.
        _db.Database.EnsureCreated();
        var soort = new DierSoort { Naam = "Rund" };
        var batch = new Batch { Datum = DateTime.Today, DierSoort = soort, LandGeboren = "NL" };
        var parent = new Product { Naam = "Runderhaas", StandaardEenheid = _db.Eenheid.Find(2) };
        var child = new Product { Naam = "Tournedos", StandaardEenheid = _db.Eenheid.Find(2) };
        _db.ProductRelations.Add(new ProductRelation { ParentProduct = parent, ChildProduct = child });
        _db.Voorrraad.AddRange(
            new Voorraad { Product = parent, Batch = batch, Gewicht = 1.2m, Status = VoorraadStatus.Aanwezig },
            new Voorraad { Product = parent, Batch = batch, Gewicht = 0.8m, Status = VoorraadStatus.Toonbank },
            new Voorraad { Product = parent, Batch = batch, Gewicht = 0.5m, Status = VoorraadStatus.Verkocht },
            new Voorraad { Product = child, Batch = batch, Gewicht = 0.3m, Status = VoorraadStatus.InStock });
        _db.SaveChanges();
        // Clearing the tracker makes the query below fill Product and Batch from its Includes, not
        // from entities still tracked from the insert.
        _db.ChangeTracker.Clear();

        var stock = _db.Voorrraad
            .Include(i => i.Product)
            .Include(i => i.Batch)
            .ThenInclude(i => i.DierSoort)
            .Where(v => v.Product.Id == parent.Id &&
                        (v.Status == Voorraad.StatusVoorraadValues.Available ||
                         v.Status == Voorraad.StatusVoorraadValues.PartiallyFilled))
            .OrderBy(v => v.Gewicht)
            .ToList();

        // Sorted by weight, the two matching rows come back as 0.8 then 1.2.
        Assert.Equal([0.8m, 1.2m], stock.Select(i => i.Gewicht));
        Assert.All(stock, i => Assert.Equal(("Runderhaas", "Rund"), (i.Product.Naam, i.Batch.DierSoort.Naam)));

        // the parts a piece can be cut into (GetStockRequest): products that have it as parent
        var parts = _db.Product.Where(i => i.ProductAsParent.Any(j => j.ParentProductId == parent.Id)).ToList();
        Assert.Equal("Tournedos", Assert.Single(parts).Naam);
    }
}
