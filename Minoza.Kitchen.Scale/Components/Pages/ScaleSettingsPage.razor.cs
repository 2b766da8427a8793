/*
 * This is the scale's settings page. It changes the server address, scale type, simulator mode and
 * label height, and each accepted change is written at once through SettingsStore.Save. Pairing
 * with the kitchen server starts with one request, then a background loop polls every three
 * seconds until approval stores the API key and syncs, the code expires, or the shared token is
 * cancelled. Other actions run a manual sync, a test print, and update checks and installs, and
 * report each result as a toast. The handler subscribed to Sync.Changed in OnInitialized is
 * removed in Dispose, which also cancels any pending pairing.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Printer;
using Microsoft.AspNetCore.Components;
using Velopack;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/instellingen")]
public partial class ScaleSettingsPage : ComponentBase, IDisposable
{
    [Inject] private ToastService Toast { get; set; } = null!;
    [Inject] private IAppLifetime AppLifetime { get; set; } = null!;
    [Inject] private UpdateService Updates { get; set; } = null!;
    [Inject] private LabelPrintService Printer { get; set; } = null!;
    [Inject] private ILabelPrinter LabelPrinter { get; set; } = null!;
    [Inject] private KitchenApiClient Api { get; set; } = null!;
    [Inject] private KitchenStore Store { get; set; } = null!;
    [Inject] private SyncService Sync { get; set; } = null!;
    [Inject] private ScaleHardwareOptions Hardware { get; set; } = null!;
    [Inject] private ScaleSettingsStore SettingsStore { get; set; } = null!;

    /// <summary>
    /// Every edit below changes the store's current settings object through this property before
    /// Save persists it.
    /// </summary>
    private ScaleSettings Settings => SettingsStore.Current;

    private bool _editServer;
    private bool _syncing;
    private bool _checkingUpdate;
    private bool _confirmExit;
    private PairingStartResponse? _pairing;
    private CancellationTokenSource? _pairingCancel;
    private UpdateInfo? _update;

    /// <summary>
    /// Compares the saved settings with the injected hardware options. For example, toggling the
    /// simulator on while Hardware.UseSimulator is false makes this true.
    /// </summary>
    private bool RestartNeeded =>
        Settings.ScaleType != Hardware.ScaleType || Settings.UseSimulator != Hardware.UseSimulator;

    protected override void OnInitialized() => Sync.Changed += Refresh;

    /// <summary>
    /// InvokeAsync lets Sync.Changed be raised from any thread while StateHasChanged still runs on
    /// the component's dispatcher.
    /// </summary>
    private void Refresh() => InvokeAsync(StateHasChanged);

    /// <summary>
    /// Any enum value without its own case is shown by its enum name.
    /// </summary>
    private static string ScaleTypeName(ScaleType type) => type switch
    {
        ScaleType.Drarevex => "Drarevex",
        ScaleType.DrarevexMax => "Drarevex Max",
        ScaleType.UcHttM => "UC HTT-M",
        ScaleType.UcCddtM => "UC CDDT-M",
        _ => type.ToString()
    };

    private void SetServer(string url)
    {
        // Edit mode closes even when the input is rejected.
        _editServer = false;
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
            (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
        {
            Toast.Show("Dat is geen geldig adres, bijv. https://keuken.voorbeeld.nl", ToastKind.Error, 4);
            return;
        }

        Settings.ServerUrl = uri.ToString().TrimEnd('/');
        // Key van een oude server is niet bruikbaar op een nieuwe.
        Settings.ApiKey = null;
        SettingsStore.Save();
    }

    private void SetScaleType(ScaleType type)
    {
        Settings.ScaleType = type;
        SettingsStore.Save();
    }

    private void ToggleSimulator()
    {
        Settings.UseSimulator = !Settings.UseSimulator;
        SettingsStore.Save();
    }

    private void SetLabelHeight(int delta)
    {
        // Kept within 100 to 999: 995 + 10 gives 999, and 105 - 10 gives 100.
        Settings.LabelHeight = Math.Clamp(Settings.LabelHeight + delta, 100, 999);
        SettingsStore.Save();
    }

    private async Task SyncNowAsync()
    {
        _syncing = true;
        await Sync.SyncNowAsync();
        _syncing = false;
        // The outcome is read from Sync.State after the sync. Anything other than Online shows
        // LastError, or the fallback text when that is null.
        Toast.Show(Sync.State == SyncState.Online ? "Bijgewerkt" : Sync.LastError ?? "Bijwerken mislukt",
            Sync.State == SyncState.Online ? ToastKind.Success : ToastKind.Error, 4);
    }

    private async Task StartPairingAsync()
    {
        try
        {
            // A fresh token source for each attempt, shared with the poll loop and cancelled by
            // CancelPairing and Dispose.
            _pairingCancel = new CancellationTokenSource();
            _pairing = await Api.StartPairingAsync(_pairingCancel.Token);
            if (_pairing is not null)
            {
                // Polling runs without being awaited, so this method returns as soon as the
                // pairing code is available to show.
                _ = PollPairingAsync(_pairing.PairingId, _pairingCancel.Token);
            }
        }
        catch (Exception ex)
        {
            Toast.Show("Server niet bereikbaar: " + ex.Message, ToastKind.Error, 6);
        }
    }

    private async Task PollPairingAsync(Guid pairingId, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // The delay comes first, so the first status request happens three seconds after
                // the start. Cancelling during the wait throws OperationCanceledException, which
                // ends the loop.
                await Task.Delay(TimeSpan.FromSeconds(3), ct);
                var status = await Api.GetPairingStatusAsync(pairingId, ct);
                // Approval counts only when a key is present too. An approved status without a key
                // keeps the loop polling.
                if (status?.Approved == true && status.ApiKey is not null)
                {
                    Settings.ApiKey = status.ApiKey;
                    // The existing device name is kept when the server sends none.
                    Settings.DeviceName = status.DeviceName ?? Settings.DeviceName;
                    SettingsStore.Save();
                    await InvokeAsync(() =>
                    {
                        _pairing = null;
                        Toast.Show($"Gekoppeld als \"{Settings.DeviceName}\"", ToastKind.Success, 4);
                        StateHasChanged();
                    });
                    // The sync starts only after the new key has been saved.
                    await Sync.SyncNowAsync();
                    break;
                }

                if (status?.Expired == true)
                {
                    await InvokeAsync(() =>
                    {
                        _pairing = null;
                        Toast.Show("De koppelcode is verlopen, probeer het opnieuw", ToastKind.Error, 4);
                        StateHasChanged();
                    });
                    break;
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (HttpRequestException)
            {
                // Server tijdelijk onbereikbaar, blijven proberen tot de code verloopt.
            }
        }
    }

    private void CancelPairing()
    {
        // Cancelling stops the poll loop at its next delay or request, and clearing _pairing drops
        // the shown code.
        _pairingCancel?.Cancel();
        _pairing = null;
    }

    private async Task TestPrintAsync()
    {
        // Uses the first catalogue product that has a shelf life. If there is none, it builds a
        // dummy product with one chilled, two-day entry, so ShelfLives[0] below always exists.
        var product = Store.Catalog.Products.FirstOrDefault(p => p.ShelfLives.Count > 0)
            ?? new ProductDto { Name = "Testetiket", ShelfLives = { new ShelfLifeDto { Storage = StorageType.Chilled, Value = 2, Unit = ShelfLifeUnit.Days } } };
        var batch = Printer.CreateBatch(new LabelRequest
        {
            Product = product,
            ShelfLife = product.ShelfLives[0],
            WeightKg = 1.234m
        });
        batch.ProductName = "TEST · " + batch.ProductName;
        Report(await Printer.ReprintAsync(batch));
    }

    private void Report(PrinterStatus status) =>
        Toast.Show(PrinterMessages.Describe(status), status == PrinterStatus.Normal ? ToastKind.Success : ToastKind.Error, 4);

    private async Task CheckUpdatesAsync()
    {
        _checkingUpdate = true;
        try
        {
            _update = await Updates.CheckAsync();
            // A null result means no newer version was found.
            if (_update is null)
            {
                Toast.Show("Je hebt de nieuwste versie", ToastKind.Info, 4);
            }
        }
        catch (Exception ex)
        {
            Toast.Show("Zoeken naar updates mislukt: " + ex.Message, ToastKind.Error, 4);
        }
        finally
        {
            _checkingUpdate = false;
        }
    }

    private async Task InstallUpdateAsync()
    {
        // The pending update is cleared before installing so it is not offered twice. A failed
        // install puts it back so the user can retry.
        var info = _update!;
        _update = null;
        // The long 60-second duration keeps the message up during the download.
        Toast.Show("Update wordt gedownload…", ToastKind.Info, 60);
        try
        {
            await Updates.InstallAndRestartAsync(info);
        }
        catch (Exception ex)
        {
            _update = info;
            Toast.Show("Update installeren mislukt: " + ex.Message, ToastKind.Error, 4);
        }
    }

    public void Dispose()
    {
        // Unsubscribing stops Refresh from being called on a disposed component.
        Sync.Changed -= Refresh;
        _pairingCancel?.Cancel();
    }
}
