/*
 * Each sync round first uploads the outbox and then fetches the catalog into KitchenStore. The
 * outcome is recorded in State, LastError and LastSuccess, and Changed is raised. `_running`
 * allows one round at a time, whether it comes from the background loop or from SyncNowAsync.
 * `_trigger` lets TriggerSync cut the loop's wait short. The loop only runs after Start, and
 * Dispose cancels it at its next wait.
 */
using Minoza.Kitchen.Core.Contracts;
using Microsoft.Extensions.Logging;

namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// Keeps catalog and outbox in step with the kitchen backend. Runs a loop, and
/// <see cref="SyncNowAsync"/> lets the UI force a round.
/// </summary>
public class SyncService : IDisposable
{
    public enum SyncState { Unknown, NotPaired, Online, Offline, Unauthorized, NoFeature }

    private readonly KitchenApiClient _api;
    private readonly KitchenStore _store;
    private readonly ScaleSettingsStore _settings;
    private readonly ILogger<SyncService> _logger;
    /// <summary>
    /// Starts at zero with no upper limit. Each TriggerSync before the loop waits adds a count, so
    /// that many rounds then follow back to back.
    /// </summary>
    private readonly SemaphoreSlim _trigger = new(0);
    private readonly SemaphoreSlim _running = new(1, 1);
    private readonly CancellationTokenSource _stop = new();

    public SyncService(KitchenApiClient api, KitchenStore store, ScaleSettingsStore settings, ILogger<SyncService> logger)
    {
        _api = api;
        _store = store;
        _settings = settings;
        _logger = logger;
    }

    public SyncState State { get; private set; }
    public DateTime? LastSuccess { get; private set; }
    public string? LastError { get; private set; }
    public event Action? Changed;

    public void Start() => _ = Task.Run(LoopAsync);

    public void TriggerSync() => _trigger.Release();

    public async Task SyncNowAsync()
    {
        await _running.WaitAsync();
        try
        {
            // A call made during a loop round waits for that round to finish and then runs a full
            // round of its own.
            await SyncOnceAsync(_stop.Token);
        }
        finally
        {
            _running.Release();
        }
    }

    private async Task LoopAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            await SyncNowAsync();
            // The interval is read again each time, so a changed setting applies from the next
            // wait. Values below 1 minute, such as 0, become 1.
            var interval = TimeSpan.FromMinutes(Math.Max(1, _settings.Current.SyncIntervalMinutes));
            try
            {
                // Returns on timeout or on a trigger, and both lead to another round. Only
                // cancellation ends the loop.
                await _trigger.WaitAsync(interval, _stop.Token);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    private async Task SyncOnceAsync(CancellationToken ct)
    {
        if (!_settings.Current.IsPaired)
        {
            SetState(SyncState.NotPaired, null);
            return;
        }
        try
        {
            // The outbox goes first. If an upload throws, the catalog isn't fetched, the round
            // ends Offline, and unremoved items stay for the next round.
            await FlushOutboxAsync(ct);
            var catalog = await _api.GetCatalogAsync(ct);
            // A null catalog keeps the current one, yet the round still counts as a success.
            if (catalog is not null)
                _store.SetCatalog(catalog);
            LastSuccess = DateTime.Now;
            SetState(SyncState.Online, null);
        }
        catch (UnauthorizedAccessException ex)
        {
            SetState(SyncState.Unauthorized, ex.Message);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Sync failed");
            SetState(SyncState.Offline, ex.Message);
        }
    }

    private async Task FlushOutboxAsync(CancellationToken ct)
    {
        var items = _store.PeekOutbox();
        if (items.Count == 0)
            return;

        // All batch items go in one upload call and are removed only after it returns. Each close
        // is sent in its own call.
        var batchItems = items.Where(i => i.Batch is not null).ToList();
        if (batchItems.Count > 0)
        {
            await _api.UploadBatchesAsync(batchItems.Select(i => i.Batch!).ToList(), ct);
            _store.RemoveFromOutbox(batchItems.Select(i => i.Id));
        }

        // Closes are sent after the batches above, so they come on a batch the server knows.
        foreach (var item in items.Where(i => i.Close is not null))
        {
            var known = await _api.CloseBatchAsync(item.Close!, ct);
            if (!known)
                _logger.LogWarning("Batch {BatchId} is unknown on the server, dropping its close", item.Close!.BatchId);
            // The item is removed even when the server doesn't know the batch, so such a close
            // isn't resent each round. If CloseBatchAsync throws, that item and the ones after it
            // stay queued.
            _store.RemoveFromOutbox(new[] { item.Id });
        }
    }

    private void SetState(SyncState state, string? error)
    {
        State = state;
        LastError = error;
        // Changed runs on the caller's thread, which for loop rounds is a thread-pool thread.
        Changed?.Invoke();
    }

    public void Dispose()
    {
        _stop.Cancel();
        _stop.Dispose();
    }
}
