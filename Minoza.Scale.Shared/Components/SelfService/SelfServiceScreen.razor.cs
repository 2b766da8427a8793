/*
 * The self-service screen: the customer picks a product (by group, with its picture), puts it on
 * the scale and prints the label. Products and groups come from the self-service query for the
 * scale's department, pictures from ProductImageCache, the readout is WeightDisplay, which zeroes
 * the scale when tapped. Weighed products print only on a stable, positive weight.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.SelfService;

[Route("/selfservice")]
public class SelfServiceScreen : ComponentBase, IDisposable
{
    [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new();

    [Inject] private IMediator Mediator { get; set; } = default!;
    [Inject] private WeightFactory WeightFactory { get; set; } = default!;
    [Inject] private ProductDataService ProductDataService { get; set; } = default!;
    [Inject] private AlertService AlertService { get; set; } = default!;

    private WeightService? _weightService;
    /// <summary>
    /// Kept in a field so Dispose can remove the same delegate instance that was added.
    /// </summary>
    private Action _weightChangeAction = default!;

    private List<Product> Products { get; set; } = new();
    private List<ProductGroup> Groups { get; set; } = new();
    private ProductGroup? SelectedGroup { get; set; }
    private Product? SelectedProduct { get; set; }
    private WeightData WeightData { get; set; } = new();
    private bool IsLoading { get; set; }

    private bool IsPiece => SelectedProduct?.Unit == Minoza.Scale.Data.Unit.Piece;
    private decimal Price => SelectedProduct?.Price ?? 0;
    /// <summary>
    /// Piece products cost their unit price. Weighed ones cost price × weight rounded to 2
    /// decimals, e.g. 12.50 at 0.356 gives 4.45. With no product selected it is 0.
    /// </summary>
    private decimal TotalPrice => SelectedProduct == null ? 0 : IsPiece ? Price : Math.Round(Price * WeightData.Weight, 2);

    protected override async Task OnInitializedAsync()
    {
        // While IsLoading is true BuildRenderTree emits nothing, so the screen stays blank until
        // the products arrive.
        IsLoading = true;

        _weightService = WeightFactory.GetWeightService();
        // The current reading is taken once before subscribing, so the display has a value before
        // the first change event.
        WeightData = _weightService.WeightData;
        _weightChangeAction = async () =>
        {
            // The change event can arrive outside the renderer's context, so the update and the
            // re-render are marshalled through InvokeAsync.
            await InvokeAsync(() =>
            {
                WeightData = _weightService.WeightData;
                StateHasChanged();
            });
        };
        _weightService.OnChange += _weightChangeAction;

        // Loads the products and groups for the department set in the cascaded DeviceSettings.
        var response = await Mediator.Send(new GetProducts(DeviceSettings.ScaleDepartment));
        Products = response.Products;
        Groups = response.Groups;
        // The first group is preselected. With no groups, SelectedGroup stays null.
        SelectedGroup = Groups.FirstOrDefault();
        IsLoading = false;

        foreach (var product in Products.Where(p => !string.IsNullOrEmpty(p.ImagePath)))
        {
            // Image loads start without being awaited. Each finished load, whether it succeeded or
            // not, triggers a re-render so the picture appears once it is cached.
            _ = ProductImageCache.GetAsync(product.ImagePath!).ContinueWith(_ => InvokeAsync(StateHasChanged));
        }
    }

    private void SelectGroup(ProductGroup group)
    {
        BeepService.KeyBeep();
        SelectedGroup = group;
    }

    private void SelectProduct(Product product)
    {
        BeepService.KeyBeep();
        SelectedProduct = product;
        // SelectedProduct is set first because Price and TotalPrice read it. TotalPrice uses the
        // weight at the moment of selection.
        ProductDataService.SetProductData(new ProductData { Product = product, Price = Price, TotalPrice = TotalPrice });
    }

    /// <summary>
    /// The null-conditional call makes a tap before initialization do nothing apart from the beep.
    /// </summary>
    private void SetNull()
    {
        BeepService.KeyBeep();
        _weightService?.SetNull();
    }

    private async Task Print()
    {
        // Nothing prints without a product, or with a product that has no label.
        if (SelectedProduct == null || !SelectedProduct.LabelId.HasValue)
        {
            BeepService.ErrorBeep();
            return;
        }

        // Weighed products need a stable reading above zero; piece products skip this check.
        if (!IsPiece && (WeightData.LoadcellStatus != LoadcellStatus.Stable || WeightData.Weight <= 0))
        {
            BeepService.ErrorBeep();
            AlertService.ShowToast("Leg het product op de weegschaal", ToastLevel.Warning);
            return;
        }

        BeepService.KeyBeep();
        // Piece products are sent with weight 0. The best-before date is today plus the product's
        // days of expiration, e.g. 3 days from the 10th gives the 13th.
        await Mediator.Send(new PrintLabelRequest
        {
            LabelId = SelectedProduct.LabelId.Value,
            Product = SelectedProduct,
            Weight = IsPiece ? 0 : WeightData.Weight,
            Price = Price,
            TotalPrice = TotalPrice,
            BestBeforeDate = DateTime.Today.AddDays(SelectedProduct.DaysOfExpiration)
        });
        // Clearing the selection afterwards disables the print button until a new product is
        // chosen.
        SelectedProduct = null;
    }

    public void Dispose()
    {
        if (_weightService != null)
        {
            // Unsubscribing stops the weight service from calling into a disposed component.
            _weightService.OnChange -= _weightChangeAction;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoading)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "selfservice-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "group-selector");
        foreach (var group in Groups)
        {
            builder.OpenComponent<TouchButton>(4);
            // Keys by group id so each button stays matched to its group when the list changes.
            builder.SetKey(group.Id);
            builder.AddAttribute(5, "Class", "group-item " + (group.Id == SelectedGroup?.Id ? "selected" : ""));
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => SelectGroup(group)));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, PriceUtils.ToTitleCase(group.Name))));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "product-board");
        // Only products of the selected group are shown, sorted by name.
        foreach (var product in Products.Where(p => p.ProductGroupId == SelectedGroup?.Id).OrderBy(p => p.Name))
        {
            builder.OpenComponent<TouchButton>(11);
            builder.SetKey(product.Id);
            builder.AddAttribute(12, "Class", "product-item " + (product.Id == SelectedProduct?.Id ? "selected" : ""));
            builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, () => SelectProduct(product)));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content =>
            {
                // TryGet is read at render time, so a product shows its picture only once the
                // cache has it; otherwise only the name appears.
                var image = product.ImagePath == null ? null : ProductImageCache.TryGet(product.ImagePath);
                if (!string.IsNullOrEmpty(image))
                {
                    content.OpenElement(15, "img");
                    content.AddAttribute(16, "src", image);
                    content.CloseElement();
                }
                content.OpenElement(17, "div");
                content.AddAttribute(18, "class", "name");
                content.AddContent(19, PriceUtils.ToTitleCase(product.Name));
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "weigth-container");
        builder.OpenComponent<WeightDisplay>(22);
        builder.AddAttribute(23, "SelectedProduct", SelectedProduct);
        builder.AddAttribute(24, "Price", Price);
        builder.AddAttribute(25, "TotalPrice", TotalPrice);
        builder.AddAttribute(26, "WeightData", WeightData);
        builder.AddAttribute(27, "OnSetNull", EventCallback.Factory.Create(this, SetNull));
        builder.CloseComponent();

        builder.OpenComponent<TouchButton>(28);
        builder.AddAttribute(29, "Class", "touch-btn gold block print");
        // Disabled until a product is chosen; Print still checks the product again itself.
        builder.AddAttribute(30, "Disabled", SelectedProduct == null);
        builder.AddAttribute(31, "OnClick", EventCallback.Factory.Create(this, Print));
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(33, "<i class=\"fa fa-print\"></i><span>Etiket printen</span>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
