/*
 * Keeps the kitchen's catalog, a two-week batch history and an outbox of unsent batch changes,
 * each mirrored to its own JSON file in the data directory. AddBatch and CloseBatch update memory
 * and queue an OutboxItem under one lock, then save both files. A sync caller reads PeekOutbox and
 * removes sent items by id with RemoveFromOutbox. Changed is raised after every mutation, outside
 * the lock.
 */
using System.Text.Json;
using Minoza.Kitchen.Core.Contracts;

namespace Minoza.Kitchen.Scale.Services;

/// Lokale, offline opslag van de bekendgemaakte stamgegevens en de batches van deze keuken.
public class KitchenStore
{
    /// De batches blijven zichtbaar om te heretiketteren; na deze termijn vallen ze weg.
    private static readonly TimeSpan HistoryLength = TimeSpan.FromDays(14);

    private readonly string _catalogPath;
    private readonly string _historyPath;
    private readonly string _outboxPath;
    private readonly object _lock = new();
    private List<BatchDto> _history;
    private List<OutboxItem> _outbox;

    public KitchenStore(AppConfig config)
    {
        _catalogPath = Path.Combine(config.DataDirectory, "catalog.json");
        _historyPath = Path.Combine(config.DataDirectory, "history.json");
        _outboxPath = Path.Combine(config.DataDirectory, "outbox.json");
        // A missing or unreadable catalog becomes an empty one stamped DateTime.MinValue, which
        // HasCatalog treats as not yet received.
        Catalog = JsonFile.Read<KitchenCatalog>(_catalogPath)
            ?? new KitchenCatalog { GeneratedAt = DateTime.MinValue };
        _history = JsonFile.Read<List<BatchDto>>(_historyPath) ?? [];
        _outbox = JsonFile.Read<List<OutboxItem>>(_outboxPath) ?? [];
    }

    /// De bekendgemaakte stamgegevens.
    public KitchenCatalog Catalog { get; private set; }

    public bool HasCatalog => Catalog.GeneratedAt > DateTime.MinValue;

    /// Wordt gemeld als de gegevens zijn gewijzigd.
    public event Action? Changed;

    /// Aantal batches dat nog niet aan Noa is gemeld.
    public int PendingCount
    {
        get { lock (_lock) return _outbox.Count; }
    }

    public IReadOnlyList<BatchDto> History
    {
        // Returns a sorted copy, newest first, so callers can enumerate it while other threads add
        // batches.
        get { lock (_lock) return _history.OrderByDescending(b => b.PreparedAt).ToList(); }
    }

    /// Deze batches zijn nog open: gemaakt maar nog niet bekend als verwerkt.
    /// Batches die nog offline wachten tellen ook mee.
    public IReadOnlyList<BatchDto> OpenBatches
    {
        get
        {
            lock (_lock)
            {
                var offline = _outbox.Where(o => o.Batch is not null).Select(o => o.Batch!).ToList();
                var closedHere = _outbox.Where(o => o.Close is not null)
                    .Select(o => o.Close!.BatchId).ToHashSet();
                // Server-known open batches come first, and offline batches are added only if
                // their id is not already there; anything closed locally but not yet sent is then
                // dropped. Example: the catalog has A, and the outbox holds B and a close of A, so
                // the result is just B.
                return Catalog.OpenBatches.Concat(offline.Where(b => Catalog.OpenBatches.All(o => o.Id != b.Id)))
                    .Where(b => b.Status == BatchStatus.Open && !closedHere.Contains(b.Id))
                    .OrderBy(b => b.UseBy).ToList();
            }
        }
    }

    public ProductDto? FindProduct(int id) => Catalog.Products.FirstOrDefault(p => p.Id == id);

    public RecipeDto? FindRecipe(int id) => Catalog.Recipes.FirstOrDefault(r => r.Id == id);

    public void SetCatalog(KitchenCatalog catalog)
    {
        lock (_lock)
        {
            Catalog = catalog;
            JsonFile.Write(_catalogPath, catalog);
        }
        Changed?.Invoke();
    }

    public void AddBatch(BatchDto batch)
    {
        lock (_lock)
        {
            _history.Add(batch);
            // Pruning happens only when a batch is added and uses the local clock, so a batch
            // prepared 15 days ago is dropped here.
            var cutoff = DateTime.Now - HistoryLength;
            _history.RemoveAll(b => b.PreparedAt < cutoff);
            _outbox.Add(new OutboxItem { Batch = batch });
            SaveLocked();
        }
        Changed?.Invoke();
    }

    public void CloseBatch(CloseBatchRequest close)
    {
        lock (_lock)
        {
            // Only the local history copy is updated; catalog open batches leave OpenBatches
            // through the queued close instead.
            foreach (var batch in _history.Where(b => b.Id == close.BatchId))
                batch.Status = close.Status;
            _outbox.Add(new OutboxItem { Close = close });
            SaveLocked();
        }
        Changed?.Invoke();
    }

    public IReadOnlyList<OutboxItem> PeekOutbox()
    {
        lock (_lock) return [.. _outbox];
    }

    public void RemoveFromOutbox(IEnumerable<Guid> ids)
    {
        var done = ids.ToHashSet();
        lock (_lock)
        {
            // Only the given ids are removed, so items queued after PeekOutbox stay for the next
            // send.
            _outbox.RemoveAll(o => done.Contains(o.Id));
            SaveLocked();
        }
        Changed?.Invoke();
    }

    /// <summary>
    /// Must be called with _lock held; history and outbox are written together after each change.
    /// </summary>
    private void SaveLocked()
    {
        JsonFile.Write(_historyPath, _history);
        JsonFile.Write(_outboxPath, _outbox);
    }
}

/// Wijziging van het keukenapparaat die offline wacht om na te komen.
public class OutboxItem
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public BatchDto? Batch { get; set; }
    public CloseBatchRequest? Close { get; set; }
}
