/*
 * Lists the open batches from KitchenStore under date headings and redraws whenever the store
 * raises Changed. The page subscribes in OnInitialized and unsubscribes in Dispose; without the
 * unsubscribe, the store would keep calling a page that is gone. Rendering reads only `_batches`,
 * a copy taken on init and again on every change.
 */
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Kitchen.Scale.Components.Pages;

// "What should go": everything still on stock, grouped by how long is left.
[Route("/weg")]
public class Expiring : ComponentBase, IDisposable
{
    private List<BatchDto> _batches = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Wat moet weg?</h1></div>\r\n");
        builder.AddMarkupContent(1, "<p class=\"muted\">Alles wat nog op voorraad staat, op volgorde van houdbaarheid. Boek af wat op is of weggegooid wordt.</p>");
        if (_batches.Count == 0)
            builder.AddMarkupContent(2, "<div class=\"empty\"><i class=\"fa fa-circle-check\"></i><div>Niets op voorraad volgens de registratie.</div></div>");

        // GroupBy keeps groups in the order their first batch appears, so the heading order
        // follows the order of Store.OpenBatches.
        foreach (var group in _batches.GroupBy(GroupName))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "section-title");
            builder.AddContent(5, group.Key);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n    ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "list");
            foreach (var batch in group)
            {
                builder.OpenComponent<BatchRow>(9);
                builder.AddAttribute(10, "Batch", batch);
                // Keying each row by batch Id keeps every BatchRow instance paired with its own
                // batch when rows are added, removed or moved between groups.
                builder.SetKey(batch.Id);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }

    protected override void OnInitialized()
    {
        Store.Changed += OnStoreChanged;
        _batches = Store.OpenBatches.ToList();
    }

    /// <summary>
    /// Uses local time. Worked example at 10:00 today: use-by today 09:00 gives "Over datum", today
    /// 18:00 gives "Vandaag", tomorrow at any hour gives "Morgen", and later dates give "Later".
    /// </summary>
    private static string GroupName(BatchDto batch)
    {
        if (batch.UseBy < DateTime.Now)
            return "Over datum";
        if (batch.UseBy.Date == DateTime.Today)
            return "Vandaag";
        return batch.UseBy.Date == DateTime.Today.AddDays(1) ? "Morgen" : "Later";
    }

    private void OnStoreChanged()
    {
        // InvokeAsync runs the copy and re-render on the renderer's dispatcher, so this works
        // whichever thread raises Changed. The returned task is discarded.
        _ = InvokeAsync(() =>
        {
            _batches = Store.OpenBatches.ToList();
            StateHasChanged();
        });
    }

    public void Dispose() => Store.Changed -= OnStoreChanged;

    [Inject]
    private KitchenStore Store { get; set; } = null!;
}
