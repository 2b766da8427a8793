/*
 * Weighs a cut against a chosen batch, books it into stock and prints a label. The route supplies
 * the batch id, and the query string can add an animal id and number. OnInitializedAsync loads the
 * batch and its products through the mediator, subscribes to weight changes and builds the first
 * page of product tiles. Each weight event re-reads the scale and re-renders. Tapping a tile reads
 * the scale again, checks the reading, sends an AddToStockRequest and, once that succeeds, sends a
 * PrintLabelRequest built from the stored record. Dispose removes the subscription made during
 * initialisation.
 */
using Minoza.Scale.Hardware.Loadcell;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Primair;

[Layout(typeof(StockLayout))]
[Route("/butcher/stock/primair/{Id:int}")]
public class PrimairProduction : ComponentBase, IDisposable
{
    /// <summary>
    /// Batch id from the route segment; it only feeds GetAllBatchInfo, and the returned Batch is
    /// what stock requests and labels use.
    /// </summary>
    [Parameter] public int Id { get; set; } = 0;

    /// <summary>
    /// Optional animal id from the "dier" query value; null when absent, in which case the stock
    /// request carries no animal and no animal tag is rendered.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "dier")]
    public int? AnimalId { get; set; }

    /// <summary>
    /// Display text for the animal tag, read from "nr"; it is shown only when AnimalId is set.
    /// </summary>
    [Parameter, SupplyParameterFromQuery(Name = "nr")]
    public string? AnimalNumber { get; set; }

    [Inject] private Minoza.Scale.Shared.Infrastructure.IDbConnectionFactory DbConnectionFactory { get; set; }
    [Inject] private AlertService AlertService { get; set; }
    [Inject] private WeightFactory WeightFactory { get; set; }
    [Inject] private Minoza.Scale.Shared.Infrastructure.Butcher.PageStateService PageStateService { get; set; }
    [Inject] private IPrinterService PrinterService { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    /// <summary>
    /// Obtained from WeightFactory during initialisation; both the weight event handler and
    /// AddToStock read the scale through it.
    /// </summary>
    private WeightService WeightService { get; set; }
    public GetAllBatchInfoResponse BatchInfo { get; set; } = new();
    public WeightData WeightData { get; set; } = new();
    private Product[] PagedProducts { get; set; } = [];
    /// <summary>
    /// Recomputed on every page change and compared with ProductPageNumber to style the next
    /// button.
    /// </summary>
    private int ProductPages { get; set; } = 1;
    private int ProductPageSize = 20;
    private int ProductPageNumber = 1;
    public bool _isLoading { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        // While true, BuildRenderTree emits only the loader; Blazor renders at the first
        // incomplete await below, so the loader is what shows during the batch query.
        _isLoading = true;
        WeightService = WeightFactory.GetWeightService();
        WeightService.OnChange += OnWeightChanged;
        // Stores BatchSelection's route under the key "Primair".
        PageStateService.SetProperty("Primair", "/butcher/stock/primair");

        BatchInfo = await Mediator.Send(new GetAllBatchInfo(Id));

        // Builds page one of the tiles from the loaded batch; this call also sounds the key beep.
        HandleProductChangePage(1);

        _isLoading = false;
    }

    public async Task GetValue()
    {
        // A fresh reading replaces the previous one, and StateHasChanged goes through InvokeAsync
        // so the render runs on the component's dispatcher.
        WeightData = WeightService.GetSerialValue();
        await InvokeAsync(() => { StateHasChanged(); });
    }

    private void HandleProductChangePage(int p)
    {
        BeepService.KeyBeep();
        ProductPageNumber = p;
        // Page p covers products (p-1)*20 through p*20-1; for example page 3 of 45 products skips
        // 40 and takes the last 5.
        PagedProducts = BatchInfo.BatchProducten
            .Skip((ProductPageNumber - 1) * ProductPageSize)
            .Take(ProductPageSize).ToArray();

        // Ceiling division with a floor of one: 45 products give (45+19)/20 = 3 pages, and an
        // empty list still gives 1.
        ProductPages = Math.Max(1, (BatchInfo.BatchProducten.Count() + ProductPageSize - 1) / ProductPageSize);

        StateHasChanged();
    }

    private async Task AddToStock(Product product)
    {
        // The scale is read again at tap time instead of using the value from the last weight
        // event.
        WeightData = WeightService.GetSerialValue();
        // Either condition blocks registration; a weight of zero or less picks the first message
        // even when the status is also not Ok, and otherwise the status message is shown.
        if (WeightData.LoadcellStatus != LoadcellStatus.Ok || WeightData.Weight <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast(WeightData.Weight <= 0 ? "Leg het vlees op de weegschaal" : "Wacht tot het gewicht stabiel is", ToastLevel.Warning);
            return;
        }

        BeepService.KeyBeep();

        // AnimalId is null when the page was opened without the "dier" query value, as happens
        // when coming from the batch list.
        var req = new AddToStockRequest
        {
            Batch = BatchInfo.Batch,
            Product = product,
            Weight = WeightData.Weight,
            AnimalId = AnimalId
        };

        Voorraad stockResult;
        // Only the registration is guarded; on failure the exception message goes into an error
        // toast and no label is printed.
        try
        {
            stockResult = await Mediator.Send(req);
        }
        catch (Exception ex)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Registreren mislukt: " + ex.Message, ToastLevel.Error);
            return;
        }

        // The label takes Gewicht and Tht from the stored stock record, not from the raw reading.
        // A missing StoreWorldNumber becomes PLU 0, and the GetOwnEgNumberAsync lookup finishes
        // before BatchLabels.Create combines it with the batch, stock record id and product id.
        var printRequest = new Minoza.Scale.Shared.Infrastructure.PrintLabelRequest()
        {
            Weight = stockResult.Gewicht,
            Product = new Minoza.Scale.Data.Product
            {
                Name = product.Naam,
                Ingredients = product.Ingredienten,
                PluCode = product.StoreWorldNumber ?? 0
            },
            BacthData = BatchLabels.Create(BatchInfo.Batch, stockResult.Id, product.Id, await BatchLabels.GetOwnEgNumberAsync(DbConnectionFactory)),
            BestBeforeDate = stockResult.Tht,
            LabelId = 7
        };

        // StartNew with an async lambda yields a task of a task; Unwrap makes the await wait for
        // the print request itself, which runs on a thread-pool thread.
        await Task.Factory.StartNew(async () => { await Mediator.Send(printRequest); }).Unwrap();
    }

