/*
 * Shows a paged grid of animal sorts and, for the selected sort, a paged list of batches, both
 * loaded with one GetBatches request through MediatR. Choosing a sort restarts batch paging at
 * page one, and choosing a batch navigates to the primair page for its id. The two
 * HandleChangePage methods read and update the page-number and page-size fields, then rerender.
 */
using Minoza.Scale.Shared.Components.Labeling;
using Minoza.Scale.Shared.Components.Layout;
using MediatR;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Slagerij.Core.Data.Models;
using Microsoft.AspNetCore.Components.Rendering;
using Minoza.Scale.Shared.Components.Shared;


namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Secundair;
#pragma warning disable ASP0006
#pragma warning disable CS0618
#pragma warning disable CA1416

[Layout(typeof(StockLayout))]
[Route("/butcher/stock/secundair")]
public partial class BatchSelection
{
    bool IsLoading;
    public int BatchPages { get; set; } = 1;
    private int batchPageSize = 20;
    private int batchPageNumber = 1;
    private int groupPageSize = 6;
    private int groupPageNumber = 1;

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        var resp = await Mediator.Send(new GetBatches());
        Batches = resp.Batches.ToList();
        Sorts = resp.DierSoorten.ToList();
        // The first sort becomes the selection before the paging calls, because
        // HandleBatchChangePage filters on SelectedSort.Id.
        SelectedSort = Sorts.FirstOrDefault();
        HandleBatchChangePage(1);
        HandleGroupChangePage(1);
        IsLoading = false;
        StateHasChanged();
    }

    private async Task UpdateBatches()
    {
        var resp = await Mediator.Send(new GetBatches());
        Batches = resp.Batches.ToList();
        Sorts = resp.DierSoorten.ToList();
        // Keeps the current batch page, while the selected sort and the group page stay as they
        // were.
        HandleBatchChangePage(batchPageNumber);
    }

    private async Task ShowSearchModal()
    {
        BeepService.KeyBeep();
        var options = new ModalOptions()
        {
            DisableBackgroundCancel = true,
            HideHeader = true,
            Class = "search-modal",
            Position = ModalPosition.TopCenter
        };
        var result = await Modal.Show<Search>(null, options).Result;
        if (!result.Cancelled)
        {
            // Data is cast with as, so a result that is not a Batch leaves SelectedBatch null.
            SelectedBatch = result.Data as Batch;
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
        // Filters on the selected sort's id, then skips earlier pages: with 45 matching batches
        // and a page size of 20, page 3 skips 40 and takes the last 5.
        PagedBatches = Batches.Where(i=> i.DierSoort.Id == SelectedSort.Id)
         .Skip((batchPageNumber - 1) * batchPageSize)
         .Take(batchPageSize)
         .ToArray();
        // Ceiling division gives the page count, so 45 batches make (45 + 19) / 20 = 3 pages, and
        // Math.Max keeps one page when none match.
        BatchPages = Math.Max(1, (Batches.Where(i => i.DierSoort.Id == SelectedSort.Id).Count() + batchPageSize - 1) / batchPageSize);
        StateHasChanged();
    }
    private void HandleGroupChangePage(int p)
    {
        BeepService.KeyBeep();
        groupPageNumber = p;
        // Deferred Skip/Take query over the list Sorts holds now: page 2 skips 6 sorts and shows
        // up to the next 6.
        PagedSorts = Sorts
        .Skip((groupPageNumber - 1) * groupPageSize)
        .Take(groupPageSize);
        StateHasChanged();
    }

    [CascadingParameter]
    public IModalService Modal { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    public List<Batch> Batches { get; set; }
    public Batch[] PagedBatches { get; set; }

    public List<DierSoort> Sorts { get; set; }
    public IEnumerable<DierSoort> PagedSorts { get; set; }

    public Batch SelectedBatch { get; set; }
    public DierSoort SelectedSort { get; set; }
 
 }
