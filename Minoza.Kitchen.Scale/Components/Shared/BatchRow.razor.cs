/*
 * Renders one batch as a row whose CSS class reflects how close its use-by time is, with buttons
 * to book it off as used or as discarded. The Weg button only sets a flag, and the next render
 * adds an overlay with a fixed list of reasons. Picking a reason or pressing Op goes through
 * Close, which sends a close request to the store, asks the sync service to sync, hides the
 * overlay and shows a toast. The tree is built by hand, so each position's sequence number must
 * stay fixed for the diff to match elements between renders.
 */
using System.Globalization;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>Eén product in de voorraad of de afsluitlijst, met de urgentie in kleur.</summary>
public class BatchRow : ComponentBase
{
    [Inject] private ToastService Toast { get; set; } = default!;
    [Inject] private SyncService Sync { get; set; } = default!;
    [Inject] private KitchenSession Session { get; set; } = default!;
    [Inject] private KitchenStore Store { get; set; } = default!;

    [Parameter, EditorRequired] public BatchDto Batch { get; set; } = default!;
    /// <summary>
    /// When false, the product name line is left out and only the details line is rendered.
    /// </summary>
    [Parameter] public bool ShowProductName { get; set; } = true;

    /// <summary>
    /// True while the discard-reason overlay is open; the Weg button sets it, and cancel, a click
    /// on the overlay or Close clear it.
    /// </summary>
    private bool _discarding;
    /// <summary>
    /// Each text serves as both the button label and the reason stored in the close request.
    /// </summary>
    private static readonly string[] DiscardReasons = ["Over datum", "Kwaliteit niet goed", "Gevallen of vervuild", "Te veel gemaakt"];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row-item " + UrgencyClass(Batch.UseBy));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grow");
        if (ShowProductName)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "name");
            builder.AddContent(6, Batch.ProductName);
            builder.CloseElement();
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "muted small");
        builder.AddMarkupContent(9, " TGT ");
        // A use-by of exactly 23:59:00 counts as a whole day and shows only the weekday and date;
        // 14:30, or even 23:59:30, also shows the time.
        var useByFormat = Batch.UseBy.TimeOfDay == new TimeSpan(23, 59, 0) ? "ddd dd-MM" : "ddd dd-MM HH:mm";
        builder.AddContent(10, Batch.UseBy.ToString(useByFormat, CultureInfo.CurrentCulture));
        builder.AddMarkupContent(11, " · ");
        builder.AddContent(12, StorageTypeInfo.DutchName(Batch.Storage));
        if (Batch.WeightKg is decimal weight)
        {
            builder.AddMarkupContent(13, " · ");
            // The weight always has three decimals in the current culture, so 1.5 becomes 1.500
            // with a period separator or 1,500 with a comma.
            builder.AddContent(14, weight.ToString("0.000", CultureInfo.CurrentCulture));
            builder.AddContent(15, " kg");
        }
        builder.AddMarkupContent(16, " · ");
        builder.AddContent(17, Batch.Code);
        if (!string.IsNullOrEmpty(Batch.EmployeeInitials))
        {
            builder.AddMarkupContent(18, " · ");
            builder.AddContent(19, Batch.EmployeeInitials);
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(20, " ");
        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "class", "btn small success");
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(BatchStatus.Used, null)));
        builder.AddMarkupContent(24, "<i class=\"fa fa-check\"></i> Op");
        builder.CloseElement();

        builder.AddMarkupContent(25, " ");
        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "class", "btn small danger");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _discarding = true));
        builder.AddMarkupContent(29, "<i class=\"fa fa-trash\"></i> Weg");
        builder.CloseElement();
        builder.CloseElement();

        if (_discarding)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "overlay");
            // A click on the dimmed background cancels the discard; the modal stops propagation,
            // so clicks inside it never reach this handler.
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _discarding = false));

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "modal");
            builder.AddEventStopPropagationAttribute(35, "onclick", true);

            builder.OpenElement(36, "h2");
            builder.AddContent(37, Batch.ProductName);
            builder.AddContent(38, " weggooien");
            builder.CloseElement();

            builder.AddMarkupContent(39, " ");
            builder.AddMarkupContent(40, "<p class=\"muted\">Waarom? Dit helpt om verspilling te zien.</p> ");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "stack");
            foreach (var reason in DiscardReasons)
            {
                // Every reason button reuses sequence numbers 43 to 46, which the diff accepts
                // inside a loop. foreach gives each iteration its own reason variable, so each
                // lambda captures its own text.
                builder.OpenElement(43, "button");
                builder.AddAttribute(44, "class", "btn block");
                builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(BatchStatus.Discarded, reason)));
                builder.AddContent(46, reason);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(47, " ");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "modal-actions");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "class", "btn");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _discarding = false));
            builder.AddContent(53, "Annuleren");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Compares against local now. A use-by in the past gives expired, one later today gives today,
    /// and anything after today gives no class. For example, at 15:00 a use-by of 23:59 today gives
    /// today, and one of 10:00 today gives expired.
    /// </summary>
    public static string UrgencyClass(DateTime useBy)
    {
        if (useBy < DateTime.Now) return "expired";
        return useBy.Date == DateTime.Today ? "today" : "";
    }

    /// <summary>
    /// A Used close passes a null reason. The initials come from the session's employee and are
    /// null when none is set. Resetting the overlay flag closes the discard modal once a reason has
    /// been chosen.
    /// </summary>
    private void Close(BatchStatus status, string? reason)
    {
        Store.CloseBatch(new CloseBatchRequest
        {
            BatchId = Batch.Id,
            Status = status,
            Reason = reason,
            ClosedAt = DateTime.Now,
            EmployeeInitials = Session.Employee?.Initials
        });
        Sync.TriggerSync();
        _discarding = false;
        Toast.Show(status == BatchStatus.Used ? $"{Batch.ProductName} afgeboekt als op" : $"{Batch.ProductName} afgeboekt als weggegooid", ToastKind.Info, 4);
    }
}
