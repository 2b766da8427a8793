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
[Route("/butcher/stock/primair")]
public class BatchSelection : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    private const int batchPageSize = 20;
    public List<Batch> Batches { get; set; } = new();
    public Batch[] PagedBatches { get; set; } = [];
    public int BatchPages { get; set; } = 1;
    public DierSoort SelectedSort { get; set; }
    public List<DierSoort> Sorts { get; set; } = new();
    private int batchPageNumber = 1;
    private bool IsLoading = true;

    protected override async Task OnInitializedAsync()
    {
        var response = await Mediator.Send(new GetBatches());

        Batches = response.Batches.ToList();
        Sorts = response.DierSoorten.ToList();
        SelectedSort = Sorts.FirstOrDefault();
        HandleBatchChangePage(1, beep: false);

        IsLoading = false;
    }


    void SelectGroup(DierSoort sort)
    {
        SelectedSort = sort;
        HandleBatchChangePage(1, beep: true);
    }

    private void SelectBatch(Batch batch)
    {
        BeepService.KeyBeep();
        NavManager.NavigateTo($"/butcher/stock/primair/{batch.Id}");
    }


    void HandleBatchChangePage(int p, bool beep = true)
    {
        if (beep)
        {
            BeepService.KeyBeep();
        }

        var list = Batches.Where(i => i.DierSoort?.Id == SelectedSort?.Id).ToList();
        BatchPages = Math.Max(1, (list.Count + batchPageSize - 1) / batchPageSize);
        batchPageNumber = Math.Clamp(p, 1, BatchPages);
        PagedBatches = list.Skip((batchPageNumber - 1) * batchPageSize).Take(batchPageSize).ToArray();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (IsLoading)
        {
            __builder.OpenComponent<ScaleLoader>(0);
            __builder.CloseComponent();
            return;
        }

        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "sl-page column batch-selection");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "sl-main");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "sl-header");
        __builder.AddMarkupContent(7, "<div class=\"sl-title\">Batches<small>Kies de batch die je gaat uitsnijden, of scan een karkas</small></div>\n                ");
        __builder.OpenElement(8, "button");
        __builder.AddAttribute(9, "class", "touch-btn small");
        __builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavManager.NavigateTo("/butcher/stock/clearance/manual")));
        __builder.AddMarkupContent(11, "<i class=\"fa fa-pen\"></i>\n                    ");
        __builder.AddMarkupContent(12, "<span>Karkas zonder barcode</span>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\n\n            ");
        __builder.OpenElement(14, "div");
        __builder.AddAttribute(15, "class", "sl-chips");
        foreach (var sort in Sorts)
        {
            __builder.OpenElement(16, "button");
            __builder.AddAttribute(17, "class", "sl-chip " + (sort.Id == SelectedSort?.Id ? "selected" : ""));
            __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectGroup(sort)));
            __builder.AddContent(19, sort.Naam);
            __builder.AddMarkupContent(20, "\n                        ");
            __builder.OpenElement(21, "span");
            __builder.AddAttribute(22, "class", "count");
            __builder.AddContent(23, Batches.Count(i => i.DierSoort?.Id == sort.Id));
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();

        if (PagedBatches.Length == 0)
        {
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "sl-empty");
            __builder.AddMarkupContent(26, "<i class=\"fa fa-box-open\"></i>\n                    Geen batches van ");
            __builder.AddContent(27, SelectedSort?.Naam);
            __builder.AddMarkupContent(28, ".\n                ");
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "sl-tiles batches");
            foreach (var batch in PagedBatches)
            {
                __builder.OpenComponent<TouchElement>(31);
                __builder.AddAttribute(32, "Class", "sl-tile");
                __builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create(this, () => SelectBatch(batch)));
                __builder.AddAttribute(34, "ChildContent", new RenderFragment(__builder2 =>
                {
                    __builder2.OpenElement(35, "span");
                    __builder2.AddAttribute(36, "class", "name");
                    __builder2.AddContent(37, string.IsNullOrEmpty(batch.ExternBatchNummer) ? batch.VerzamelBatctNummer : batch.ExternBatchNummer);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(38, "\n                            ");
                    __builder2.OpenElement(39, "span");
                    __builder2.AddAttribute(40, "class", "sub");
                    __builder2.AddContent(41, batch.Datum.ToString("dd-MM-yy"));
                    __builder2.AddContent(42, batch.Leveracier == null ? "" : " · " + batch.Leveracier.Naam);
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }

        __builder.OpenElement(43, "div");
        __builder.AddAttribute(44, "class", "sl-pager");
        __builder.OpenElement(45, "button");
        __builder.AddAttribute(46, "class", "page-btn " + (batchPageNumber > 1 ? "" : "disabled"));
        __builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleBatchChangePage(batchPageNumber - 1, beep: true)));
        __builder.AddMarkupContent(48, "<i class=\"fa fa-chevron-left\"></i>");
        __builder.CloseElement();
        __builder.AddMarkupContent(49, "\n                ");
        __builder.OpenElement(50, "span");
        __builder.AddAttribute(51, "class", "page-text");
        __builder.AddContent(52, "Pagina ");
        __builder.AddContent(53, batchPageNumber);
        __builder.AddContent(54, " van ");
        __builder.AddContent(55, BatchPages);
        __builder.CloseElement();
        __builder.AddMarkupContent(56, "\n                ");
        __builder.OpenElement(57, "button");
        __builder.AddAttribute(58, "class", "page-btn " + (batchPageNumber < BatchPages ? "" : "disabled"));
        __builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleBatchChangePage(batchPageNumber + 1, beep: true)));
        __builder.AddMarkupContent(60, "<i class=\"fa fa-chevron-right\"></i>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
