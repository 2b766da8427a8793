using MediatR;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Blazored.Modal;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Hardware.Printer;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using Minoza.Scale.Shared.Components.Butcher.Recipe;
using Minoza.Scale.Shared.Components.Butcher.Recipe.Production;
using Minoza.Scale.Shared.Components.Butcher.Recipe.Production.Sections;
using Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.List;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;
using Minoza.Scale.Shared.Components.Butcher.Stock.Production;
using Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;
using Slagerij.Core.Data.Models;
using Primair = Minoza.Scale.Shared.Components.Butcher.Stock.Production.Primair;

namespace Minoza.Scale.Shared.Tests;

public class ButcherJobTests(ButcherDb db) : IClassFixture<ButcherDb>
{
    private static readonly CancellationToken None = CancellationToken.None;

    [Fact]
    public async Task A_delivery_line_is_weighed_learns_the_supplier_plu_and_the_delivery_closes()
    {
        int deliveryId, lineId, productId, supplierId, pigId;
        using (var con = db.CreateButcherConnection())
        {
            var supplier = new Leverancier { Naam = "Vion", IsActive = true };
            var product = new Product { Naam = "Varkenshaas", StandaardEenheid = con.Eenheid.Find(2), Houdbaarheid = 4 };
            var batch = new Batch { Datum = DateTime.Today, DierSoort = new DierSoort { Naam = "Varken" }, Leveracier = supplier };
            var line = new LeveringRegel { LeverancierPlu = "V-118", Aantal = 2, NettoGewicht = 5, Batch = batch };
            var delivery = new Levering { Leverancier = supplier, PakbonNummer = "P-1", Datum = DateTime.Today, Regels = [line] };
            con.AddRange(delivery, product);
            con.SaveChanges();
            (deliveryId, lineId, productId, supplierId, pigId) = (delivery.Id, line.Id, product.Id, supplier.Id, batch.DierSoort.Id);
        }

        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() =>
            new ReceivePieceRequestHandler(db).Handle(new ReceivePieceRequest(lineId, productId, 0m), None));
        await new ReceivePieceRequestHandler(db).Handle(new ReceivePieceRequest(lineId, productId, 2.4m), None);

        var manualLineId = await new CreateManualBatchRequestHandler(db).Handle(new CreateManualBatchRequest(new ManualBatch
        {
            SupplierId = supplierId, SupplierBatchNumber = "L-77", ProductId = productId,
            AnimalTypeId = pigId,
        }), None);

        var open = await new GetOpenDeliveriesRequestHandler(db).Handle(new GetOpenDeliveriesRequest(), None);
        var received = open.Single(i => i.Delivery.Id == deliveryId).Lines.Single();
        Assert.Equal((2.4m, 1, productId), (received.ReceivedWeight, received.ReceivedPieces, received.Line.ProductId));
        Assert.Equal("L-77", open.SelectMany(i => i.Lines).Single(i => i.Line.Id == manualLineId).Line.Batch.ExternBatchNummer);
        using (var con = db.CreateButcherConnection())
            Assert.Equal(productId, con.LeverancierArtikelen.Single(i => i.LeverancierPlu == "V-118").ProductId);

