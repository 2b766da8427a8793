/*
 * Lets a user find a customer by typing on an on-screen keyboard. Customers load once at
 * initialization. Each key or backspace edits SearchString and reruns the filter, which returns to
 * page 1. Results are shown six per page, and the chosen customer is passed back through
 * OnSelectedCustomer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Components;
using Minoza.Scale.Shared.Components.Shared;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public partial class CustomerSearch
{
    public string SearchString { get; set; } = "";
    public string Space { get; set; } = " ";

    /// <summary>
    /// With 13 matches, PagesCount becomes (13 + 5) / 6 = 3.
    /// </summary>
    private const int PageSize = 6;

    public Klant[] Customers { get; set; } = [];

    [Parameter] public EventCallback<Klant> OnSelectedCustomer { get; set; }

    [Inject]
    private IMediator Mediator { get; set; } = null!;

    public List<Klant> SearchItems { get; set; } = new();
    public IEnumerable<Klant> PagedItems { get; set; } = new List<Klant>();
    private int PageNumber = 1;
    private int? PagesCount { get; set; }

    private List<List<string>> Keyboard =
    [
        ["Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P"],
        ["A", "S", "D", "F", "G", "H", "J", "K", "L"],
        ["Z", "X", "C", "V", "B", "N", "M"]
    ];

    protected override async Task OnInitializedAsync()
    {
        Customers = await Mediator.Send(new GetCustomersRequest());
    }

    private void OnSearch()
    {
        // Names are upper-cased to match the upper-case letters the keyboard appends, and an empty
        // SearchString matches every customer.
        SearchItems = Customers
            .Where(i => (i.VolledigeNaam ?? "").ToUpper().Contains(SearchString)).ToList();

        // A new filter always returns to page 1 without a key beep.
        HandleChangePage(1, false);
    }

    private void OnKeyClick(string key)
    {
        BeepService.KeyBeep();
        SearchString += key;

        OnSearch();
    }

    private void OnBackspace()
    {
        BeepService.KeyBeep();

        if (SearchString.Length > 0)
        {
            SearchString = SearchString.Remove(SearchString.Length - 1);
        }

        OnSearch();
    }

    private async Task CloseModal()
    {
        BeepService.KeyBeep();
        // No customer is passed, so the parent receives the default value instead of a selection.
        await OnSelectedCustomer.InvokeAsync();
    }

    private async Task SelectCustomer(Klant customer)
    {
        await OnSelectedCustomer.InvokeAsync(customer);
        BeepService.KeyBeep();
    }

    private void HandleChangePage(int p, bool useBeep = true)
    {
        // PagesCount holds the count from the previous call, and while it is null this comparison
        // is false, so only p < 1 is rejected.
        if (p < 1 || p > PagesCount)
        {
            BeepService.ErrorBeep();
            return;
        }

        if (useBeep)
        {
            BeepService.KeyBeep();
        }

        PageNumber = p;
        // Page 2, for example, skips 6 items and takes the next 6.
        PagedItems = SearchItems.Skip((PageNumber - 1) * PageSize).Take(PageSize).ToArray();
        // Never below 1, so an empty result still counts as one page.
        PagesCount = Math.Max(1, (SearchItems.Count + PageSize - 1) / PageSize);
        StateHasChanged();
    }
}
