/*
 * Blazor page for editing one packing slip. On start it fetches the slip and product list through
 * the mediator, then shows the slip's rows six per page. Modals add, edit or delete a row, and
 * after each change the whole slip is sent back through the mediator. A confirmed close sends a
 * close request and returns to the order list. Packingslip.Regels holds all rows; PackingSlipRows
 * is only the current page's slice, rebuilt by HandleChangePage from PageNumber and PagesCount.
 */
namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;

[Layout(typeof(StockLayout))]
public partial class EditPackingslip : ComponentBase
{
    [CascadingParameter]
    public Blazored.Modal.Services.IModalService Modal { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private PageStateService PageStateService { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    [Parameter]
    public int Id { get; set; }

    /// <summary>
    /// True only while OnInitializedAsync is awaiting the slip data.
    /// </summary>
    public bool _isLoading { get; set; }
    private Product[] Products { get; set; } = Array.Empty<Product>();
    private Pakbon Packingslip { get; set; } = new();
    private PakbonRegel[] PackingSlipRows { get; set; } = Array.Empty<PakbonRegel>();
    private int PageNumber { get; set; } = 1;
    private int PagesCount { get; set; } = 1;
    private const int PageSize = 6;

    // Aantal regels zonder herkomst (geen batch en geen stuk).
    private int LooseRows => Packingslip.Regels.Count(i => i.Batch == null && i.VoorrraadRegel == null);

    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        PageStateService.SetProperty("Pakbon", "/butcher/order/list");

        var response = await Mediator.Send(new GetPackingslipRequest(Id));
        Packingslip = response.Packingslip;
        Products = response.Products;
        // PagesCount still holds its initial 1 here, so page 1 passes the range check; the real
        // count is worked out inside the call.
        HandleChangePage(1, false);
        _isLoading = false;
    }

    private void HandleChangePage(int p, bool useBeep = true)
    {
        // The check uses PagesCount from the previous call, so any caller that adds rows must
        // raise PagesCount before asking for a later page.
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
        // Example with 13 rows: page 3 skips 12 rows and takes the one that is left.
        PackingSlipRows = Packingslip.Regels.Skip((PageNumber - 1) * PageSize).Take(PageSize).ToArray();
        // Ceiling division: 13 rows gives (13 + 5) / 6 = 3 pages. With no rows the result is 0, so
        // the next step clamps it to 1 to keep page 1 valid.
        PagesCount = (Packingslip.Regels.Count() + PageSize - 1) / PageSize;
        if (PagesCount == 0)
        {
            PagesCount = 1;
        }

        StateHasChanged();
    }

    private string GetCustomerName(Klant customer)
    {
        // A non-empty company name wins; otherwise the three name parts are joined with single
        // spaces.
        return string.IsNullOrEmpty(customer.Bedrijfsnaam) ?
            $"{customer.Voornaam} {customer.Tussenvoegsel} {customer.Achternaam}" :
            customer.Bedrijfsnaam;
    }

    private async Task AddPackingslipRow()
    {
        BeepService.KeyBeep();

        var parameters = new ModalParameters();
        parameters.Add("IsConsumer", Packingslip.Klant.IsParticulier);

        var modal = Modal?.Show<EditRowModal>(null, parameters, new ModalOptions()
        {
            HideHeader = true,
            DisableBackgroundCancel = true,
            Class = "order-modal",
            Position = ModalPosition.Middle
        });

        // With background cancel disabled, the modal only closes through its own buttons.
        var result = await modal.Result;
        if (!result.Cancelled)
        {
            var editPackingslipResult = result.Data as EditRowModalResult;
            if (!editPackingslipResult.IsDeleted)
            {
                Packingslip.Regels.Add(editPackingslipResult.PackingslipRow);
                await Mediator.Send(new UpdatePackingslipRequest() { PackingSlip = Packingslip, Complete = false });
                // The count is raised before the jump so the range check accepts the new last
                // page. Example: 12 rows plus the new one gives 3 pages, and page 3 shows the
                // added row.
                PagesCount = (Packingslip.Regels.Count + PageSize - 1) / PageSize;
                HandleChangePage(PagesCount, false);
            }
        }
    }

    private async Task EditPackingslipRow(PakbonRegel regel)
    {
        BeepService.KeyBeep();

        var parameters = new ModalParameters();
        parameters.Add("IsConsumer", Packingslip.Klant.IsParticulier);
        parameters.Add("PakbonRegel", regel);

        var modal = Modal?.Show<EditRowModal>(null, parameters, new ModalOptions()
        {
            HideHeader = true,
            Class = "order-modal",
            Position = ModalPosition.Middle,
        });

        var result = await modal.Result;
        if (!result.Cancelled)
        {
            var editPackingslipResult = result.Data as EditRowModalResult;
            if (editPackingslipResult.IsDeleted)
            {
                // The row leaves the local list first. The request then carries the modal's row as
                // DeletedPakbonRegel, so the saved slip no longer contains it and the removed row
                // is named separately.
                Packingslip.Regels.Remove(regel);
                regel = editPackingslipResult.PackingslipRow;

                await Mediator.Send(new UpdatePackingslipRequest() { PackingSlip = Packingslip, DeletedPakbonRegel = regel, Complete = false });
                // Jumps back to page 1 because the current page may now be past the end.
                HandleChangePage(1, false);
            }
            else
            {
                regel = editPackingslipResult.PackingslipRow;

                await Mediator.Send(new UpdatePackingslipRequest() { PackingSlip = Packingslip, Complete = false });
                // Rebuilds the current page's slice so the edited row is shown again.
                HandleChangePage(PageNumber, false);
            }
        }
    }

    private async Task ClosePackingslip()
    {
        // An empty slip cannot be closed; it only gets an error beep.
        if (Packingslip.Regels.Count == 0)
        {
            BeepService.ErrorBeep();
            return;
        }

        BeepService.KeyBeep();

        var parameters = new ModalParameters();
        parameters.Add("Title", "Pakbon sluiten");
        parameters.Add("Message", "Weet je zeker dat deze pakbon klaar is?");

        var modal = Modal?.Show<ConfirmModal>(null, parameters, new ModalOptions()
        {
            HideHeader = true,
            Class = "order-modal",
            DisableBackgroundCancel = true,
            Position = ModalPosition.Middle
        });

        var result = await modal.Result;
        // The confirm modal returns its answer as a bool in Data; the slip is closed only on a
        // positive answer.
        if (!result.Cancelled && (bool)result.Data)
        {
            await Mediator.Send(new ClosePackingslipRequest(Packingslip));
            NavigationManager.NavigateTo("/butcher/order/list", false);
        }
    }

    private void ShowOrderDetailsModal()
    {
        // A slip with no linked order opens no modal and makes no beep.
        if (Packingslip.Order == null)
        {
            return;
        }
        BeepService.KeyBeep();

        var parameters = new ModalParameters();
        parameters.Add("Order", Packingslip.Order);
        // The order detail modal is opened with its packing-slip creation option turned off.
        parameters.Add("CreatePackingslipDisabled", true);
        Modal?.Show<Minoza.Scale.Shared.Components.Butcher.Stock.Order.List.OrderDetailModal>(null, parameters, new ModalOptions()
        {
            HideHeader = true,
            Class = "order-modal",
            Position = ModalPosition.Middle,
        });
    }
}
