/*
 * Lets an operator receive delivered meat at the scale. It loads open deliveries through the
 * mediator and lists each line with its received weight and piece count, next to the live scale
 * reading and the selected line's batch origin. Weighing sends a ReceivePieceRequest with the
 * line, its product and a stable weight, then prints a label built from the returned stock record
 * and reloads the list. Loadcell updates arrive through the weight service's OnChange event, which
 * is subscribed in OnInitializedAsync and removed in Dispose. Three fields drive the product
 * search, manual batch entry and close-confirmation dialogs, and BuildRenderTree shows each dialog
 * while its field is set.
 */
using Minoza.Scale.Hardware.Loadcell;
using MediatR;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Components.Butcher.Stock.Production;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

[Layout(typeof(Minoza.Scale.Shared.Components.Layout.StockLayout))]
[Route("/butcher/stock/ontvangst")]
public class Receipt : ComponentBase, IDisposable
{
    /// <summary>
    /// Scope attribute added to every element so the component's scoped CSS selectors match. The
    /// literal markup strings in BuildRenderTree carry the same token inline, so a change here must
    /// also be made in all of them.
    /// </summary>
    private const string CssScope = "b-qdgyc6qn6z";

    /// <summary>
    /// Used only to look up the own EG number for each printed label.
    /// </summary>
    [Inject] private IDbConnectionFactory DbConnectionFactory { get; set; } = null!;

    [Inject] private AlertService AlertService { get; set; } = null!;
    [Inject] private WeightFactory WeightFactory { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    /// <summary>
    /// Open deliveries from the last LoadAsync; it is replaced as a whole on every reload, never
    /// edited in place.
    /// </summary>
    private List<ReceiptDelivery> _deliveries = new();
    /// <summary>
    /// Last scale reading shown in the weight card. OnWeightChanged refreshes it, while
    /// ReceiveAsync reads the service directly instead of trusting this copy.
    /// </summary>
    private WeightData _weight = new();
    private WeightService _weightService;
    private bool _loading = true;
    private bool _busy;

    /// <summary>
    /// The line being weighed. It points into _deliveries, so LoadAsync must look it up again by id
    /// after each reload.
    /// </summary>
    private ReceiptLine? _selected;
    private bool _chooseProduct;
    private bool _manualEntry;
    /// <summary>
    /// Delivery waiting for confirmation in the close dialog; a non-null value is what makes that
    /// dialog render.
    /// </summary>
    private ReceiptDelivery? _closing;

    /// <summary>
    /// Weighing needs both a batch (origin) and a product on the selected line. A line without a
    /// batch shows a warning and needs manual entry, and a line without a product shows "Kies
    /// product".
    /// </summary>
    private bool CanReceive => _selected?.Line is { Batch: not null, Product: not null };

    /// <summary>
    /// Subscribes before taking the first reading, so a change raised while the deliveries load is
    /// not missed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _weightService = WeightFactory.GetWeightService();
        _weightService.OnChange += OnWeightChanged;
        _weight = _weightService.GetSerialValue();
        await LoadAsync();
    }

    /// <summary>
    /// Reloads deliveries and restores the selection by line id, because the old ReceiptLine
    /// objects are dropped. An explicit selectLineId wins over the current selection. If no loaded
    /// line has that id, for example after its delivery was closed, or if there was no selection at
    /// all, _selected becomes null.
    /// </summary>
    private async Task LoadAsync(int? selectLineId = null)
    {
        _loading = true;
        _deliveries = await Mediator.Send(new GetOpenDeliveriesRequest());
        var lineId = selectLineId ?? _selected?.Line.Id;
        // Searches the lines of every delivery for the first whose id matches.
        _selected = _deliveries.SelectMany(d => d.Lines).FirstOrDefault(l => l.Line.Id == lineId);
        _loading = false;
    }

    private void Select(ReceiptLine line)
    {
        BeepService.KeyBeep();
        _selected = line;
    }

