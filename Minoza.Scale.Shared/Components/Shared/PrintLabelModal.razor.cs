/*
 * Progress modal for a print job. After the first render it subscribes to the printer service's
 * change event. On each change it re-reads the label and printed counts and closes once they
 * match. The caller's cancellation source lets the user abort, and the subscription is removed on
 * dispose.
 */
using System;
using MediatR;
using Microsoft.AspNetCore.Components;
using Blazored.Modal;
using Blazored.Modal.Services;

namespace Minoza.Scale.Shared.Components.Shared;

public partial class PrintLabelModal : IDisposable
{
    [CascadingParameter]
    public BlazoredModalInstance ModalInstance { get; set; } = null!;

    [Parameter]
    public CancellationTokenSource CancellationTokenSource { get; set; }

    int labelCount { get; set; }
    int printedCount { get; set; }

    [Inject]
    private IPrinterService PrinterService { get; set; }
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            PrinterService.OnChange += OnPrinterChanged;
        }
    }

    public async Task GetValue()
    {
        labelCount = PrinterService.GetLabelCount();
        printedCount = PrinterService.GetPrintedCount();

        // Equal counts mean the job is finished, so with zero labels and zero printed the modal
        // closes on the first change.
        if (labelCount == printedCount)
        {
            await ModalInstance.CloseAsync();
        }

        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    private async void OnPrinterChanged()
    {
        await InvokeAsync(GetValue);
    }

    public void Dispose()
    {
        PrinterService.OnChange -= OnPrinterChanged;
    }

    private async Task CancelPrint()
    {
        CancellationTokenSource.Cancel();
        await ModalInstance.CloseAsync();
    }
}
