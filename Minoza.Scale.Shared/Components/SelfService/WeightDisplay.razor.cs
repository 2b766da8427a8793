/*
 * Shows the selected product, the weight, the unit price and the total price, and styles the
 * weight readout by loadcell status. Values arrive as parameters or through Update. Update
 * replaces them and requests a re-render, so a parent holding a reference to the component can
 * push new readings.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Utils;
using Minoza.Scale.Data;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.SelfService;

public partial class WeightDisplay : ComponentBase
{
    [Parameter]
    public Product? SelectedProduct { get; set; } = null;
    
    [Parameter]
    public decimal Price { get; set; }
    [Parameter]
    public decimal TotalPrice { get; set; }
    [Parameter]
    public WeightData WeightData { get; set; } = new WeightData();
    
    [Parameter]
    public EventCallback OnSetNull { get; set; }
    /// <summary>
    /// Any status other than Stable or Unstable is shown with the error style.
    /// </summary>
    private string WeightStateClass => WeightData.LoadcellStatus switch
    {
        LoadcellStatus.Stable => "stable",
        LoadcellStatus.Unstable => "unstable",
        _ => "error"
    };

    public void Update(WeightData weightData, decimal price, decimal totalPrice)
    {
        WeightData = weightData;
        Price = price;
        TotalPrice = totalPrice;
        StateHasChanged();
       
        
    }

    [Inject] private MediatR.IMediator Mediator { get; set; } = null!;
}
