/*
 * Runs the butcher's stock and packing-slip flows through their MediatR handlers against the
 * shared ButcherDb fixture, asserting on handler results and on rows read back through new
 * connections. Each test seeds its own products, batches or customers and reads their generated
 * ids before calling any handler. The first test follows one piece from receipt through cutting
 * and mixing to the batch trace, so every step depends on the ids and stock rows made by the step
 * before it. The last test renders the row editor in bUnit with a simulated loadcell instead.
 */
using Bunit;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.List;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip.Create;
using Minoza.Scale.Shared.Components.Butcher.Stock.Production;
using Minoza.Scale.Shared.Components.Butcher.Stock.Production.Mix;
using Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;
using Minoza.Scale.Shared.Components.Butcher.Stock.Trace;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Tests;

/// <summary>
/// IClassFixture gives all tests in this class one ButcherDb instance. Tests add rows without
/// removing them, so they read back only by the ids they created.
/// </summary>
public class StockFlowTests(ButcherDb db) : IClassFixture<ButcherDb>
{
    /// <summary>
    /// Shorthand for the token passed to every handler call.
    /// </summary>
    private static readonly CancellationToken None = CancellationToken.None;

    [Fact]
    public async Task A_received_piece_is_cut_mixed_and_traced_back_to_its_batch_and_farmer()
    {
        // Ids are copied out of the seeding connection so the handlers work only from ids, not
        // from tracked entities.
        int lineId, batchId, haasId, tournedosId, gehaktId;
        using (var con = db.CreateButcherConnection())
        {
            // Unit with id 2 is taken from the database as it stands and used as the products'
            // standard unit.
            var kg = con.Eenheid.Find(2);
            var haas = new Product { Naam = "Runderhaas", StandaardEenheid = kg, Houdbaarheid = 5 };
            var tournedos = new Product { Naam = "Tournedos", StandaardEenheid = kg, Houdbaarheid = 3, InWeegsysteem = true };
            var gehakt = new Product { Naam = "Rundergehakt", StandaardEenheid = kg, Houdbaarheid = 2 };
            // The relation makes Tournedos a part that Runderhaas can be cut into. Adding it also
            // adds both products.
            con.ProductRelations.Add(new ProductRelation { ParentProduct = haas, ChildProduct = tournedos });
            con.Product.Add(gehakt);
            var batch = new Batch { Datum = DateTime.Today, DierSoort = new DierSoort { Naam = "Rund" }, LandGeboren = "NL", Boeren = new List<BatchBoer>() };
            batch.Boeren.Add(new BatchBoer { Batch = batch, Boer = new Boer { Naam = "Jansen", ExternalId = 12 } });
            // Saving the delivery line also saves its batch, the batch's farmer link and the
            // delivery, through the navigations.
            var line = new LeveringRegel { Batch = batch, Aantal = 1, Levering = new Levering { PakbonNummer = "L1", Datum = DateTime.Today } };
            con.LeveringRegels.Add(line);
            con.SaveChanges();
            (lineId, batchId, haasId, tournedosId, gehaktId) = (line.Id, batch.Id, haas.Id, tournedos.Id, gehakt.Id);
        }

        // Ontvangst: the piece goes into the cold store.
        var piece = await new ReceivePieceRequestHandler(db).Handle(new ReceivePieceRequest(lineId, haasId, 2.5m), None);

        // Secundair: the scanned piece is found with the parts it can be cut into and its farmer.
        var scanned = await new GetStockRequestHandler(db).Handle(new GetStockRequest(piece.Id), None);
        // Stock is expected to be present, hence the null-forgiving operator.
        var (stock, parts) = (scanned.Stock!, scanned.ChildProducts);
        // The received piece must offer exactly one part, the Tournedos set up by the relation.
        Assert.Equal([tournedosId], parts.Select(i => i.Id));
        Assert.Equal("Jansen", stock.Batch.Boeren.Single().Boer.Naam);

        // Cuts the 2.5 kg piece into 1.2 kg for the cold store and 0.8 kg for the counter.
        // BookRemainderAsWaste asks for the rest, 2.5 − 1.2 − 0.8 = 0.5 kg, to be booked as waste.
        var cut = await new AddOrUpdateStockRequestHandler(db).Handle(new AddOrUpdateStockRequest
        {
            OriginalStock = stock,
            StockList =
            [
                new SecundairStock { Product = parts[0], Weight = 1.2m, VoorraadStatus = VoorraadStatus.InStock },
                new SecundairStock { Product = parts[0], Weight = 0.8m, VoorraadStatus = VoorraadStatus.InToonbank },
            ],
            BookRemainderAsWaste = true,
        }, None);
        // The handler's result is expected to hold a single piece, used below as the cold-store
        // part.
        var coldPiece = Assert.Single(cut);

        // Mengen: the cold-store part is scanned by its label and minced.
        var source = await new GetMixSourceRequestHandler(db).Handle(new GetMixSourceRequest(coldPiece.Id.ToString("D10")), None);
        // Looked up by its label code: "D10" pads the id to ten digits, so id 42 becomes
        // "0000000042". A cold-store part is expected to come back with the MetEtiket status.
        Assert.Equal(VoorraadStatus.MetEtiket, source!.Status);
        // Minces that one source into 1.1 kg of Rundergehakt.
        var mix = await new CreateMixRequestHandler(db).Handle(new CreateMixRequest(gehaktId, [source.Id], 1.1m, VoorraadStatus.MetEtiket), None);

        // Terugzoeken: the batch shows every piece with its fate, and the mix it went into.
        var trace = await new GetBatchTraceRequestHandler(db).Handle(new GetBatchTraceRequest(batchId), None);
        // The batch trace lists four pieces in this order. The last is the remainder from the cut,
        // checked below as 0.5 kg.
        Assert.Equal(
            [VoorraadStatus.Versneden, VoorraadStatus.Versneden, VoorraadStatus.OpToonbank, VoorraadStatus.Snijverlies],
            trace.Pieces.Select(i => i.Status));
        Assert.Equal(0.5m, trace.Pieces[3].Gewicht);
        Assert.Equal(mix.Id, Assert.Single(trace.Mixes).Mix.Id);

        // Tracing the mix's own batch leads back to the cold-store part it was made from, and to
        // that part's farmer.
        var mixTrace = await new GetBatchTraceRequestHandler(db).Handle(new GetBatchTraceRequest(mix.Batch.Id), None);
        Assert.Equal(coldPiece.Id, Assert.Single(mixTrace.MixSources).Id);
        Assert.Equal("Jansen", mixTrace.Batch.Boeren.Single().Boer.Naam);
    }