        await new CloseDeliveryRequestHandler(db).Handle(new CloseDeliveryRequest(deliveryId), None);
        open = await new GetOpenDeliveriesRequestHandler(db).Handle(new GetOpenDeliveriesRequest(), None);
        Assert.DoesNotContain(open, i => i.Delivery.Id == deliveryId);
    }

    [Fact]
    public async Task A_cleared_carcass_gets_batch_farmer_and_cold_weight_and_is_cut_in_primary_production()
    {
        const string barcode = "250314042017315429";
        int productId;
        using (var con = db.CreateButcherConnection())
        {
            var lamb = new DierSoort { Naam = "Lam" };
            con.AddRange(lamb, new Ras { Naam = "Texelaar" });
            con.SaveChanges();
            // GetAllBatchInfo shows the products of the group numbered like the animal type.
            var product = new Product { Naam = "Lamsbout", StandaardEenheid = con.Eenheid.Find(2), InWeegsysteem = true, Houdbaarheid = 6 };
            con.AddRange(product, new ProductGroep { Id = lamb.Id, Naam = "Lam" });
            con.SaveChanges();
            con.Add(new ProductGroepProduct { ProductId = product.Id, ProductgroepId = lamb.Id });
            con.SaveChanges();
            productId = product.Id;
        }

        Assert.Null(await new GetAnimalDataRequestHandler(NullLogger<GetAnimalDataRequestHandler>.Instance, db).Handle(new GetAnimalDataRequest("12345"), None));
        var shown = await new GetAnimalDataRequestHandler(NullLogger<GetAnimalDataRequestHandler>.Instance, db).Handle(new GetAnimalDataRequest(barcode), None);
        Assert.Equal((0, 42, "Boer 17"), (shown!.Id, shown.Nummer, shown.Boer.Naam));

        var animal = await new UpdateAnimalRequestHandler(db, NullLogger<UpdateAnimalRequestHandler>.Instance).Handle(new UpdateAnimalRequest(barcode, 30150m), None);
        var again = await new GetAnimalDataRequestHandler(NullLogger<GetAnimalDataRequestHandler>.Instance, db).Handle(new GetAnimalDataRequest(barcode), None);
        Assert.Equal((animal.Id, 30150m, 315420m, "Boer 17"), (again!.Id, again.GewichtKoud, again.GewichtWarm, again.Batch.Boeren.Single().Boer.Naam));

        var manual = await new SaveManualAnimalRequestHandler(db).Handle(new SaveManualAnimalRequest(new ManualAnimal
        {
            AnimalTypeId = animal.Batch.DierSoort.Id, SlaughterDate = new DateTime(2025, 3, 14), FarmerId = animal.Boer.Id,
            Number = 43, WarmWeightGrams = 29000, ColdWeightGrams = 28100,
        }), None);
        Assert.Equal(animal.Batch.Id, manual.Batch.Id);

        var batches = await new Primair.GetBatchesHandler(db).Handle(new Primair.GetBatches(), None);
        Assert.Contains(batches.Batches, i => i.Id == animal.Batch.Id);
        var info = await new GetAllBatchInfoHandler(db).Handle(new GetAllBatchInfo(animal.Batch.Id), None);
        Assert.Equal([productId], info.BatchProducten.Select(i => i.Id));
        Assert.Equal(2, info.AantalDieren);

        var piece = await new AddToStockRequestHandler(db).Handle(new AddToStockRequest
        {
            Weight = 3.2m, Batch = info.Batch, Product = info.BatchProducten[0], AnimalId = animal.Id,
        }, None);
        Assert.Equal((VoorraadStatus.Aanwezig, animal.Id, DateTime.Today.AddDays(6)), (piece.Status, piece.Dier.Id, piece.Tht!.Value.Date));

        // On the page the label carries the weight stored, though the piece is lifted while it is stored.
        using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly).AddSingleton(new List<PrintLabelRequest>())
            .AddTransient(typeof(IPipelineBehavior<,>), typeof(LiftWhileStoring<,>));
        ctx.Services.AddSingleton<IDbConnectionFactory>(db).AddSingleton(new LoadcellSimulatorOptions { Enabled = true })
            .AddSingleton<SimulatorWeightService>().AddSingleton<WeightFactory>().AddScoped<AlertService>().AddScoped<PageStateService>();
        ctx.Services.AddLogging().AddBlazoredModal().AddTransient<IUsbDeviceFactory, UsbDeviceFactory>().AddScoped<IPrinterService, PrinterService>();
        var scale = ctx.Services.GetRequiredService<SimulatorWeightService>();
        scale.PlateWeight = 2.75m;
        scale.StartWeight(false);
        var page = ctx.Render<Primair.PrimairProduction>(p => p.Add(i => i.Id, animal.Batch.Id));
        page.WaitForAssertion(() => Assert.Equal((LoadcellStatus.Stable, 2.75m), (scale.GetSerialValue().LoadcellStatus, scale.GetSerialValue().Weight)), TimeSpan.FromSeconds(5));

        page.WaitForElement(".sl-tile").Click();

        page.WaitForAssertion(() => Assert.Equal(2.75m, Assert.Single(ctx.Services.GetRequiredService<List<PrintLabelRequest>>()).Weight), TimeSpan.FromSeconds(5));
        scale.StopWeight();
    }

    // Lifts the piece off the scale while the stock request is awaited, and keeps the labels instead of printing them.
    private sealed class LiftWhileStoring<TRequest, TResponse>(SimulatorWeightService scale, List<PrintLabelRequest> labels)
        : IPipelineBehavior<TRequest, TResponse>
    {
        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            if (request is PrintLabelRequest label)
            {
                labels.Add(label);
                return default!;
            }
            var response = await next();
            if (request is AddToStockRequest)
            {
                scale.PlateWeight = 0;
                await Task.Delay(500);
            }
            return response;
        }
    }

    [Fact]
    public async Task A_packing_slip_is_closed_once_and_leaves_the_open_list()
    {
        int customerId;
        using (var con = db.CreateButcherConnection())
        {
            var customer = new Klant { Bedrijfsnaam = "Brasserie Oost" };
            con.Add(customer);
            con.SaveChanges();
            customerId = customer.Id;
        }
        var id = (await new Components.Butcher.Stock.Order.Packingslip.Create.CreatePackingslipRequestHandler(db)
            .Handle(new() { CustomerId = customerId }, None))!.Value;
        var slip = (await new GetPackingslipRequestHandler(db).Handle(new GetPackingslipRequest(id), None)).Packingslip;

        await new ClosePackingslipRequestHandler(NullLogger<ClosePackingslipRequestHandler>.Instance, db).Handle(new ClosePackingslipRequest(slip), None);

        using (var con = db.CreateButcherConnection())
            Assert.True(con.Pakbon.Single(i => i.Id == id).IsClosed);
        Assert.DoesNotContain(await new GetOpenPackingslipsRequestHandler(db).Handle(new GetOpenPackingslipsRequest(), None), i => i.Id == id);
    }

    [Fact]
    public async Task A_recipe_run_is_started_scaled_weighed_timed_and_finished()
    {
        var recipes = await new GetRecipesHandler(db).Handle(new GetRecipes(), None);
        var recipe = recipes.Recipes.Single(i => i.Name == "Gehaktballen");

        var run = await new StartProductionRequestHandler(db).Handle(new StartProductionRequest(recipe.Id, 8.8m), None);
        Assert.Equal([8m, 0.8m, 0.132m], run.Steps.Where(i => RecipeCalculator.IsWeightStep(i.Type)).Select(i => i.Quantity));
        Assert.Equal(TimeSpan.FromMinutes(1), run.Steps.Single(i => i.Type == Data.StepType.Wait).Time);

        var steps = new ProductionStepHandlers(db);
        await steps.Handle(new CompleteProductionStep(run.Steps[0].Id, 8.05m), None);
        await steps.Handle(new SetRecipeTimer(run.Steps[4].Id), None);
        var loaded = await new GetProductionProcessHandler(db).Handle(new GetProductionProcess(run.Id), None);
        Assert.Equal((8.05m, run.Steps[0].Id), (loaded.Steps[0].RecipeQuantity, loaded.ActiveStep));
        Assert.NotNull(loaded.Steps[0].DateCompleted);
        Assert.NotNull(loaded.Steps[4].StartTime);
        Assert.Contains((await new GetRecipesHandler(db).Handle(new GetRecipes(), None)).Productions, i => i.Id == run.Id);

        await steps.Handle(new FinishProduction(run.Id), None);
        Assert.DoesNotContain((await new GetRecipesHandler(db).Handle(new GetRecipes(), None)).Productions, i => i.Id == run.Id);

        // An aborted run leaves the open list without being kept as finished.
        var aborted = await new StartProductionRequestHandler(db).Handle(new StartProductionRequest(recipe.Id, 8.8m), None);
        await steps.Handle(new AbortProduction(aborted.Id), None);
        Assert.Null(await new GetProductionProcessHandler(db).Handle(new GetProductionProcess(aborted.Id), None));
        Assert.DoesNotContain((await new GetRecipesHandler(db).Handle(new GetRecipes(), None)).Productions, i => i.Id == aborted.Id);
    }

    [Fact]
    public void A_piece_label_scanned_on_a_butcher_page_opens_secondary_production()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly);
        ctx.Services.AddScoped<PageStateService>();
        ctx.Services.AddScoped<ScanService>();
        var layout = ctx.Render<StockLayout>();

        layout.Find("input.my-input").Change("0000000005");

        Assert.EndsWith("/butcher/stock/secundair/0000000005", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void The_product_search_finds_typed_text_in_any_case()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly);
        var search = ctx.Render<Components.Butcher.Stock.Search>();
        search.Instance.Products.Add(new Product { Naam = "Runderlappen", ProductGroepen = [new() { Productgroep = new ProductGroep { Naam = "Rund" } }] });

        search.Find("input").Change("lap");

        Assert.Contains("Runderlappen", search.Find(".search-result").TextContent);
    }

    [Fact]
    public void A_failing_batch_load_on_the_secondary_product_page_reaches_the_error_boundary()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddMediatR(typeof(Routes).Assembly); // no database: the batch handler cannot be made
        var page = ctx.Render<ErrorBoundary>(p => p.AddChildContent<Components.Butcher.Stock.Production.Secundair.ProductSelection>());

        page.WaitForAssertion(() => Assert.Contains("blazor-error-boundary", page.Markup));
    }
}
