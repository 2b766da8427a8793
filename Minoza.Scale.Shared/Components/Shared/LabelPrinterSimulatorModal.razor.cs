/*
 * Modal that shows a simulated label image passed in as a string and closes through its cascaded
 * modal instance.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace Minoza.Scale.Shared.Components.Shared;

public partial class LabelPrinterSimulatorModal
{
    [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }
    [Parameter] public string ImageString { get; set; }
    [Inject]
    private IPrinterService PrinterService { get; set; }
    
    private async Task Close()
    {
        // Returns quietly when rendered outside a modal.
        if (ModalInstance is null) return;
        await ModalInstance.CloseAsync();
    }
}