    [Fact]
    public async Task A_mix_sent_to_the_store_consumes_its_store_source_and_supersedes_the_older_store_piece()
    {
        int productId, sourceId, olderId;
        using (var con = db.CreateButcherConnection())
        {
            var product = new Product { Naam = "Slavinken", StandaardEenheid = con.Eenheid.Find(2), Houdbaarheid = 2 };
            var batch = new Batch { Datum = DateTime.Today, DierSoort = new DierSoort { Naam = "Varken" } };
            var source = new Voorraad { Product = product, Batch = batch, Gewicht = 1m, Status = VoorraadStatus.InStore, MutatieTijd = DateTime.Now };
            var older = new Voorraad { Product = product, Batch = batch, Gewicht = 0.4m, Status = VoorraadStatus.InStore, MutatieTijd = DateTime.Now };
            con.Voorrraad.AddRange(source, older);
            con.SaveChanges();
            (productId, sourceId, olderId) = (product.Id, source.Id, older.Id);
        }

        // Mixes 0.9 kg from the source straight into the store.
        await new CreateMixRequestHandler(db).Handle(new CreateMixRequest(productId, [sourceId], 0.9m, VoorraadStatus.InStore), None);

        using (var con = db.CreateButcherConnection())
            Assert.Equal([VoorraadStatus.Consumed, VoorraadStatus.Sold], new[] { sourceId, olderId }.Select(id => con.Voorrraad.Single(i => i.Id == id).Status));
    }

    [Fact]
    public async Task Packing_slip_rows_are_saved_and_a_deleted_row_stays_off_the_slip()
    {
        int customerId, productId;
        using (var con = db.CreateButcherConnection())
        {
            var customer = new Klant { Bedrijfsnaam = "Hotel De Linde" };
            var product = new Product { Naam = "Biefstuk", StandaardEenheid = con.Eenheid.Find(2) };
            con.AddRange(customer, product);
            con.SaveChanges();
            (customerId, productId) = (customer.Id, product.Id);
        }

        // Creating a slip returns a nullable id, which must be set here.
        var id = (await new CreatePackingslipRequestHandler(db).Handle(new CreatePackingslipRequest { CustomerId = customerId }, None))!.Value;
        var slip = (await new GetPackingslipRequestHandler(db).Handle(new GetPackingslipRequest(id), None)).Packingslip;
        var keep = new PakbonRegel { ProductId = productId, Omschrijving = "Biefstuk", Aantal = 450, Prijs = 30, Eenheid = "KG" };
        var drop = new PakbonRegel { ProductId = productId, Omschrijving = "Biefstuk", Aantal = 200, Prijs = 30, Eenheid = "KG" };
        // The two rows are added to the loaded slip and saved with its first update.
        slip.Regels.AddRange([keep, drop]);
        await new UpdatePackingslipRequestHandler(db).Handle(new UpdatePackingslipRequest { PackingSlip = slip }, None);

        // The second update changes the kept row and passes the removed row as DeletedPakbonRegel,
        // so that row is deleted as well as left out of the list.
        keep.Aantal = 500;
        slip.Regels.Remove(drop);
        await new UpdatePackingslipRequestHandler(db).Handle(new UpdatePackingslipRequest { PackingSlip = slip, DeletedPakbonRegel = drop }, None);

        var reloaded = (await new GetPackingslipRequestHandler(db).Handle(new GetPackingslipRequest(id), None)).Packingslip;
        // Only the kept row, with its new quantity of 500, may remain. The comparison uses
        // keep.Id, so it relies on the first save leaving the stored id on the row object.
        Assert.Equal([(keep.Id, 500m)], reloaded.Regels.Select(i => (i.Id, i.Aantal)));
        // The slip must also still be listed among the open packing slips.
        Assert.Contains(await new GetOpenPackingslipsRequestHandler(db).Handle(new GetOpenPackingslipsRequest(), None), i => i.Id == id);
    }

    [Fact]
    public void The_label_button_of_a_new_row_without_a_product_prints_nothing_and_keeps_the_editor()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly);
        ctx.Services.AddSingleton<IDbConnectionFactory>(db);
        // Enables the simulated loadcell, so the editor has a weight source without real hardware.
        ctx.Services.AddSingleton(new LoadcellSimulatorOptions { Enabled = true });
        ctx.Services.AddSingleton<SimulatorWeightService>();
        ctx.Services.AddSingleton<WeightFactory>();
        ctx.Services.AddScoped<AlertService>();
        ctx.Services.AddScoped<ScanService>();
        // Rendered with no parameters, so the editor holds a new row without a product.
        var editor = ctx.Render<EditRowModal>();

        editor.Find("button.print").Click();

        // The editor must still show its prompt to pick a product after the print click.
        Assert.Contains("Kies product", editor.Markup);
    }
}
