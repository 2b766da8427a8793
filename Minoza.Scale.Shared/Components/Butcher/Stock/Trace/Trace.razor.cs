/*
 * Blazor page that shows the trace of a single batch, opened either from the BatchId route
 * parameter or by scanning a piece's label. On start it takes over the scanner through ScanService
 * and loads the batch list through the mediator. Both ways of opening a batch go through
 * OpenAsync, which fetches the trace and reports any failure as a toast. Dispose disposes the
 * scanner takeover handle. The static helpers format batch names, piece sources and statuses for
 * the markup.
 */
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using MediatR;
using Microsoft.AspNetCore.Components;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Trace;

[Layout(typeof(StockLayout))]
public partial class Trace : IDisposable
{
    [Inject] private ScanService        ScanService { get; set; } = default!;
    [Inject] private AlertService       AlertService { get; set; } = default!;
    [Inject] private IMediator          Mediator { get; set; } = default!;

    [Parameter] public int? BatchId { get; set; }

    private List<Batch>? _batches;
    private IDisposable? _scanTakeOver;
    private BatchTrace? _trace;

    private bool _loading;

    protected override async Task OnInitializedAsync()
    {
        _scanTakeOver = ScanService.TakeOver(OnScanAsync);

        _batches = await Mediator.Send(new GetTraceBatchesRequest(90));
    }

    protected override async Task OnParametersSetAsync()
    {
        // Opens only when the parameter names a different batch from the one already shown, so a
        // re-render with the same BatchId does not refetch. For example, with batch 7 shown,
        // BatchId 7 is skipped and BatchId 8 opens.
        if (BatchId is { } batchId && _trace?.Batch.Id != batchId)
            await OpenAsync(batchId);
    }

    private async Task OpenAsync(int batchId)
    {
        BeepService.KeyBeep();
        // _loading is reset in finally, so it clears after both success and failure. On failure,
        // _trace keeps whatever batch was shown before.
        _loading = true;

        try
        {
            _trace = await Mediator.Send(new GetBatchTraceRequest(batchId));
        }
        catch (Exception ex)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Batch openen mislukt: " + ex.Message, ToastLevel.Error);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>Scan het etiket van een stuk, dan springt de pagina naar zijn batch.</summary>
    private async Task<bool> OnScanAsync(string barcode)
    {
        // Any length other than 10 returns false. A 10-character code returns true even when no
        // piece is found for it.
        if (barcode.Length != 10)
            return false;

        // The lookup runs through InvokeAsync, and StateHasChanged is called explicitly, because
        // this callback is invoked by ScanService rather than by a UI event of the component.
        await InvokeAsync(async () =>
        {
            var batchId = await Mediator.Send(new GetBatchIdOfPieceRequest(barcode));

            if (batchId is null)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast($"Geen stuk gevonden met barcode {barcode}", ToastLevel.Warning);
                return;
            }

            await OpenAsync(batchId.Value);
            StateHasChanged();
        });

        return true;
    }

    // ========== HULP ==========

    private static string BatchName(Batch? batch)
    {
        if (batch is null)
            return "?";

        // Uses the external batch number when it is non-empty, otherwise VerzamelBatctNummer.
        return !string.IsNullOrEmpty(batch.ExternBatchNummer) ? batch.ExternBatchNummer : batch.VerzamelBatctNummer;
    }

    private static string Show(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? "–" : value;
    }

    private static string Eg(string? number)
    {
        return string.IsNullOrWhiteSpace(number) ? "" : $"(EG {number})";
    }

    /// <summary>
    /// Checks in order: the source piece, then the animal, then the delivery's packing slip. When
    /// none of these is set, it returns an empty string.
    /// </summary>
    private static string Source(Voorraad piece)
    {
        if (piece.BronVoorraad is not null)
            return $"uit stuk {piece.BronVoorraad.Id}";

        if (piece.Dier is not null)
            return $"dier {piece.Dier.Nummer}";

        return piece.LeveringRegel?.Levering is { } delivery ? $"pakbon lev. {delivery.PakbonNummer}" : "";
    }

    /// <summary>
    /// Sort key for statuses. Snijverlies and any status not listed here share the last key, 5.
    /// </summary>
    private static int StatusOrder(VoorraadStatus status)
    {
        return status switch
        {
            VoorraadStatus.OpVoorraad     => 0,
            VoorraadStatus.OpToonbank     => 1,
            VoorraadStatus.VerkochtGewogen => 2,
            VoorraadStatus.Verkocht       => 3,
            VoorraadStatus.Versneden      => 4,
            _                             => 5,
        };
    }

    private static string StatusName(VoorraadStatus status)
    {
        // Statuses not listed here are shown by their enum name.
        return status switch
        {
            VoorraadStatus.OpVoorraad      => "in koelcel",
            VoorraadStatus.OpToonbank      => "in toonbank",
            VoorraadStatus.VerkochtGewogen => "verkocht",
            VoorraadStatus.Snijverlies     => "snijverlies",
            VoorraadStatus.Verkocht        => "toonbank uit",
            VoorraadStatus.Versneden       => "versneden",
            _                              => status.ToString(),
        };
    }

    private static string StatusClass(VoorraadStatus status)
    {
        // Every status outside the four listed, including Verkocht and Versneden, gets the "done"
        // class.
        return status switch
        {
            VoorraadStatus.OpVoorraad => "stock",
            VoorraadStatus.OpToonbank => "counter",
            VoorraadStatus.VerkochtGewogen => "sold",
            VoorraadStatus.Snijverlies => "waste",
            _                          => "done",
        };
    }

    public void Dispose() => _scanTakeOver?.Dispose();
}
