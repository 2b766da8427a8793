/*
 * The operator's weigh-and-label pane beside the product board. It follows the shared weight
 * service, prices the selected product (per kg times the weight, or per piece times the label
 * quantity), pushes product and prices to the customer screen through ProductDataService, offers
 * the product's variants (GetProductDetails), takes the batch for butcher products (GetBatches) and
 * prints the product's label through PrintLabelRequest. Weighed products print only on a stable,
 * positive weight.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Components.Labeling;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.KeyBoard;

public class WeightSelection : ComponentBase, IDisposable
{
    /// <summary>
    /// OnParametersSetAsync reacts only when this product's Id differs from _loadedProductId, so
    /// re-renders with the same product keep the chosen variant and quantity.
    /// </summary>
    [Parameter] public Product? SelectedProduct { get; set; }
    [Parameter] public EventCallback UpdateProducts { get; set; }

    [CascadingParameter] public IModalService? Modal { get; set; }
    /// <summary>
    /// Falls back to a new DeviceSettings when none is cascaded, so UseButcher then has its default
    /// value.
    /// </summary>
    [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new();

    [Inject] private WeightFactory WeightFactory { get; set; } = default!;
    [Inject] private ProductDataService ProductDataService { get; set; } = default!;
    [Inject] private AlertService AlertService { get; set; } = default!;
    [Inject] private IMediator Mediator { get; set; } = default!;

    private WeightService? _weightService;
    /// <summary>
    /// Stored so Dispose can unsubscribe the exact same delegate. A new lambda would not match, and
    /// the handler would stay attached.
    /// </summary>
    private Action _weightChangeAction = default!;

    private WeightData WeightData { get; set; } = new();
    private Product[] Variants { get; set; } = Array.Empty<Product>();
    private Product? Product { get; set; }
    private BatchData BatchData { get; set; } = new();
    private int LabelQuantity { get; set; } = 1;
    /// <summary>
    /// Id of the product last handled. At start both this and SelectedProduct are null, so the
    /// first parameter set returns early: Product stays null and nothing is pushed.
    /// </summary>
    private int? _loadedProductId;
    /// <summary>
    /// Blocks a second Print while a request is running, and keeps the print button disabled until
    /// then.
    /// </summary>
    private bool isPrinting;

    /// <summary>
    /// Piece products are priced per label quantity, all other units per weighed kilogram.
    /// </summary>
    private bool IsPiece => Product?.Unit == Minoza.Scale.Data.Unit.Piece;

    private decimal Price => Product?.Price ?? 0;

    /// <summary>
    /// Weighed example: 12.50 per kg × 0.348 kg = 4.35. Piece example: 1.25 × 3 = 3.75. Math.Round
    /// here rounds a midpoint to even, so 0.125 becomes 0.12.
    /// </summary>
    private decimal TotalPrice => Product == null
        ? 0
        : IsPiece
            ? Math.Round(Price * LabelQuantity, 2)
            : Math.Round(Price * WeightData.Weight, 2);

    protected override void OnInitialized()
    {
        _weightService = WeightFactory.GetWeightService();
        WeightData = _weightService.WeightData;

        // InvokeAsync runs the update on the component's dispatcher, so OnChange may be raised
        // from any thread. Pushing product data on each change keeps the customer screen's total
        // in step with the live weight.
        _weightChangeAction = async () =>
        {
            await InvokeAsync(() =>
            {
                WeightData = _weightService.WeightData;
                PushProductData();
                StateHasChanged();
            });
        };

        _weightService.OnChange += _weightChangeAction;
    }

    protected override async Task OnParametersSetAsync()
    {
        // Same id means the same product, so quantity, batch and variant are left alone.
        if (SelectedProduct?.Id == _loadedProductId)
        {
            return;
        }

        _loadedProductId = SelectedProduct?.Id;
        // Quantity and batch are reset before any loading, so the old product's batch is never
        // shown while the new one loads.
        LabelQuantity = 1;
        BatchData = new BatchData();

        // Clearing the selection pushes a null product, which the price properties turn into 0.
        if (SelectedProduct == null)
        {
            Variants = Array.Empty<Product>();
            Product = null;
            PushProductData();
            return;
        }

        Variants = await Mediator.Send(new GetProductDetails(SelectedProduct.Id));
        // Preselects the variant with the selected product's Id. If the list lacks it, the
        // selected product itself is used.
        await SelectVariant(Variants.FirstOrDefault(i => i.Id == SelectedProduct.Id) ?? SelectedProduct);
    }

    /// <summary>
    /// Runs on every product change and on each variant button. Each call reads the batch again for
    /// that variant's PluCode.
    /// </summary>
    private async Task SelectVariant(Product product)
    {
        Product = product;
        BatchData = new BatchData();

        if (DeviceSettings.UseButcher)
        {
            try
            {
                var response = await Mediator.Send(new GetBatches(product.PluCode));
                // Only the first returned batch is used. When there is none, BatchData stays
                // empty, so no batch line shows and an empty BatchData goes to the label.
                var batch = response.Batches.FirstOrDefault();
                if (batch != null)
                {
                    // SlachtDatum is the batch Datum as text in day-month-two-digit-year form.
                    // Both origin fields are filled from LandGeboren.
                    BatchData = new BatchData
                    {
                        BatchNumber = batch.VerzamelBatctNummer,
                        ExternBatchNummer = batch.ExternBatchNummer,
                        SlachtDatum = batch.Datum.ToString("dd-MM-yy"),
                        Ras = batch.Ras?.Naam,
                        Leverancier = batch.Leveracier?.Naam,
                        EGSlachterij = batch.EgNummerSlachthuis,
                        EGUitnsijderij = batch.EgNummerUitsnijderij,
                        LandVanHerkomst = batch.LandGeboren,
                        LandGeboren = batch.LandGeboren,
                        LandGemest = batch.LandGemest,
                        LandGeslacht = batch.LandGeslacht,
                        LandUitgesneden = batch.LandUitgebeend
                    };
                }
            }
            catch (Exception)
            {
                // Any failure only shows a warning. The variant stays selected with an empty batch
                // and can still be printed.
                AlertService.ShowToast("Batchgegevens konden niet worden opgehaald", ToastLevel.Warning);
            }
        }

        // Pushed after the batch lookup, so the customer screen switches to the new variant's
        // price and total.
        PushProductData();
    }

    private void PushProductData()
    {
        // Called on every weight change, product change, quantity change and after each print, so
        // the customer screen always gets the current total.
        ProductDataService.SetProductData(new ProductData
        {
            Product = Product,
            Price = Price,
            TotalPrice = TotalPrice
        });
    }

    private void SetNull()
    {
        BeepService.KeyBeep();
        // Only forwards to the weight service. The new weight and tare arrive back through
        // OnChange.
        _weightService?.SetNull();
    }

    private void SetTarra()
    {
        BeepService.KeyBeep();
        _weightService?.SetTarra();
    }

    private async Task ChangeQuantity()
    {
        // The keypad needs the cascaded modal service. Without it the user hears only an error
        // beep.
        if (Modal == null)
        {
            BeepService.ErrorBeep();
            return;
        }

        BeepService.KeyBeep();
        var parameters = new ModalParameters();
        parameters.Add(nameof(Keypad.UseAsModal), true);
        var modal = Modal.Show<Keypad>("Aantal etiketten", parameters, new ModalOptions
        {
            Position = ModalPosition.Middle
        });

        var result = await modal.Result;
        // Cancel, non-numeric text, zero or a negative number keep the old quantity. Typing "3"
        // sets it to 3.
        if (!result.Cancelled && int.TryParse(result.Data as string, out var quantity) && quantity > 0)
        {
            LabelQuantity = quantity;
            PushProductData();
        }
    }

    private async Task Print()
    {
        // Nothing is printed without a product or while a print is already running.
        if (Product == null || isPrinting)
        {
            BeepService.ErrorBeep();
            return;
        }

        if (!Product.LabelId.HasValue)
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Aan dit product is geen etiket gekoppeld", ToastLevel.Warning);
            return;
        }

        // Only weighed products need a stable weight above zero. Piece products print whatever the
        // scale shows.
        if (!IsPiece && (WeightData.LoadcellStatus != LoadcellStatus.Stable || WeightData.Weight <= 0))
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Wacht op een stabiel gewicht", ToastLevel.Warning);
            return;
        }

        BeepService.KeyBeep();
        isPrinting = true;
        try
        {
            // For a piece product with quantity 3, the request sends weight 0, one label and
            // ItemQuantity 3, priced 3 × Price. For a weighed product with quantity 3, it sends
            // three labels at the current weight and ItemQuantity 0. Best-before is today plus
            // DaysOfExpiration.
            await Mediator.Send(new PrintLabelRequest
            {
                LabelId = Product.LabelId.Value,
                Product = Product,
                Weight = IsPiece ? 0 : WeightData.Weight,
                Price = Price,
                TotalPrice = TotalPrice,
                BacthData = BatchData,
                BestBeforeDate = DateTime.Today.AddDays(Product.DaysOfExpiration),
                LabelQuantity = IsPiece ? 1 : LabelQuantity,
                ItemQuantity = IsPiece ? LabelQuantity : 0
            });
        }
        finally
        {
            // Runs even when the request throws. The button is enabled again and the quantity goes
            // back to 1, and the exception still propagates.
            isPrinting = false;
            LabelQuantity = 1;
            PushProductData();
        }
    }

    public void Dispose()
    {
        if (_weightService != null)
        {
            // Detaches from the weight service so it no longer calls into this component after
            // removal.
            _weightService.OnChange -= _weightChangeAction;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "weight-selection");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "product " + (Product == null ? "empty" : ""));
        if (Product == null)
        {
            builder.AddMarkupContent(4, "<i class=\"fa fa-hand-pointer\"></i><span>Kies een product</span>");
        }
        else
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "name");
            builder.AddContent(7, PriceUtils.ToTitleCase(Product.Name));
            builder.CloseElement();
            if (!string.IsNullOrEmpty(BatchData.BatchNumber))
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "batch");
                builder.AddContent(10, "Batch " + BatchData.BatchNumber);
                builder.CloseElement();
            }
        }
        builder.CloseElement();

        // Variant buttons appear only when there is more than one variant to choose from.
        if (Variants.Length > 1)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "variants");
            foreach (var variant in Variants)
            {
                builder.OpenComponent<TouchButton>(13);
                // Keying by variant Id keeps each button tied to its own variant when the list
                // changes.
                builder.SetKey(variant.Id);
                builder.AddAttribute(14, "Class", "variant " + (variant.Id == Product?.Id ? "selected" : ""));
                builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create(this, () => SelectVariant(variant)));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, PriceUtils.ToTitleCase(variant.Name))));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "readouts");

        builder.OpenElement(20, "div");
        // The weight readout's class follows the load cell, marking the value stable or unstable.
        builder.AddAttribute(21, "class", "readout weight " + (WeightData.LoadcellStatus == LoadcellStatus.Stable ? "stable" : "unstable"));
        builder.AddMarkupContent(22, "<label>Gewicht</label>");
        builder.OpenElement(23, "span");
        builder.AddAttribute(24, "class", "value");
        builder.AddContent(25, WeightData.Weight.ToString("f3"));
        builder.AddMarkupContent(26, "<small>kg</small>");
        builder.CloseElement();
        // The tare line shows only when a tare is set.
        if (WeightData.Tarra != 0)
        {
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", "tarra");
            builder.AddContent(29, "Tarra " + WeightData.Tarra.ToString("f3") + " kg");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "readout");
        builder.OpenElement(32, "label");
        builder.AddContent(33, IsPiece ? "Per stuk" : "Per kg");
        builder.CloseElement();
        builder.OpenElement(34, "span");
        builder.AddAttribute(35, "class", "value");
        builder.AddContent(36, Price.ToString("c2"));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "readout total");
        builder.AddMarkupContent(39, "<label>Totaal</label>");
        builder.OpenElement(40, "span");
        builder.AddAttribute(41, "class", "value");
        builder.AddContent(42, TotalPrice.ToString("c2"));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "weight-actions");

        builder.OpenComponent<TouchButton>(45);
        builder.AddAttribute(46, "Class", "touch-btn");
        builder.AddAttribute(47, "OnClick", EventCallback.Factory.Create(this, SetNull));
        builder.AddAttribute(48, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(49, "<span>Nul</span>")));
        builder.CloseComponent();

        builder.OpenComponent<TouchButton>(50);
        builder.AddAttribute(51, "Class", "touch-btn");
        builder.AddAttribute(52, "OnClick", EventCallback.Factory.Create(this, SetTarra));
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(54, "<span>Tarra</span>")));
        builder.CloseComponent();

        builder.OpenComponent<TouchButton>(55);
        builder.AddAttribute(56, "Class", "touch-btn");
        builder.AddAttribute(57, "OnClick", EventCallback.Factory.Create(this, ChangeQuantity));
        builder.AddAttribute(58, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(59, "<span>Aantal</span>");
            content.OpenElement(60, "span");
            content.AddAttribute(61, "class", "count");
            content.AddContent(62, LabelQuantity);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TouchButton>(63);
        builder.AddAttribute(64, "Class", "touch-btn gold block print");
        // Mirrors the first guard in Print: no product, or a print still running.
        builder.AddAttribute(65, "Disabled", Product == null || isPrinting);
        builder.AddAttribute(66, "OnClick", EventCallback.Factory.Create(this, Print));
        builder.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(68, "<i class=\"fa fa-print\"></i><span>Etiket printen</span>")));
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseElement();
    }
}
