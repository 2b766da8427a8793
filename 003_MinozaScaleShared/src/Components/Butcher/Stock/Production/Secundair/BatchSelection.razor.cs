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
    private int productPageSize = 20;
    private int productPageNumber = 1;
    private int groupPageSize = 6;
    private int groupPageNumber = 1;

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        var resp = await Mediator.Send(new GetBatches());
        Batches = resp.Batches.ToList();
        Sorts = resp.DierSoorten.ToList();
        SelectedSort = Sorts.FirstOrDefault();
        HandleProductChangePage(1);
        HandleGroupChangePage(1);
        IsLoading = false;
        StateHasChanged();
    }

    private async Task UpdateProducts()
    {
        var resp = await Mediator.Send(new GetBatches());
        Batches = resp.Batches.ToList();
        Sorts = resp.DierSoorten.ToList();
        HandleProductChangePage(productPageNumber);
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
            SelectedBatch = result.Data as Batch;
        }
    }

    private void SelectGroup(DierSoort sort)
    {
        SelectedSort = sort;
        HandleProductChangePage(1);
    }

    private void SelectBatch(Batch batch)
    {
        BeepService.KeyBeep();
        NavManager.NavigateTo($"/butcher/stock/primair/{batch.Id}");
    }

    private void HandleProductChangePage(int p)
    {
        BeepService.KeyBeep();
        productPageNumber = p;
        PagedBatches = Batches.Where(i=> i.DierSoort.Id == SelectedSort.Id)
         .Skip((productPageNumber - 1) * productPageSize)
         .Take(productPageSize)
         .ToArray();
        BatchPages = Math.Max(1, (Batches.Where(i => i.DierSoort.Id == SelectedSort.Id).Count() + productPageSize - 1) / productPageSize);
        StateHasChanged();
    }
    private void HandleGroupChangePage(int p)
    {
        BeepService.KeyBeep();
        groupPageNumber = p;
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