    /// <summary>
    /// Callback from the product search dialog. It always closes the dialog, and on a null product
    /// or with no selected line it changes nothing.
    /// </summary>
    private void ProductChosen(Slagerij.Core.Data.Models.Product? product)
    {
        _chooseProduct = false;
        if (product is not null && _selected is not null)
        {
            // Only the loaded line object is changed here. ReceiveAsync then passes this product's
            // id in ReceivePieceRequest, and the next LoadAsync replaces the object with freshly
            // loaded data.
            _selected.Line.Product = product;
            _selected.Line.ProductId = product.Id;
        }
    }

    /// <summary>
    /// The manual entry dialog reports the id of the line it saved. Reloading with that id selects
    /// the line, so its new batch is shown at once.
    /// </summary>
    private async Task ManualBatchSaved(int lineId)
    {
        _manualEntry = false;
        await LoadAsync(lineId);
    }

    private async Task ReceiveAsync()
    {
        // Repeats the CanReceive check, since the button's disabled state is only a rendering
        // hint.
        if (_selected?.Line.Product is null || _selected.Line.Batch is null)
        {
            return;
        }

        // Takes a fresh reading at the moment of the click rather than the cached _weight.
        var weight = _weightService.GetSerialValue();
        // The reading must be stable and above zero. When the weight is zero or below, the "put
        // the meat on the scale" message is shown even if the reading is also unstable; only a
        // positive, unstable weight gets the "wait until stable" message.
        if (weight.LoadcellStatus != LoadcellStatus.Stable || weight.Weight <= 0)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast(
                weight.Weight <= 0 ? "Leg het vlees op de weegschaal" : "Wacht tot het gewicht stabiel is",
                ToastLevel.Warning);
            return;
        }

        // Disables the weigh button and swaps its icon for a spinner until the finally block
        // resets the flag.
        _busy = true;
        try
        {
            // Records the piece for this line and product with the measured weight. The returned
            // record supplies every label field below.
            var piece = await Mediator.Send(new ReceivePieceRequest(
                _selected.Line.Id, _selected.Line.Product.Id, weight.Weight));

            // The label is built from the returned record, not from the on-screen line, so it
            // shows the product, weight, batch and best-before date as stored.
            var label = new PrintLabelRequest
            {
                Weight = piece.Gewicht,
                Product = new Minoza.Scale.Data.Product
                {
                    Name = piece.Product.Naam,
                    Ingredients = piece.Product.Ingredienten,
                    PluCode = piece.Product.StoreWorldNumber ?? 0
                },
                BacthData = BatchLabels.Create(
                    piece.Batch,
                    piece.Id,
                    piece.Product.Id,
                    await BatchLabels.GetOwnEgNumberAsync(DbConnectionFactory)),
                BestBeforeDate = piece.Tht,
                LabelId = 7
            };
            // Sends the print request on a pool thread and awaits it, so the success toast and the
            // reload follow only after that send completes. If printing throws, the piece has
            // already been recorded, the error toast is shown and no reload happens.
            await Task.Run(() => Mediator.Send(label));

            // Weight is shown to three decimals, for example 1.25 kg prints as "1.250 kg".
            AlertService.ShowToast($"{piece.Product.Naam} {piece.Gewicht:0.000} kg ontvangen",
                ToastLevel.Success);
            // Reloads so the line's received weight and piece count include the new piece. The
            // selection is kept by id.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Ontvangen mislukt: " + ex.Message, ToastLevel.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Only called from the confirm button, which renders only while _closing is set, so the
    /// null-forgiving read holds.
    /// </summary>
    private async Task CloseDeliveryAsync()
    {
        var delivery = _closing!;
        // Cleared before the await so the dialog closes on the next render, not after the request
        // finishes.
        _closing = null;
        await Mediator.Send(new CloseDeliveryRequest(delivery.Delivery.Id));
        // Drops the selection when it belongs to the closed delivery, so LoadAsync does not try to
        // restore it.
        if (delivery.Lines.Any(l => l.Line.Id == _selected?.Line.Id))
        {
            _selected = null;
        }

        await LoadAsync();
    }

    /// <summary>
    /// OnChange may be raised outside the renderer's context. InvokeAsync moves both the read and
    /// StateHasChanged onto it.
    /// </summary>
    private void OnWeightChanged()
    {
        InvokeAsync(() =>
        {
            _weight = _weightService.GetSerialValue();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Unsubscribing stops the weight service from calling back into a disposed component. The null
    /// check covers disposal before OnInitializedAsync assigned the service.
    /// </summary>
    public void Dispose()
    {
        if (_weightService is not null)
        {
            _weightService.OnChange -= OnWeightChanged;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per position in the source and are reused on every loop pass,
    /// which Blazor's diffing expects. When editing, give new nodes new constant numbers rather
    /// than computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "receipt");
        builder.AddAttribute(2, CssScope);

        // delivery list
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "receipt-list");
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "list-header");
        builder.AddAttribute(8, CssScope);
        builder.AddMarkupContent(9, "<div class=\"title\" b-qdgyc6qn6z>Ontvangst</div>\r\n            ");
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "class", "touch-btn small");
        // Opens the manual batch entry dialog.
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _manualEntry = true; }));
        builder.AddAttribute(13, CssScope);
        builder.AddMarkupContent(14, "<i class=\"fa fa-pen\" b-qdgyc6qn6z></i>\r\n                ");
        builder.AddMarkupContent(15, "<span b-qdgyc6qn6z>Batch invoeren</span>");
        builder.CloseElement();
        builder.CloseElement();

