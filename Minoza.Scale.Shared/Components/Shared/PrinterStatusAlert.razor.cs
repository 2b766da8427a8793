/*
 * Alert modal for a printer status. A Normal status dismisses itself after about a second. Other
 * statuses wait until the user chooses to reprint or reset, and either choice closes the modal.
 */
using Minoza.Scale.Shared.Utils;
using Microsoft.AspNetCore.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using MediatR;
using static Minoza.Scale.Shared.Utils.PrinterUtils;

namespace Minoza.Scale.Shared.Components.Shared;

public partial class PrinterStatusAlert
{
    [CascadingParameter]
    private BlazoredModalInstance ModalInstance { get; set; } = null!;
    [Parameter]
    public PrinterStatus PrinterStatus { get; set; }

    private Timer Timer;
    [Inject]
    private IPrinterService PrinterService { get; set; }

    protected override void OnInitialized()
    {
        if (PrinterStatus == PrinterStatus.Normal)
        {
            // Due time and period are both 1,000 ms, so the callback first fires after one second.
            // It runs on a timer thread, which is why it goes through InvokeAsync.
            Timer = new Timer(_ =>
            {
                InvokeAsync(ResetTimer);
            }, null, 1_000, 1_000);
        }

        StateHasChanged();
    }

    private async Task ReprintLabel()
    {
        if (ModalInstance is null) return;
        await ModalInstance.CloseAsync();
        PrinterService.RePrintLabel();
    }

    public async Task ResetTimer()
    {
        if (ModalInstance is null) return;
        await ModalInstance.CloseAsync();
    }
    public async Task Reset()
    {
        if (ModalInstance is null) return;
        await ModalInstance.CloseAsync();
        StateHasChanged();
    }
}
