/*
 * Renders the stock page at /voorraad from the store's open batches, grouped into one line per
 * product and storage type, with tabs that filter by storage type and lines that expand to show
 * their separate batches. OnInitialized copies Store.OpenBatches into _batches and subscribes to
 * Store.Changed. On each change the copy is refreshed and the page is re-rendered. The tab filter
 * (_storage) and the set of expanded lines (_expanded) are kept across refreshes. Dispose must run
 * to detach the handler from the store.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/voorraad")]
public class Stock : ComponentBase, IDisposable
{
    [Inject] private KitchenStore Store { get; set; } = null!;

    /// <summary>
    /// Local snapshot of Store.OpenBatches, replaced on every store change, so rendering never
    /// enumerates the store directly.
    /// </summary>
    private List<BatchDto> _batches = new();
    /// <summary>
    /// Selected tab; null means "Alles" (no filter).
    /// </summary>
    private StorageType? _storage;
    /// <summary>
    /// Expanded lines are keyed by product and storage, not by object, so they stay open when a
    /// refresh rebuilds every StockLine.
    /// </summary>
    private readonly HashSet<(int Product, StorageType Storage)> _expanded = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Voorraad</h1></div>\r\n");
        builder.AddMarkupContent(1, "<p class=\"muted\">Wat er volgens de registratie nog is, van alle weegschalen. Tik op een product voor de losse etiketten.</p>");
        if (_batches.Count == 0)
        {
            builder.AddMarkupContent(2, "<div class=\"empty\"><i class=\"fa fa-box-open\"></i><div>Niets op voorraad volgens de registratie.</div></div>");
        }
        else
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "tabs");
            builder.OpenElement(5, "button");
            // The "Alles" button is marked selected only while no storage filter is set.
            builder.AddAttribute(6, "class", "btn " + (!_storage.HasValue ? "selected" : ""));
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _storage = null;
            }));
            // The count in this label is every open batch, whatever tab is selected.
            builder.AddContent(8, "Alles (");
            builder.AddContent(9, _batches.Count);
            builder.AddContent(10, ")");
            builder.CloseElement();
            // One tab per storage type that has at least one batch, in enum order. For example,
            // three batches across two storage types give three buttons: Alles (3) plus two tabs.
            // Each loop pass captures its own storage, so every button sets its own value.
            foreach (StorageType storage in from s in _batches.Select(b => b.Storage).Distinct()
                                            orderby s
                                            select s)
            {
                builder.OpenElement(11, "button");
                builder.AddAttribute(12, "class", "btn " + (storage == _storage ? "selected" : ""));
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    _storage = storage;
                }));
                builder.AddContent(14, StorageTypeInfo.DutchName(storage));
                builder.AddContent(15, " (");
                // Per-tab count of batches with that storage, independent of the current filter.
                builder.AddContent(16, _batches.Count(b => b.Storage == storage));
                builder.AddMarkupContent(17, ")\r\n        ");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n\r\n");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "list");
            foreach (StockLine line in Lines())
            {
                // Read once per line so the chevron and the batch list below agree.
                bool open = _expanded.Contains(line.Key);
                builder.OpenElement(21, "button");
                // The urgency colour is taken from FirstUseBy, which is the first batch in the
                // group in the order OpenBatches lists them.
                builder.AddAttribute(22, "class", "row-item stock-line " + BatchRow.UrgencyClass(line.FirstUseBy));
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    Toggle(line.Key);
                }));
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "grow");
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "name");
                builder.AddContent(28, line.ProductName);
                builder.CloseElement();
                builder.AddMarkupContent(29, "\r\n                ");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "muted small");
                builder.AddContent(32, StorageTypeInfo.DutchName(line.Storage));
                builder.AddMarkupContent(33, "\r\n                    · eerste TGT ");
                builder.AddContent(34, line.FirstUseBy.ToString("ddd dd-MM", System.Globalization.CultureInfo.CurrentCulture));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n            ");
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "stock-amount");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "count");
                builder.AddContent(40, line.Batches.Count);
                builder.AddMarkupContent(41, "×");
                builder.CloseElement();
                // Hidden when no batch in the line has a weight, because null weights add up as 0.
                if (line.WeightKg > 0m)
                {
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "muted small");
                    builder.AddContent(44, line.WeightKg.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture));
                    builder.AddContent(45, " kg");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n            ");
                builder.OpenElement(47, "i");
                builder.AddAttribute(48, "class", "fa " + (open ? "fa-chevron-up" : "fa-chevron-down") + " muted");
                builder.CloseElement();
                builder.CloseElement();
                if (open)
                {
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "list stock-batches");
                    foreach (BatchDto batch in line.Batches)
                    {
                        builder.OpenComponent<BatchRow>(51);
                        builder.AddAttribute(52, "Batch", batch);
                        builder.AddAttribute(53, "ShowProductName", false);
                        // Keying by batch Id lets Blazor keep each BatchRow's component instance
                        // matched to its batch when the list changes.
                        builder.SetKey(batch.Id);
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        // Subscribed before the first read, so a change arriving right after initialization still
        // triggers a refresh.
        Store.Changed += OnStoreChanged;
        _batches = Store.OpenBatches.ToList();
    }

    /// <summary>
    /// Applies the tab filter, then groups by the same (product, storage) key used in _expanded.
    /// The product name is taken from the first batch in each group. Lines are sorted by that name
    /// with the current culture, and ties are broken by storage.
    /// </summary>
    private IEnumerable<StockLine> Lines() => _batches
        .Where(b => !_storage.HasValue || b.Storage == _storage)
        .GroupBy(b => (Product: b.ProductId, b.Storage))
        .Select(g => new StockLine(g.Key, g.First().ProductName, g.Key.Storage, g.ToList()))
        .OrderBy(l => l.ProductName, StringComparer.CurrentCulture)
        .ThenBy(l => l.Storage);

    /// <summary>
    /// Flips membership: Remove returns false when the key was absent, and in that case the key is
    /// added.
    /// </summary>
    private void Toggle((int, StorageType) key)
    {
        if (!_expanded.Remove(key))
        {
            _expanded.Add(key);
        }
    }

    /// <summary>
    /// InvokeAsync puts the refresh on the component's renderer context, because Changed may be
    /// raised from another thread.
    /// </summary>
    private void OnStoreChanged()
    {
        InvokeAsync(() =>
        {
            _batches = Store.OpenBatches.ToList();
            if (_storage.HasValue)
            {
                StorageType storage = _storage.Value;
                // If the selected storage type no longer has any batch, its tab disappears.
                // Falling back to "Alles" avoids showing an empty list with no tab selected.
                if (_batches.All(b => b.Storage != storage))
                {
                    _storage = null;
                }
            }
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        // Detaching stops the store from holding this page and re-rendering it after it is gone.
        Store.Changed -= OnStoreChanged;
    }

    private record StockLine((int Product, StorageType Storage) Key, string ProductName, StorageType Storage, List<BatchDto> Batches)
    {
        /// <summary>
        /// Batches always has at least one item because it comes from a GroupBy group, so index 0
        /// cannot fail.
        /// </summary>
        public DateTime FirstUseBy => Batches[0].UseBy;

        /// <summary>
        /// Missing weights count as 0. For example, 0.250 kg plus a null gives 0.250.
        /// </summary>
        public decimal WeightKg => Batches.Sum(b => b.WeightKg.GetValueOrDefault());
    }
}
