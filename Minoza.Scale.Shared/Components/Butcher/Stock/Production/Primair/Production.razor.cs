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
    [Parameter] public int Id { get; set; } = 0;

    [Parameter, SupplyParameterFromQuery(Name = "dier")]
    public int? AnimalId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "nr")]
    public string? AnimalNumber { get; set; }

    [Inject] private Minoza.Scale.Shared.Infrastructure.IDbConnectionFactory DbConnectionFactory { get; set; }
    [Inject] private AlertService AlertService { get; set; }
    [Inject] private WeightFactory WeightFactory { get; set; }
    [Inject] private Minoza.Scale.Shared.Infrastructure.Butcher.PageStateService PageStateService { get; set; }
    [Inject] private IPrinterService PrinterService { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    private WeightService WeightService { get; set; }
    public GetAllBatchInfoResponse BatchInfo { get; set; } = new();
    public WeightData WeightData { get; set; } = new();
    private Product[] PagedProducts { get; set; } = [];
    private int ProductPages { get; set; } = 1;
    private int ProductPageSize = 20;
    private int ProductPageNumber = 1;
    public bool _isLoading { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        WeightService = WeightFactory.GetWeightService();
        WeightService.OnChange += OnWeightChanged;
        PageStateService.SetProperty("Primair", "/butcher/stock/primair");

        BatchInfo = await Mediator.Send(new GetAllBatchInfo(Id));

        HandleProductChangePage(1);

        _isLoading = false;
    }

    public async Task GetValue()
    {
        WeightData = WeightService.GetSerialValue();
        await InvokeAsync(() => { StateHasChanged(); });
    }

    private void HandleProductChangePage(int p)
    {
        BeepService.KeyBeep();
        ProductPageNumber = p;
        PagedProducts = BatchInfo.BatchProducten
            .Skip((ProductPageNumber - 1) * ProductPageSize)
            .Take(ProductPageSize).ToArray();

        ProductPages = Math.Max(1, (BatchInfo.BatchProducten.Count() + ProductPageSize - 1) / ProductPageSize);

        StateHasChanged();
    }

    private async Task AddToStock(Product product)
    {
        WeightData = WeightService.GetSerialValue();
        if (WeightData.LoadcellStatus != LoadcellStatus.Ok || WeightData.Weight <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast(WeightData.Weight <= 0 ? "Leg het vlees op de weegschaal" : "Wacht tot het gewicht stabiel is", ToastLevel.Warning);
            return;
        }

        BeepService.KeyBeep();

        var req = new AddToStockRequest
        {
            Batch = BatchInfo.Batch,
            Product = product,
            Weight = WeightData.Weight,
            AnimalId = AnimalId
        };

        Voorraad stockResult;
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

        await Task.Factory.StartNew(async () => { await Mediator.Send(printRequest); }).Unwrap();
    }

    private async void OnWeightChanged()
        => await InvokeAsync(GetValue);

    public void Dispose()
        => WeightService.OnChange -= OnWeightChanged;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_isLoading)
        {
            __builder.OpenComponent<ScaleLoader>(0);
            __builder.CloseComponent();
            return;
        }

        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "sl-page column primair");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "weight-section");
        __builder.OpenComponent<StockWeightSection>(5);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n        ");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "sl-main");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "batch-bar sl-panel");
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "batch-number");
        __builder.AddMarkupContent(13, "<span class=\"sl-label\">Batch</span>\n                    ");
        __builder.AddContent(14, string.IsNullOrEmpty(BatchInfo.Batch.ExternBatchNummer) ? BatchInfo.Batch.VerzamelBatctNummer : BatchInfo.Batch.ExternBatchNummer);
        __builder.CloseElement();
        __builder.AddMarkupContent(15, "\n                ");
        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "class", "batch-meta");
        __builder.AddContent(18, BatchInfo.Batch.Datum.ToString("dd-MM-yyyy"));
        var origin = BatchInfo.Batch.Ras?.Naam ?? BatchInfo.Batch.Leveracier?.Naam;
        if (origin != null)
        {
            __builder.OpenElement(19, "span");
            __builder.AddMarkupContent(20, " · ");
            __builder.AddContent(21, origin);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        if (AnimalId.HasValue)
        {
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "sl-tag counter animal");
            __builder.AddMarkupContent(24, "<i class=\"fa fa-tag\"></i> Dier ");
            __builder.AddContent(25, AnimalNumber);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(26, "\n\n            ");
        __builder.OpenElement(27, "div");
        __builder.AddAttribute(28, "class", "sl-tiles products");
        foreach (var product in PagedProducts)
        {
            __builder.OpenComponent<TouchElement>(29);
            __builder.AddAttribute(30, "Class", "sl-tile");
            __builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create(this, () => AddToStock(product)));
            __builder.AddAttribute(32, "ChildContent", new RenderFragment(__builder2 =>
            {
                __builder2.OpenElement(33, "span");
                __builder2.AddAttribute(34, "class", "name");
                __builder2.AddContent(35, string.IsNullOrEmpty(product.ProductieNaam) ? product.Naam : product.ProductieNaam);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(36, "\n\n            ");
        __builder.OpenElement(37, "div");
        __builder.AddAttribute(38, "class", "sl-pager");
        __builder.OpenElement(39, "button");
        __builder.AddAttribute(40, "class", "page-btn " + (ProductPageNumber > 1 ? "" : "disabled"));
        __builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(ProductPageNumber - 1)));
        __builder.AddMarkupContent(42, "<i class=\"fa fa-chevron-left\"></i>");
        __builder.CloseElement();
        __builder.AddMarkupContent(43, "\n                ");
        __builder.AddMarkupContent(44, "<span class=\"page-text\">Leg het deel op de weegschaal en tik het product aan</span>\n                ");
        __builder.OpenElement(45, "button");
        __builder.AddAttribute(46, "class", "page-btn " + (ProductPageNumber < ProductPages ? "" : "disabled"));
        __builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(ProductPageNumber + 1)));
        __builder.AddMarkupContent(48, "<i class=\"fa fa-chevron-right\"></i>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
