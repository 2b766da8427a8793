/*
 * Lists the batches the store holds as open and frozen, oldest preparation first, and lets the
 * user thaw one. The list is read once in OnInitialized. Each row shows the batch details and,
 * when its product can still be found, a button that calls Thaw. Thaw closes the batch as thawed,
 * starts a sync and opens the label page for the same product, passing along the batch id.
 */
using System.Globalization;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/vriezer")]
public class Freezer : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private SyncService Sync { get; set; } = null!;
    [Inject] private KitchenSession Session { get; set; } = null!;
    [Inject] private KitchenStore Store { get; set; } = null!;

    /// <summary>
    /// Snapshot taken in OnInitialized; rendering only reads it.
    /// </summary>
    private List<BatchDto> _frozen = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Uit de vriezer</h1></div>\r\n");
        builder.AddMarkupContent(1, "<p class=\"muted\">Kies wat je uit de vriezer haalt. Het krijgt een nieuw etiket met de houdbaarheid na ontdooien; de vriezervoorraad wordt afgeboekt.</p>");
        // When nothing is frozen, the message appears above the list container, which is still
        // rendered empty.
        if (_frozen.Count == 0)
        {
            builder.AddMarkupContent(2, "<div class=\"empty\"><i class=\"fa fa-snowflake\"></i><div>Er staat niets in de vriezer volgens de registratie.</div></div>");
        }

        // Sequence numbers are fixed per position in the code, not per loop pass, so every row
        // reuses 5–28; Blazor's diffing matches rows between renders by these numbers, so changing
        // them changes that matching.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "list");
        foreach (var batch in _frozen)
        {
            // A batch whose product lookup returns null still gets a row, but without the thaw
            // button (see the branch below).
            var product = Store.FindProduct(batch.ProductId);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row-item");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "grow");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "name");
            builder.AddContent(11, batch.ProductName);
            builder.CloseElement();

            builder.AddMarkupContent(12, "\r\n                ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "muted small");
            builder.AddMarkupContent(15, "\r\n                    Ingevroren ");
            // Short weekday name followed by day and month, both written in the current culture.
            builder.AddContent(16, batch.PreparedAt.ToString("ddd dd-MM", CultureInfo.CurrentCulture));
            builder.AddMarkupContent(17, " · TGT ");
            builder.AddContent(18, batch.UseBy.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture));
            if (batch.WeightKg is decimal weight)
            {
                builder.AddMarkupContent(19, " · ");
                // Three decimals in the current culture, so 1.5 kg shows as 1.500 or 1,500
                // depending on the decimal separator; the whole weight part is skipped when the
                // batch has no weight.
                builder.AddContent(20, weight.ToString("0.000", CultureInfo.CurrentCulture));
                builder.AddContent(21, " kg");
            }
            builder.AddMarkupContent(22, "                    · ");
            builder.AddContent(23, batch.Code);
            builder.CloseElement();

            builder.CloseElement();

            if (product is null)
            {
                builder.AddMarkupContent(24, "<span class=\"muted small\">Product niet meer actief</span>");
            }
            else
            {
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "class", "btn primary");
                // Each foreach pass has its own batch variable, so every button's lambda thaws the
                // batch of its own row.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Thaw(batch)));
                builder.AddMarkupContent(28, "<i class=\"fa fa-temperature-arrow-up\"></i> Ontdooien");
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Ordered by PreparedAt ascending, so the longest-frozen batch heads the list.
        _frozen = Store.OpenBatches
            .Where(b => b.Storage == StorageType.Frozen)
            .OrderBy(b => b.PreparedAt)
            .ToList();
    }

    private void Thaw(BatchDto batch)
    {
        // EmployeeInitials stays null when the session has no employee; ClosedAt uses local time.
        Store.CloseBatch(new CloseBatchRequest
        {
            BatchId = batch.Id,
            Status = BatchStatus.Ontdooid,
            Reason = "Ontdooid",
            ClosedAt = DateTime.Now,
            EmployeeInitials = Session.Employee?.Initials
        });
        Sync.TriggerSync();
        // A relative path, resolved against the app's base URI; the bron query parameter carries
        // the thawed batch id to the label page.
        Navigation.NavigateTo($"etiket/{batch.ProductId}?bron={batch.Id}");
    }
}
