/*
 * Lists batches from the store's print history, with a Print button on each row that reprints that
 * batch's label through the label print service. Each row shows the product, preparation time,
 * use-by date, storage type, optional weight, code and any status other than Open. A single busy
 * flag disables every Print button while one reprint is awaited. The outcome is reported as a
 * toast: an info message with the code, or a warning describing the printer status.
 */
using System.Globalization;
using System.Linq;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Hardware.Printer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

/// <summary>Recent geprinte etiketten herdrukken — de printer verwerkt het label opnieuw, zo
/// blijven code en datum identiek ('idempotent herprinten').</summary>
[Route("/opnieuw")]
public class Reprint : ComponentBase
{
    [Inject] private ToastService Toast { get; set; } = default!;
    [Inject] private LabelPrintService Printer { get; set; } = default!;
    [Inject] private KitchenStore Store { get; set; } = default!;

    /// <summary>
    /// Shared by all rows. It is set while a reprint is awaited, and Blazor re-renders when the
    /// handler yields, so all buttons show as disabled until the flag is cleared.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"page-title\"><h1>Opnieuw printen</h1></div>\r\n");
        builder.AddMarkupContent(1, "<p class=\"muted\">Etiketten die de afgelopen twee weken op deze weegschaal zijn geprint. Een herdruk krijgt dezelfde code en datum.</p>");

        // The list container below is still rendered, just empty.
        if (Store.History.Count == 0)
        {
            builder.AddMarkupContent(2, "<div class=\"empty\"><i class=\"fa fa-print\"></i><div>Nog niets geprint op deze weegschaal.</div></div>");
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "list");
        // Caps the page at the first 60 entries of History in the order the store holds them.
        foreach (var batch in Store.History.Take(60))
        {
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
            // Day names and the date and weight formats follow the current culture.
            builder.AddContent(15, batch.PreparedAt.ToString("ddd dd-MM HH:mm", CultureInfo.CurrentCulture));
            builder.AddMarkupContent(16, " · TGT ");
            builder.AddContent(17, batch.UseBy.ToString("ddd dd-MM", CultureInfo.CurrentCulture));
            builder.AddMarkupContent(18, " · ");
            builder.AddContent(19, StorageTypeInfo.DutchName(batch.Storage));
            // Weight is shown only when the batch has one, with three decimals: 1.5 becomes "1.500
            // kg", or "1,500 kg" under a Dutch culture.
            if (batch.WeightKg is decimal weight)
            {
                builder.AddMarkupContent(20, " · ");
                builder.AddContent(21, weight.ToString("0.000", CultureInfo.CurrentCulture));
                builder.AddContent(22, " kg");
            }
            builder.AddMarkupContent(23, "                    · ");
            builder.AddContent(24, batch.Code);
            // Open batches show no status suffix. Other statuses get their Dutch name in lower
            // case.
            if (batch.Status != BatchStatus.Open)
            {
                builder.AddMarkupContent(25, " · ");
                builder.AddContent(26, BatchStatusInfo.DutchName(batch.Status).ToLowerInvariant());
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(27, "\r\n            ");

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "btn");
            builder.AddAttribute(30, "disabled", _busy);
            // Each lambda captures its own iteration's batch, so a click reprints that row's
            // label.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => ReprintAsync(batch)));
            builder.AddMarkupContent(32, "<i class=\"fa fa-print\"></i> Print");
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Only a Normal printer status counts as success. Any other status is shown as a warning,
    /// using the text from PrinterMessages.Describe.
    /// </summary>
    private async Task ReprintAsync(BatchDto batch)
    {
        _busy = true;
        try
        {
            var status = await Printer.ReprintAsync(batch);
            Toast.Show(status == PrinterStatus.Normal
                ? "Opnieuw geprint · " + batch.Code
                : PrinterMessages.Describe(status),
                status == PrinterStatus.Normal ? ToastKind.Info : ToastKind.Warning,
                4);
        }
        finally
        {
            // Running this in finally clears the busy flag even when printing throws, so the
            // buttons are enabled again. The exception still propagates to the event handler's
            // caller.
            _busy = false;
        }
    }
}