        // The loader replaces only the empty message. The foreach below still renders whatever
        // _deliveries holds, so during a reload the previous list stays visible.
        if (_loading)
        {
            builder.OpenComponent<ScaleLoader>(16);
            builder.CloseComponent();
        }
        else if (_deliveries.Count == 0)
        {
            builder.AddMarkupContent(17, "<div class=\"empty\" b-qdgyc6qn6z><i class=\"fa fa-truck\" b-qdgyc6qn6z></i>\r\n                <div b-qdgyc6qn6z>Geen open leveringen.</div>\r\n                <div class=\"hint\" b-qdgyc6qn6z>Lees de pakbon in via het portaal, of voer de batch hier in.</div></div>");
        }

        foreach (var delivery in _deliveries)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "delivery");
            builder.AddAttribute(20, CssScope);

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "delivery-head");
            builder.AddAttribute(23, CssScope);
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "supplier");
            builder.AddAttribute(28, CssScope);
            // Supplier name may be missing, in which case the element renders empty.
            builder.AddContent(29, delivery.Delivery.Leverancier?.Naam);
            builder.CloseElement();
            builder.AddMarkupContent(30, "\r\n                        ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "meta");
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, "Pakbon ");
            builder.AddContent(35, delivery.Delivery.PakbonNummer);
            builder.AddMarkupContent(36, " · ");
            builder.AddContent(37, delivery.Delivery.Datum.ToString("dd-MM-yyyy"));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n                    ");
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "touch-btn small");
            // Each foreach pass has its own delivery variable, so every button captures its own
            // delivery. The button only opens the confirmation; nothing is closed yet.
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _closing = delivery; }));
            builder.AddAttribute(42, CssScope);
            builder.AddMarkupContent(43, "<i class=\"fa fa-check\" b-qdgyc6qn6z></i>\r\n                        ");
            builder.AddMarkupContent(44, "<span b-qdgyc6qn6z>Afronden</span>");
            builder.CloseElement();
            builder.CloseElement();

            foreach (var line in delivery.Lines)
            {
                // A line counts as done once at least 98% of its net weight is received. For
                // example, with a net weight of 10.00 kg the threshold is 9.80 kg, so 9.85 kg
                // received is done and 9.70 kg is not. A line with no positive net weight is never
                // done.
                var done = line.Line.NettoGewicht > 0 && line.ReceivedWeight >= line.Line.NettoGewicht * 0.98m;
                var selected = _selected?.Line.Id == line.Line.Id;

                builder.OpenElement(45, "div");
                // Builds classes like "line selected done" or "line  " with empty slots, so the
                // CSS only looks at the selected and done tokens.
                builder.AddAttribute(46, "class", "line " + (selected ? "selected" : "") + " " + (done ? "done" : ""));
                // Each row selects its own captured line.
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Select(line); }));
                builder.AddAttribute(48, CssScope);

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "line-main");
                builder.AddAttribute(51, CssScope);
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "description");
                builder.AddAttribute(54, CssScope);
                builder.AddContent(55, line.Line.Omschrijving);
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n                            ");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "product");
                builder.AddAttribute(59, CssScope);
                // A line without a product shows a prompt instead. CanReceive keeps weighing
                // blocked until a product is chosen.
                if (line.Line.Product is not null)
                {
                    builder.AddMarkupContent(60, "<i class=\"fa fa-tag\" b-qdgyc6qn6z></i>");
                    builder.AddContent(61, line.Line.Product.Naam);
                }
                else
                {
                    builder.AddMarkupContent(62, "<span class=\"missing\" b-qdgyc6qn6z><i class=\"fa fa-circle-exclamation\" b-qdgyc6qn6z></i> Kies product</span>");
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(63, "\r\n                        ");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "line-batch");
                builder.AddAttribute(66, CssScope);
                builder.AddMarkupContent(67, "<div class=\"label\" b-qdgyc6qn6z>Partij</div>\r\n                            ");
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "number");
                builder.AddAttribute(70, CssScope);
                builder.AddContent(71, line.Line.PartijNummer);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(72, "\r\n                        ");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "line-progress");
                builder.AddAttribute(75, CssScope);
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "weight");
                builder.AddAttribute(78, CssScope);
                // Received weight is shown with two decimals against the expected net weight.
                builder.AddContent(79, line.ReceivedWeight.ToString("0.00"));
                builder.AddContent(80, " ");
                builder.OpenElement(81, "span");
                builder.AddAttribute(82, CssScope);
                builder.AddContent(83, "/ ");
                // A net weight of zero or below shows "?" instead of 0.00.
                builder.AddContent(84, line.Line.NettoGewicht > 0 ? line.Line.NettoGewicht.ToString("0.00") : "?");
                builder.AddContent(85, " kg");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(86, "\r\n                            ");
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "pieces");
                builder.AddAttribute(89, CssScope);
                // Piece count of received pieces, one per successful weighing.
                builder.AddContent(90, line.ReceivedPieces);
                builder.AddContent(91, " st");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(92, "\r\n\r\n    ");

        // scale and selected line
        var stable = _weight.LoadcellStatus == LoadcellStatus.Stable;

        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "receipt-side");
        builder.AddAttribute(95, CssScope);

        builder.OpenElement(96, "div");
        builder.AddAttribute(97, "class", "weight-card " + (stable ? "stable" : "unstable"));
        builder.AddAttribute(98, CssScope);
        builder.OpenElement(99, "span");
        builder.AddAttribute(100, "class", "state");
        builder.AddAttribute(101, CssScope);
        builder.AddContent(102, stable ? "Stabiel" : "Niet stabiel");
        builder.CloseElement();
        builder.AddMarkupContent(103, "\r\n            ");
        builder.OpenElement(104, "span");
        builder.AddAttribute(105, "class", "value");
        builder.AddAttribute(106, CssScope);
        // Live weight with three decimals, matching the precision of the success toast.
        builder.AddContent(107, _weight.Weight.ToString("f3"));
        builder.AddMarkupContent(108, "<small b-qdgyc6qn6z> kg</small>");
        builder.CloseElement();
        builder.CloseElement();

        // With no line selected, the side panel shows a hint instead of the batch details and
        // product button.
        if (_selected is null)
        {
            builder.AddMarkupContent(109, "<div class=\"hint-card\" b-qdgyc6qn6z><i class=\"fa fa-hand-pointer\" b-qdgyc6qn6z></i>\r\n                Kies links de regel van het vlees dat je in handen hebt. Vergelijk het partijnummer met het etiket van de leverancier.\r\n            </div>");
        }
        else
        {
            var batch = _selected.Line.Batch;

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "selected-card");
            builder.AddAttribute(112, CssScope);
            builder.AddMarkupContent(113, "<div class=\"label\" b-qdgyc6qn6z>Partij leverancier</div>\r\n                ");
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "partij");
            builder.AddAttribute(116, CssScope);
            builder.AddContent(117, _selected.Line.PartijNummer);
            builder.CloseElement();
            // Without a batch the origin block is replaced by a warning, and the weigh button
            // stays disabled through CanReceive.
            if (batch is null)
            {
                builder.AddMarkupContent(118, "<div class=\"warning\" b-qdgyc6qn6z><i class=\"fa fa-circle-exclamation\" b-qdgyc6qn6z></i> Geen herkomst op de pakbon. Voer de batch in.</div>");
            }
            else
            {
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "origin");
                builder.AddAttribute(121, CssScope);

                builder.OpenElement(122, "div");
                builder.AddAttribute(123, CssScope);
                builder.AddMarkupContent(124, "<span b-qdgyc6qn6z>Geboren</span>");
                builder.AddContent(125, batch.LandGeboren);
                builder.CloseElement();
                builder.AddMarkupContent(126, "\r\n                        ");

                builder.OpenElement(127, "div");
                builder.AddAttribute(128, CssScope);
                builder.AddMarkupContent(129, "<span b-qdgyc6qn6z>Gemest</span>");
                builder.AddContent(130, batch.LandGemest);
                builder.CloseElement();
                builder.AddMarkupContent(131, "\r\n                        ");

                builder.OpenElement(132, "div");
                builder.AddAttribute(133, CssScope);
                builder.AddMarkupContent(134, "<span b-qdgyc6qn6z>Geslacht</span>");
                builder.AddContent(135, batch.LandGeslacht);
                builder.AddContent(136, " ");
                // The slaughterhouse EG number is appended in brackets only when present;
                // otherwise nothing follows the country.
                builder.AddContent(137, string.IsNullOrEmpty(batch.EgNummerSlachthuis) ? "" : "(EG " + batch.EgNummerSlachthuis + ")");
                builder.CloseElement();
                builder.AddMarkupContent(138, "\r\n                        ");

                builder.OpenElement(139, "div");
                builder.AddAttribute(140, CssScope);
                builder.AddMarkupContent(141, "<span b-qdgyc6qn6z>Uitgesneden</span>");
                builder.AddContent(142, batch.LandUitgebeend);
                builder.AddContent(143, " ");
                // Same rule for the cutting plant's EG number.
                builder.AddContent(144, string.IsNullOrEmpty(batch.EgNummerUitsnijderij) ? "" : "(EG " + batch.EgNummerUitsnijderij + ")");
                builder.CloseElement();
                builder.AddMarkupContent(145, "\r\n                        ");

                builder.OpenElement(146, "div");
                builder.AddAttribute(147, CssScope);
                builder.AddMarkupContent(148, "<span b-qdgyc6qn6z>Slachtdatum</span>");
                builder.AddContent(149, batch.Datum.ToString("dd-MM-yyyy"));
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(150, "\r\n            ");
            builder.OpenElement(151, "button");
            builder.AddAttribute(152, "class", "touch-btn block");
            builder.AddAttribute(153, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _chooseProduct = true; }));
            builder.AddAttribute(154, CssScope);
            builder.AddMarkupContent(155, "<i class=\"fa fa-tag\" b-qdgyc6qn6z></i>\r\n                ");
            builder.OpenElement(156, "span");
            builder.AddAttribute(157, CssScope);
            // The button text reflects whether a product is already set; either way it opens the
            // same search dialog.
            builder.AddContent(158, _selected.Line.Product is null ? "Product kiezen" : "Ander product");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(159, "button");
        builder.AddAttribute(160, "class", "touch-btn gold block print");
        // Disabled unless both batch and product are set, and also while a receive is in progress.
        // This stops a second click from recording the same piece twice.
        builder.AddAttribute(161, "disabled", !CanReceive || _busy);
        // The Task-returning handler is awaited by the event callback, so the component re-renders
        // after ReceiveAsync finishes.
        builder.AddAttribute(162, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReceiveAsync));
        builder.AddAttribute(163, CssScope);
        builder.OpenElement(164, "i");
        builder.AddAttribute(165, "class", "fa " + (_busy ? "fa-spinner fa-spin" : "fa-print"));
        builder.AddAttribute(166, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(167, "\r\n            ");
        builder.AddMarkupContent(168, "<span b-qdgyc6qn6z>Weeg &amp; print</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // dialogs
        if (_chooseProduct)
        {
            builder.OpenComponent<OrderProductSearch>(169);
            builder.AddAttribute(170, "OnSelectedProduct", EventCallback.Factory.Create<Slagerij.Core.Data.Models.Product>(this, ProductChosen));
            builder.AddAttribute(171, "IsConsumer", false);
            builder.CloseComponent();
        }

        if (_manualEntry)
        {
            // On save, ManualBatchSaved reloads and selects the saved line. Cancel only hides the
            // dialog.
            builder.OpenComponent<ManualBatchEntry>(172);
            builder.AddAttribute(173, "OnSaved", EventCallback.Factory.Create<int>(this, ManualBatchSaved));
            builder.AddAttribute(174, "OnCancel", EventCallback.Factory.Create(this, () => { _manualEntry = false; }));
            builder.CloseComponent();
        }

        if (_closing is not null)
        {
            // Lists lines with no pieces received at all. A line with only part of its weight
            // received is not counted here.
            var unweighed = _closing.Lines.Where(l => l.ReceivedPieces == 0).ToList();

            builder.OpenElement(175, "div");
            builder.AddAttribute(176, "class", "backdrop");
            builder.AddAttribute(177, CssScope);
            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "confirm");
            builder.AddAttribute(180, CssScope);

            builder.OpenElement(181, "div");
            builder.AddAttribute(182, "class", "modal-head");
            builder.AddAttribute(183, CssScope);
            builder.OpenElement(184, "div");
            // Warning icon when any line is unweighed, success icon otherwise. Closing is allowed
            // in both cases.
            builder.AddAttribute(185, "class", "modal-icon " + (unweighed.Count > 0 ? "warning" : "success"));
            builder.AddAttribute(186, CssScope);
            builder.AddMarkupContent(187, "<i class=\"fa fa-truck\" b-qdgyc6qn6z></i>");
            builder.CloseElement();
            builder.AddMarkupContent(188, "\r\n                ");
            builder.OpenElement(189, "div");
            builder.AddAttribute(190, CssScope);
            builder.AddMarkupContent(191, "<div class=\"modal-title\" b-qdgyc6qn6z>Levering afronden?</div>\r\n                    ");
            builder.OpenElement(192, "div");
            builder.AddAttribute(193, "class", "modal-subtitle");
            builder.AddAttribute(194, CssScope);
            builder.AddContent(195, _closing.Delivery.Leverancier?.Naam);
            builder.AddMarkupContent(196, " · pakbon ");
            builder.AddContent(197, _closing.Delivery.PakbonNummer);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (unweighed.Count > 0)
            {
                builder.OpenElement(198, "p");
                builder.AddAttribute(199, "class", "modal-text");
                builder.AddAttribute(200, CssScope);
                builder.AddContent(201, "Nog niets gewogen van: ");
                builder.OpenElement(202, "strong");
                builder.AddAttribute(203, CssScope);
                // Names the unweighed lines by description, comma-separated.
                builder.AddContent(204, string.Join(", ", unweighed.Select(l => l.Line.Omschrijving)));
                builder.CloseElement();
                builder.AddContent(205, ".");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(206, "<p class=\"modal-text\" b-qdgyc6qn6z>Alle regels zijn ontvangen.</p>");
            }

            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "modal-actions");
            builder.AddAttribute(209, CssScope);
            builder.OpenElement(210, "button");
            builder.AddAttribute(211, "class", "touch-btn");
            // Cancel only clears _closing; the delivery stays open and the selection is kept.
            builder.AddAttribute(212, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _closing = null; }));
            builder.AddAttribute(213, CssScope);
            builder.AddMarkupContent(214, "<span b-qdgyc6qn6z>Annuleren</span>");
            builder.CloseElement();
            builder.AddMarkupContent(215, "\r\n                ");
            builder.OpenElement(216, "button");
            builder.AddAttribute(217, "class", "touch-btn primary");
            // Confirm runs CloseDeliveryAsync, which sends the close request and reloads the list.
            builder.AddAttribute(218, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDeliveryAsync));
            builder.AddAttribute(219, CssScope);
            builder.AddMarkupContent(220, "<i class=\"fa fa-check\" b-qdgyc6qn6z></i>");
            builder.AddMarkupContent(221, "<span b-qdgyc6qn6z>Afronden</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