    /// <summary>
    /// An event handler cannot return a task, so this one is async void and passes GetValue to
    /// InvokeAsync, which runs it on the renderer's dispatcher whatever thread raised OnChange.
    /// </summary>
    private async void OnWeightChanged()
        => await InvokeAsync(GetValue);

    /// <summary>
    /// Removes the handler added in OnInitializedAsync so the weight service stops calling into
    /// this component once it is gone.
    /// </summary>
    public void Dispose()
        => WeightService.OnChange -= OnWeightChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing else is built while loading, so the Batch fields below are read only after
        // BatchInfo has been loaded.
        if (_isLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "sl-page column primair");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "weight-section");
        builder.OpenComponent<StockWeightSection>(5);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n        ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "sl-main");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "batch-bar sl-panel");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "batch-number");
        builder.AddMarkupContent(13, "<span class=\"sl-label\">Batch</span>\n                    ");
        // ExternBatchNummer is shown when it is not empty, otherwise VerzamelBatctNummer.
        builder.AddContent(14, string.IsNullOrEmpty(BatchInfo.Batch.ExternBatchNummer) ? BatchInfo.Batch.VerzamelBatctNummer : BatchInfo.Batch.ExternBatchNummer);
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n                ");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "batch-meta");
        builder.AddContent(18, BatchInfo.Batch.Datum.ToString("dd-MM-yyyy"));
        // The Ras name is preferred and the Leveracier name is the fallback; the separator span is
        // left out when neither exists.
        var origin = BatchInfo.Batch.Ras?.Naam ?? BatchInfo.Batch.Leveracier?.Naam;
        if (origin != null)
        {
            builder.OpenElement(19, "span");
            builder.AddMarkupContent(20, " · ");
            builder.AddContent(21, origin);
            builder.CloseElement();
        }
        builder.CloseElement();
        if (AnimalId.HasValue)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "sl-tag counter animal");
            builder.AddMarkupContent(24, "<i class=\"fa fa-tag\"></i> Dier ");
            builder.AddContent(25, AnimalNumber);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(26, "\n\n            ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "sl-tiles products");
        // Sequence numbers are fixed per source position and repeat on each loop pass, which is
        // how Blazor's diff matches them.
        foreach (var product in PagedProducts)
        {
            builder.OpenComponent<TouchElement>(29);
            builder.AddAttribute(30, "Class", "sl-tile");
            // foreach gives each pass its own product variable, so each tile's callback registers
            // the product it displays.
            builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create(this, () => AddToStock(product)));
            builder.AddAttribute(32, "ChildContent", new RenderFragment(tileBuilder =>
            {
                tileBuilder.OpenElement(33, "span");
                tileBuilder.AddAttribute(34, "class", "name");
                // ProductieNaam is shown when set, otherwise Naam.
                tileBuilder.AddContent(35, string.IsNullOrEmpty(product.ProductieNaam) ? product.Naam : product.ProductieNaam);
                tileBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n\n            ");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "sl-pager");
        builder.OpenElement(39, "button");
        // "disabled" is only appended to the class list; the previous button gets it on the first
        // page.
        builder.AddAttribute(40, "class", "page-btn " + (ProductPageNumber > 1 ? "" : "disabled"));
        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(ProductPageNumber - 1)));
        builder.AddMarkupContent(42, "<i class=\"fa fa-chevron-left\"></i>");
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n                ");
        builder.AddMarkupContent(44, "<span class=\"page-text\">Leg het deel op de weegschaal en tik het product aan</span>\n                ");
        builder.OpenElement(45, "button");
        // Next is styled disabled once the current page reaches the computed page count.
        builder.AddAttribute(46, "class", "page-btn " + (ProductPageNumber < ProductPages ? "" : "disabled"));
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(ProductPageNumber + 1)));
        builder.AddMarkupContent(48, "<i class=\"fa fa-chevron-right\"></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
