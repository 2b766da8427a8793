/*
 * Renders the customer-facing scale display: live weight, price per kilo, total and product name
 * beside promotion images, or only the promotions when the department is set to that mode. On
 * initialization it loads device settings, takes a weight service from the factory and subscribes
 * to three change events: weight, settings and product data. Each handler moves onto the renderer
 * through InvokeAsync, copies the service's current value into a property and rerenders.
 * Promotions and the department come from one mediator request, repeated on every settings change.
 * Dispose removes the same delegate instances, so the services stop calling into a disposed
 * component.
 */
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;

namespace Minoza.Scale.Shared.Components.CustomerScreen;

[Route("/customer-screen")]
public class Main : ComponentBase, IDisposable
{
    [CascadingParameter]
    public DeviceSettings DeviceSettings { get; set; } = new ();
    
    [Inject]
    private SettingsChangeService SettingsChangeService { get; set; } = default!;

    [Inject]
    private ProductDataService ProductDataService { get; set; } = default!;

    [Inject]
    private WeightFactory WeightFactory { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    /// <summary>
    /// Null until OnInitializedAsync runs, which is why Dispose checks it before unsubscribing.
    /// </summary>
    private WeightService? _weightService;
    /// <summary>
    /// The handlers are kept in fields because unsubscribing needs the exact delegate instances
    /// that were added; a new lambda would not match and would stay attached.
    /// </summary>
    private Action _settingsChangeAction = default!;
    private Action _weightChangeAction = default!;
    private Action _productDataChanged = default!;

    public WeightData WeightData { get; set; } = new();
    public ProductData ProductData { get; set; } = new();
    public ScalePromotion[] Promotions { get; set; } = Array.Empty<ScalePromotion>();
    private DeviceSettings ScaleSettings { get; set; } = new ();
    /// <summary>
    /// Supplies CustomerScreenType, which decides whether the weight and price block is drawn.
    /// </summary>
    public Department Scale { get; set; } = new ();
    public bool IsLoading { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        // While true, BuildRenderTree shows only the loader, so the intermediate render triggered
        // inside GetPromotions still shows it.
        IsLoading = true;

        // Replaces whatever value the cascading parameter supplied with the settings fetched here;
        // GetClass reads this value.
        DeviceSettings = await Mediator.Send(new GetDeviceSettings());

        _weightService = WeightFactory.GetWeightService();
        
        // Events can fire off the render thread, so each handler goes through InvokeAsync before
        // touching state.
        _weightChangeAction = async () => {
            await InvokeAsync(() => GetWeigthData());
        };

        _weightService.OnChange += _weightChangeAction;
        
        _settingsChangeAction = async () => {
            await InvokeAsync(() => GetPromotions());
        };
        
        SettingsChangeService.OnChange += _settingsChangeAction;

        _productDataChanged = async () => {
            await InvokeAsync(() => GetNewProductData());
        };

        ProductDataService.OnChange += _productDataChanged;
        // A display opened after the operator chose a product shows that product at once.
        ProductData = ProductDataService.ProductData;

        // Loads promotions before the loader is removed; IsLoading is cleared and a final render
        // requested only afterwards.
        await GetPromotions();
        IsLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Maps the scale type to extra CSS classes: ShinkaScaleDefault gives "zoom", ShinkaScaleMax
    /// gives "zoom drarevex-max", any other type gives none.
    /// </summary>
    private string GetClass()
    {
        if (DeviceSettings.ScaleType == ScaleType.ShinkaScaleDefault)
        {
            return "zoom";
        }

        if (DeviceSettings.ScaleType == ScaleType.ShinkaScaleMax)
        {
            return "zoom drarevex-max";
        }

        return string.Empty;
    }

    /// <summary>
    /// Runs at start-up and on every settings change, so the promotion list and department follow
    /// changes made elsewhere.
    /// </summary>
    private async Task GetPromotions()
    {
        var response = await Mediator.Send(new GetPromotionsRequest());
        Promotions = response.Promotions;
        Scale = response.Scale;

        await InvokeAsync(() => {
            StateHasChanged();
        });
    }

    public async Task GetWeigthData()
    {
        WeightData = _weightService!.WeightData;
        await InvokeAsync(() => {
            StateHasChanged();
        });
    }
    
    public async Task GetNewProductData()
    {
        ProductData = ProductDataService.ProductData;
        await InvokeAsync(() => {
            StateHasChanged();
        });
    }

    /// <summary>Setting MINOZA_PROMOTIONS_URL: where the promotion images are published (the bucket's public URL).</summary>
    private static readonly string PromotionsUrl =
        Environment.GetEnvironmentVariable("MINOZA_PROMOTIONS_URL") is { Length: > 0 } url
            ? (url.EndsWith('/') ? url : url + "/")
            : "https://storage.googleapis.com/example-scale-promotions/";

    /// <summary>
    /// Builds base URL + "minoza/" + department + "/" + file name; for department 4 and file
    /// "a.jpg" that is "&lt;base&gt;minoza/4/a.jpg". The base always ends in a slash because of how
    /// PromotionsUrl is normalized. Any exception yields an empty src.
    /// </summary>
    private string GetImagePath(ScalePromotion promotion)
    {
        try
        {
            return
                $"{PromotionsUrl}minoza/{promotion.DepartmentId}/{promotion.FileName}" ??
                string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Removing handlers that were never added is harmless, so only the weight service, which may
    /// still be null, needs a check.
    /// </summary>
    public void Dispose()
    {
        if (_weightService != null)
        {
            _weightService.OnChange -= _weightChangeAction;
        }

        SettingsChangeService.OnChange -= _settingsChangeAction;

        ProductDataService.OnChange -= _productDataChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // For a ShinkaScaleDefault scale the class becomes "main x600 zoom".
        builder.AddAttribute(1, "class", "main x600 " + GetClass());
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "customer-container");

        if (IsLoading)
        {
            builder.OpenComponent<ScaleLoader>(6);
            builder.CloseComponent();
        }
        else
        {
            // With no department loaded the comparison is false, so the weight and price block is
            // shown.
            var promotionsOnly = Scale?.CustomerScreenType == CustomerScreenType.PromotionsOnly;

            if (!promotionsOnly)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "product-selection");
                builder.AddMarkupContent(10, "<div class=\"logo\"><img src=\"/img/minoza-logo.png\"></div>");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "weight-section");
                builder.AddMarkupContent(14, "<div class=\"label\">Gewicht</div>");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "weight");
                // Three decimals in the current culture, so 0.5 is shown as 0.500 or 0,500.
                builder.AddContent(18, WeightData.Weight.ToString("f3"));
                builder.AddContent(19, " KG");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "price-section");
                builder.AddMarkupContent(24, "<div class=\"label\">€/kg</div>");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "price");
                builder.AddMarkupContent(28, "€ ");
                builder.AddContent(29, ProductData.Price.ToString("f2") ?? "0,00");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "total-section");
                builder.AddMarkupContent(34, "<div class=\"label\">Bedrag</div>");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "total");
                builder.AddMarkupContent(38, "€ ");
                builder.AddContent(39, ProductData.TotalPrice.ToString("f2"));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "product-section");
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "product");
                builder.AddContent(47, ProductData.Product?.Name);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // Exactly one promotion gets a single full-width image; zero or several go into a
            // list, which is empty when there are none.
            if (Promotions.Length == 1)
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "single-reclame");
                // In promotions-only mode the promotion area takes the full height freed by the
                // hidden product block.
                builder.AddAttribute(50, "style", promotionsOnly ? "height: 100%" : "");
                builder.OpenElement(52, "img");
                builder.AddAttribute(53, "src", GetImagePath(Promotions[0]));
                builder.AddAttribute(54, "width", "100%");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "reclame");
                builder.AddAttribute(58, "style", promotionsOnly ? "height: 100%" : "");
                builder.OpenElement(60, "ul");

                foreach (var promotion in Promotions)
                {
                    builder.OpenElement(62, "li");
                    builder.OpenElement(64, "img");
                    builder.AddAttribute(65, "src", GetImagePath(promotion));
                    builder.AddAttribute(66, "width", "100%");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
