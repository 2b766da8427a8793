/*
 * Code-behind for a page that loads batches and animal sorts through a single mediator query and
 * shows each in its own paged list. The selected sort filters which batches appear, and choosing a
 * sort returns the batch list to page one. Choosing a batch navigates to a route built from its
 * Id. The page handlers share the page-number and page-size fields with the reload method.
 */
using Blazored.Modal.Services;
using Blazored.Modal;
using Minoza.Scale.Shared.Components.Labeling;
using MediatR;
using Microsoft.AspNetCore.Components;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Secundair;

[Layout(typeof(Layout.StockLayout))]
[Route("/butcher/stock/secundair/{batchId}/products")]
public partial class ProductSelection
{
    [Parameter] public string BatchId { get; set; }
    [CascadingParameter] public IModalService Modal { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    public int BatchPages { get; set; } = 1;
    private bool IsLoading = false;


    public List<Batch> Batches { get; set; }
    public Batch[] PagedBatches { get; set; }
    private int batchPageSize = 20;
    private int batchPageNumber = 1;


    public List<DierSoort> Sorts { get; set; }
    public IEnumerable<DierSoort> PagedSorts { get; set; }
    private int groupPageSize = 6;
    private int groupPageNumber = 1;

    public Batch SelectedBatch { get; set; }
    public DierSoort SelectedSort { get; set; }


    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        var response = await Mediator.Send(new GetBatches());

        Batches = response.Batches.ToList();
        Sorts = response.DierSoorten.ToList();

        // The first sort becomes the default filter, and it must be set before
        // HandleBatchChangePage runs because that method reads SelectedSort.Id.
        SelectedSort = Sorts.FirstOrDefault();

        HandleBatchChangePage(1);
        HandleGroupChangePage(1);
        
        IsLoading = false;
        StateHasChanged();
    }

    private async Task UpdateBatches()
    {
        var response = await Mediator.Send(new GetBatches());

        Batches = response.Batches.ToList();
        Sorts = response.DierSoorten.ToList();
        // This reload keeps the current batch page number instead of returning to page one.
        HandleBatchChangePage(batchPageNumber);
    }

    private async Task ShowSearchModal()
    {
        BeepService.KeyBeep();
        var response = await Modal.Show<Search>(null, new ModalOptions()
        {
            DisableBackgroundCancel = true,
            HideHeader = true,
            Class = "search-modal",
            Position = ModalPosition.Top
        }).Result;

        if (!response.Cancelled)
        {
            // Because of the as cast, a result whose Data is not a Batch leaves SelectedBatch
            // null.
            SelectedBatch = response.Data as Batch;
        }
    }

    private void SelectGroup(DierSoort sort)
    {
        SelectedSort = sort;
        HandleBatchChangePage(1);
    }

    private void SelectBatch(Batch batch)
    {
        BeepService.KeyBeep();
        NavManager.NavigateTo($"/butcher/stock/primair/{batch.Id}");
    }

    private void HandleBatchChangePage(int p)
    {
        BeepService.KeyBeep();
        batchPageNumber = p;
        // Page p holds matching batches from index (p-1)*20 up to index p*20-1.
        PagedBatches = Batches.Where(i => i.DierSoort.Id == SelectedSort.Id).Skip((batchPageNumber - 1) * batchPageSize).Take(batchPageSize).ToArray();

        // This is ceiling division: 41 matches give (41+19)/20 = 3 pages, and zero matches still
        // give 1.
        BatchPages = Math.Max(1, (Batches.Where(i => i.DierSoort.Id == SelectedSort.Id).Count() + batchPageSize - 1) / batchPageSize);

        StateHasChanged();
    }

    private void HandleGroupChangePage(int p)
    {
        BeepService.KeyBeep();
        groupPageNumber = p;
        // This query is not materialized, so Skip and Take run again each time PagedSorts is
        // enumerated.
        PagedSorts = Sorts.Skip((groupPageNumber - 1) * groupPageSize).Take(groupPageSize);

        StateHasChanged();
    }
}
