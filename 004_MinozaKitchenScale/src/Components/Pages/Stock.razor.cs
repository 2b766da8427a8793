using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/voorraad")]
public class Stock : ComponentBase, IDisposable
{
    [Inject] private KitchenStore Store { get; set; } = null!;

    private List<BatchDto> _batches = new();
    private StorageType? _storage;
    private readonly HashSet<(int Product, StorageType Storage)> _expanded = new();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Voorraad</h1></div>\r\n");
        __builder.AddMarkupContent(1, "<p class=\"muted\">Wat er volgens de registratie nog is, van alle weegschalen. Tik op een product voor de losse etiketten.</p>");
        if (_batches.Count == 0)
        {
            __builder.AddMarkupContent(2, "<div class=\"empty\"><i class=\"fa fa-box-open\"></i><div>Niets op voorraad volgens de registratie.</div></div>");
        }
        else
        {
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "tabs");
            __builder.OpenElement(5, "button");
            __builder.AddAttribute(6, "class", "btn " + ((!_storage.HasValue) ? "selected" : ""));
            __builder.AddAttribute<MouseEventArgs>(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                _storage = null;
            }));
            __builder.AddContent(8, "Alles (");
            __builder.AddContent(9, _batches.Count);
            __builder.AddContent(10, ")");
            __builder.CloseElement();
            foreach (StorageType storage in from s in _batches.Select((BatchDto b) => b.Storage).Distinct()
                                            orderby s
                                            select s)
            {
                __builder.OpenElement(11, "button");
                __builder.AddAttribute(12, "class", "btn " + ((storage == _storage) ? "selected" : ""));
                __builder.AddAttribute<MouseEventArgs>(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    _storage = storage;
                }));
                __builder.AddContent(14, StorageTypeInfo.DutchName(storage));
                __builder.AddContent(15, " (");
                __builder.AddContent(16, _batches.Count((BatchDto b) => b.Storage == storage));
                __builder.AddMarkupContent(17, ")\r\n        ");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(18, "\r\n\r\n");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "list");
            foreach (StockLine line in Lines())
            {
                bool open = _expanded.Contains(line.Key);
                __builder.OpenElement(21, "button");
                __builder.AddAttribute(22, "class", "row-item stock-line " + BatchRow.UrgencyClass(line.FirstUseBy));
                __builder.AddAttribute<MouseEventArgs>(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    Toggle(line.Key);
                }));
                __builder.OpenElement(24, "div");
                __builder.AddAttribute(25, "class", "grow");
                __builder.OpenElement(26, "div");
                __builder.AddAttribute(27, "class", "name");
                __builder.AddContent(28, line.ProductName);
                __builder.CloseElement();
                __builder.AddMarkupContent(29, "\r\n                ");
                __builder.OpenElement(30, "div");
                __builder.AddAttribute(31, "class", "muted small");
                __builder.AddContent(32, StorageTypeInfo.DutchName(line.Storage));
                __builder.AddMarkupContent(33, "\r\n                    · eerste TGT ");
                __builder.AddContent(34, line.FirstUseBy.ToString("ddd dd-MM", System.Globalization.CultureInfo.CurrentCulture));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(35, "\r\n            ");
                __builder.OpenElement(36, "div");
                __builder.AddAttribute(37, "class", "stock-amount");
                __builder.OpenElement(38, "div");
                __builder.AddAttribute(39, "class", "count");
                __builder.AddContent(40, line.Batches.Count);
                __builder.AddMarkupContent(41, "×");
                __builder.CloseElement();
                if (line.WeightKg > 0m)
                {
                    __builder.OpenElement(42, "div");
                    __builder.AddAttribute(43, "class", "muted small");
                    __builder.AddContent(44, line.WeightKg.ToString("0.000", System.Globalization.CultureInfo.CurrentCulture));
                    __builder.AddContent(45, " kg");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(46, "\r\n            ");
                __builder.OpenElement(47, "i");
                __builder.AddAttribute(48, "class", "fa " + (open ? "fa-chevron-up" : "fa-chevron-down") + " muted");
                __builder.CloseElement();
                __builder.CloseElement();
                if (open)
                {
                    __builder.OpenElement(49, "div");
                    __builder.AddAttribute(50, "class", "list stock-batches");
                    foreach (BatchDto batch in line.Batches)
                    {
                        __builder.OpenComponent<BatchRow>(51);
                        __builder.AddAttribute(52, "Batch", RuntimeHelpers.TypeCheck(batch));
                        __builder.AddAttribute(53, "ShowProductName", RuntimeHelpers.TypeCheck(false));
                        __builder.SetKey(batch.Id);
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        Store.Changed += OnStoreChanged;
        _batches = Store.OpenBatches.ToList();
    }

    private IEnumerable<StockLine> Lines() => _batches
        .Where((BatchDto b) => !_storage.HasValue || b.Storage == _storage)
        .GroupBy((BatchDto b) => (Product: b.ProductId, b.Storage))
        .Select(g => new StockLine(g.Key, g.First().ProductName, g.Key.Storage, g.ToList()))
        .OrderBy(l => l.ProductName, StringComparer.CurrentCulture)
        .ThenBy(l => l.Storage);

    private void Toggle((int, StorageType) key)
    {
        if (!_expanded.Remove(key))
        {
            _expanded.Add(key);
        }
    }

    private void OnStoreChanged()
    {
        InvokeAsync(delegate
        {
            _batches = Store.OpenBatches.ToList();
            if (_storage.HasValue)
            {
                StorageType storage = _storage.Value;
                if (_batches.All((BatchDto b) => b.Storage != storage))
                {
                    _storage = null;
                }
            }
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        Store.Changed -= OnStoreChanged;
    }

    private record StockLine((int Product, StorageType Storage) Key, string ProductName, StorageType Storage, List<BatchDto> Batches)
    {
        public DateTime FirstUseBy => Batches[0].UseBy;

        public decimal WeightKg => Batches.Sum((BatchDto b) => b.WeightKg.GetValueOrDefault());
    }
}
