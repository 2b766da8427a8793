/*
 * Loads an animal by barcode, stores the scale's stable nett weight as its cold weight, then opens
 * the primal stock page. A save reads the weight service fetched at initialisation, refuses
 * unstable or non-positive readings with a beep and warning toast, and routes using the animal the
 * update returns.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance;

public partial class Clearance : ComponentBase
{
    [Parameter]
    public string Barcode { get; set; } = string.Empty;

    [Inject]
    private AlertService AlertService { get; set; } = null!;

    [Inject]
    private NavigationManager NavManager { get; set; } = null!;

    [Inject]
    private WeightFactory WeightFactory { get; set; } = null!;

    [Inject]
    private IMediator Mediator { get; set; } = null!;

    private WeightService WeightService { get; set; } = null!;

    public Slagerij.Core.Data.Models.Dier Animal { get; set; } = null;

    public bool _isLoading { get; set; }
    private bool _isSaving;

    protected override void OnInitialized()
    {
        // Fetched once, so each save reads the latest WeightData from this same service.
        WeightService = WeightFactory.GetWeightService();
    }

    protected override async Task OnParametersSetAsync()
    {
        _isLoading = true;

        Animal = await Mediator.Send(new GetAnimalDataRequest(Barcode));

        _isLoading = false;
    }

    private async Task SaveColdWeight()
    {
        var data = WeightService.WeightData;

        // A reading of zero or less is refused even when stable, and the toast names that
        // empty-scale case first.
        if (data.LoadcellStatus != LoadcellStatus.Stable || data.NettWeight <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast(data.NettWeight <= 0 ? "Hang het karkas aan de weegschaal" : "Wacht tot het gewicht stabiel is", ToastLevel.Warning);
            return;
        }

        _isSaving = true;

        try
        {
            // Animal is replaced by the update's result, which supplies the batch id and number
            // used in the route.
            Animal = await Mediator.Send(new UpdateAnimalRequest(Barcode, data.NettWeight));

            AlertService.ShowToast($"Dier {Animal.Nummer} opgeslagen", ToastLevel.Success);

            NavManager.NavigateTo($"/butcher/stock/primair/{Animal.Batch.Id}?dier={Animal.Id}&nr={Animal.Nummer}");
        }
        catch (Exception ex)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Opslaan mislukt: " + ex.Message, ToastLevel.Error);
        }
        finally
        {
            // Cleared in finally, so a failed save does not leave _isSaving set.
            _isSaving = false;
        }
    }
}
