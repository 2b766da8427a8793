/*
 * Lists loaded batches filtered by DierSoort and paged twenty at a time, so the user can pick one.
 * OnInitializedAsync fetches batches and DierSoort values in a single mediator request, selects
 * the first DierSoort and fills page one. Choosing a chip or a pager button refilters the full
 * list and recomputes the page. Tapping a batch tile navigates to the production route for that
 * batch id, and a header button leads to the manual carcass page. Until loading ends, only a
 * loader is rendered.
 */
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

    /// <summary>
    /// Tiles per page; used both to slice the filtered list and to compute the page count.
    /// </summary>
    private const int batchPageSize = 20;
    /// <summary>
    /// Full unfiltered list as loaded; paging and chip counts derive from it, and it is not
    /// reloaded after initialisation.
    /// </summary>
    public List<Batch> Batches { get; set; } = new();
    public Batch[] PagedBatches { get; set; } = [];
    public int BatchPages { get; set; } = 1;
    /// <summary>
    /// Null when the response has no DierSoort values; the filter then matches only batches whose
    /// DierSoort is also null, because lifted equality treats two nulls as equal.
    /// </summary>
    public DierSoort SelectedSort { get; set; }
    public List<DierSoort> Sorts { get; set; } = new();
    private int batchPageNumber = 1;
    /// <summary>
    /// Starts true, so the first render, before the mediator request completes, shows only the
    /// loader.
    /// </summary>
    private bool IsLoading = true;

    protected override async Task OnInitializedAsync()
    {
        var response = await Mediator.Send(new GetBatches());

        Batches = response.Batches.ToList();
        Sorts = response.DierSoorten.ToList();
        // FirstOrDefault yields null when the list is empty.
        SelectedSort = Sorts.FirstOrDefault();
        // The initial fill passes beep: false, so opening the page makes no key sound.
        HandleBatchChangePage(1, beep: false);

        IsLoading = false;
    }


    void SelectGroup(DierSoort sort)
    {
        SelectedSort = sort;
        // Switching DierSoort returns to page one, since the old page number may not exist under
        // the new filter.
        HandleBatchChangePage(1, beep: true);
    }

    private void SelectBatch(Batch batch)
    {
        BeepService.KeyBeep();
        // Opens PrimairProduction for this batch without "dier" or "nr" query values, so that page
        // runs with no animal.
        NavManager.NavigateTo($"/butcher/stock/primair/{batch.Id}");
    }


    void HandleBatchChangePage(int p, bool beep = true)
    {
        if (beep)
        {
            BeepService.KeyBeep();
        }

        // The filter is rebuilt on each call from Batches and the current SelectedSort rather than
        // cached.
        var list = Batches.Where(i => i.DierSoort?.Id == SelectedSort?.Id).ToList();
        // Ceiling division with a minimum of one: 41 batches give (41+19)/20 = 3 pages, and zero
        // batches give 1.
        BatchPages = Math.Max(1, (list.Count + batchPageSize - 1) / batchPageSize);
        // Clamping keeps the page in range for any click: p = 0 on page one stays 1, and p = 4
        // with 3 pages becomes 3.
        batchPageNumber = Math.Clamp(p, 1, BatchPages);
        // Page 3 of 41 batches skips 40 and takes the single remaining batch.
        PagedBatches = list.Skip((batchPageNumber - 1) * batchPageSize).Take(batchPageSize).ToArray();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoading)
        {
            builder.OpenComponent<ScaleLoader>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "sl-page column batch-selection");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "sl-main");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "sl-header");
        builder.AddMarkupContent(7, "<div class=\"sl-title\">Batches<small>Kies de batch die je gaat uitsnijden, of scan een karkas</small></div>\n                ");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "touch-btn small");
        // Navigates to the manual clearance route.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavManager.NavigateTo("/butcher/stock/clearance/manual")));
        builder.AddMarkupContent(11, "<i class=\"fa fa-pen\"></i>\n                    ");
        builder.AddMarkupContent(12, "<span>Karkas zonder barcode</span>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n\n            ");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "sl-chips");
        foreach (var sort in Sorts)
        {
            builder.OpenElement(16, "button");
            // Only the chip whose Id matches SelectedSort's Id gets the selected class.
            builder.AddAttribute(17, "class", "sl-chip " + (sort.Id == SelectedSort?.Id ? "selected" : ""));
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectGroup(sort)));
            builder.AddContent(19, sort.Naam);
            builder.AddMarkupContent(20, "\n                        ");
            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "count");
            // The count covers every loaded batch of that DierSoort, independent of the current
            // page.
            builder.AddContent(23, Batches.Count(i => i.DierSoort?.Id == sort.Id));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Shown when the selected DierSoort has no batches; a null SelectedSort renders an empty
        // name.
        if (PagedBatches.Length == 0)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "sl-empty");
            builder.AddMarkupContent(26, "<i class=\"fa fa-box-open\"></i>\n                    Geen batches van ");
            builder.AddContent(27, SelectedSort?.Naam);
            builder.AddMarkupContent(28, ".\n                ");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "sl-tiles batches");
            foreach (var batch in PagedBatches)
            {
                builder.OpenComponent<TouchElement>(31);
                builder.AddAttribute(32, "Class", "sl-tile");
                // Each foreach pass has its own batch variable, so each tile navigates to the
                // batch it displays.
                builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create(this, () => SelectBatch(batch)));
                builder.AddAttribute(34, "ChildContent", new RenderFragment(tileBuilder =>
                {
                    tileBuilder.OpenElement(35, "span");
                    tileBuilder.AddAttribute(36, "class", "name");
                    // ExternBatchNummer when not empty, otherwise VerzamelBatctNummer, the same
                    // choice the production page's batch bar makes.
                    tileBuilder.AddContent(37, string.IsNullOrEmpty(batch.ExternBatchNummer) ? batch.VerzamelBatctNummer : batch.ExternBatchNummer);
                    tileBuilder.CloseElement();
                    tileBuilder.AddMarkupContent(38, "\n                            ");
                    tileBuilder.OpenElement(39, "span");
                    tileBuilder.AddAttribute(40, "class", "sub");
                    tileBuilder.AddContent(41, batch.Datum.ToString("dd-MM-yy"));
                    // The Leveracier name is appended after a separator only when a Leveracier is
                    // set.
                    tileBuilder.AddContent(42, batch.Leveracier == null ? "" : " · " + batch.Leveracier.Naam);
                    tileBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "sl-pager");
        builder.OpenElement(45, "button");
        builder.AddAttribute(46, "class", "page-btn " + (batchPageNumber > 1 ? "" : "disabled"));
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleBatchChangePage(batchPageNumber - 1, beep: true)));
        builder.AddMarkupContent(48, "<i class=\"fa fa-chevron-left\"></i>");
        builder.CloseElement();
        builder.AddMarkupContent(49, "\n                ");
        builder.OpenElement(50, "span");
        builder.AddAttribute(51, "class", "page-text");
        builder.AddContent(52, "Pagina ");
        // Shows the clamped page number against the computed count, for example "Pagina 1 van 3".
        builder.AddContent(53, batchPageNumber);
        builder.AddContent(54, " van ");
        builder.AddContent(55, BatchPages);
        builder.CloseElement();
        builder.AddMarkupContent(56, "\n                ");
        builder.OpenElement(57, "button");
        // Next is styled disabled on the last page, and the clamp in HandleBatchChangePage keeps a
        // click there from moving past it.
        builder.AddAttribute(58, "class", "page-btn " + (batchPageNumber < BatchPages ? "" : "disabled"));
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleBatchChangePage(batchPageNumber + 1, beep: true)));
        builder.AddMarkupContent(60, "<i class=\"fa fa-chevron-right\"></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
