/*
 * Routed labeling screen that loads product groups and products through a mediator request, shows
 * them as paged touch-button grids, and passes the chosen product to a weight selection child.
 * Initialization sizes the pages from the device settings, loads the data, fills the first group
 * and product pages, then subscribes to settings changes so the same data can be reloaded later.
 * Dispose removes that subscription. Paging state lives in fields that the two page handlers
 * update and the hand-written render tree reads. Each handler recomputes its page count after
 * slicing.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.KeyBoard;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Scale.Shared.Components.Labeling;

[Route("/")]
[Route("/labeling")]
public class Selection : ComponentBase, IDisposable
{
    /// <summary>
    /// True until the first load completes. While it is set, BuildRenderTree emits nothing, so
    /// renders during the awaited mediator call never read the still-null lists.
    /// </summary>
    private bool IsLoading;
    [CascadingParameter] public IModalService Modal { get; set; }
    [CascadingParameter] public DeviceSettings DeviceSettings { get; set; }

    /// <summary>
    /// Product slots per page, not counting the search button or feed button. The default of 19
    /// plus search gives 20 cells. On Edge the size is 29, giving 30 cells. When the feed button is
    /// shown the size drops by one, so the cell count stays the same, e.g. 18 + feed + search = 20.
    /// </summary>
    private int productPageSize = 19;
    private int productPageNumber = 1;
    public int ProductPages { get; set; } = 1;
    public ProductGroup[] PagedGroups { get; set; } = Array.Empty<ProductGroup>();
    /// <summary>
    /// Group buttons per page, raised to 6 on Edge. The render loop always emits this many cells.
    /// </summary>
    private int groupPageSize = 4;

    public List<Product> Products { get; set; }
    public List<ProductGroup> Groups { get; set; }

    private int groupPageNumber = 1;
    /// <summary>
    /// Null until the first HandleGroupChangePage call. Comparing an int with a null int? yields
    /// false, so that first call with page 1 passes the range check.
    /// </summary>
    public int? GroupPages { get; set; }

    public Product SelectedProduct { get; set; }
    public ProductGroup SelectedGroup { get; set; }
    
    private Action _settingsChangeAction;

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;

        if (DeviceSettings.ScaleType == ScaleType.Edge)
        {
            productPageSize = 29;
            groupPageSize = 6;
        }

        if (DeviceSettings.ShowFeedBtn)
            productPageSize--;

        var productData = await Mediator.Send(new GetProducts());

        Groups = productData.Groups;
        Products = productData.Products;
        // Null when no groups were loaded; PagedProducts then stays empty.
        SelectedGroup = Groups.FirstOrDefault();

        // isInit suppresses the key beep. Page 1 passes both range checks, as ProductPages starts
        // at 1 and GroupPages is null.
        HandleProductChangePage(1, true);
        HandleGroupChangePage(1, true);

        IsLoading = false;

        // The handlers' own StateHasChanged calls ran while IsLoading was still true and rendered
        // nothing, so another render is requested to show the loaded content.
        StateHasChanged();

        // Kept in a field so Dispose can remove the same delegate instance. InvokeAsync runs the
        // reload on the component's dispatcher whichever thread raises the event.
        _settingsChangeAction = async () =>
        {
            await InvokeAsync(() => UpdateProducts());
        };

        // Subscribed only after the initial load has finished.
        SettingsChangeService.OnChange += _settingsChangeAction;
    }


    [Inject] private IPrinterService PrinterService { get; set; }
    [Inject] private SettingsChangeService SettingsChangeService { get; set; }
    [Inject] private IMediator Mediator { get; set; }


    /// <summary>
    /// Reloads both lists and re-slices both pagers at their current pages. Runs on every settings
    /// change and is also handed to WeightSelection as a callback.
    /// </summary>
    private async Task UpdateProducts()
    {
        var productData = await Mediator.Send(new GetProducts());

        Groups = productData.Groups;
        Products = productData.Products;
        // The group shown before the sync, else the first one (there were none before a first sync); with
        // another group the first pages are shown, as the old ones may lie past the new groups' end.
        var previousGroup = SelectedGroup;
        SelectedGroup = Groups.FirstOrDefault(i => i.Id == SelectedGroup?.Id) ?? Groups.FirstOrDefault();
        if (SelectedGroup?.Id != previousGroup?.Id)
        {
            groupPageNumber = 1;
            productPageNumber = 1;
        }

        // isInit keeps this refresh silent.
        HandleGroupChangePage(groupPageNumber, true);
        HandleProductChangePage(productPageNumber, true);
    }

    private async Task ShowSearchModal()
    {
        BeepService.KeyBeep();

        // The search dialog has no header and ignores background clicks, so it closes only through
        // its own result.
        var modal = Modal.Show<Search>(null, new ModalOptions
        {
            DisableBackgroundCancel = true,
            HideHeader = true,
            Class = "search-modal",
            Position = ModalPosition.TopCenter
        });

        var modalRes = await modal.Result;

        if (!modalRes.Cancelled)
        {
            // Data that is not a Product sets the selection to null. Group and page are left
            // unchanged, so the found product is highlighted only if it lies on the current page.
            SelectedProduct = modalRes.Data as Product;
        }
    }


    private void SelectGroup(ProductGroup group)
    {
        SelectedGroup = group;
        // A newly chosen group always starts at product page 1, with a key beep. Page 1 always
        // passes the range check because ProductPages is never below 1. The group pager is not
        // touched.
        HandleProductChangePage(1, false);
    }

    private void SelectProduct(Product product)
    {
        BeepService.KeyBeep();

        SelectedProduct = product;
    }


    /// <summary>
    /// Validates the page, stores it, and slices the selected group's products without a parent
    /// product id, sorted by name. Then it recomputes ProductPages. An out-of-range request, such
    /// as the left arrow on page 1, only sounds an error beep and changes nothing.
    /// </summary>
    private void HandleProductChangePage(int page, bool isInit = false)
    {
        // The check uses the page count from the previous slicing; the new count is computed
        // further down.
        if (page < 1 || page > ProductPages)
        {
            BeepService.ErrorBeep();
            return;
        }

        if (!isInit)
            BeepService.KeyBeep();

        productPageNumber = page;

        // With no group selected, PagedProducts keeps its previous contents.
        if (SelectedGroup != null)
        {
            PagedProducts = Products.OrderBy(i => i.Name)
                .Where(i => !i.ParentProductId.HasValue && i.ProductGroupId == SelectedGroup.Id)
                .Skip((productPageNumber - 1) * productPageSize)
                .Take(productPageSize)
                .ToArray();
            var productCount = Products.Count(i => !i.ParentProductId.HasValue && i.ProductGroupId == SelectedGroup.Id);

            // Ceiling division with a floor of one page. 40 products at 19 per page gives (40 +
            // 18) / 19 = 3 pages. Zero products gives 0, which is raised to 1 so the pager shows 1
            // / 1.
            ProductPages = Math.Max(1, (productCount + productPageSize - 1) / productPageSize);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Same pattern for groups, which are paged in their loaded order without filtering.
    /// </summary>
    private void HandleGroupChangePage(int page, bool isInit = false)
    {
        if (page < 1 || page > GroupPages)
        {
            BeepService.ErrorBeep();
            return;
        }

        if (!isInit)
            BeepService.KeyBeep();

        groupPageNumber = page;

        PagedGroups = Groups.Skip((groupPageNumber - 1) * groupPageSize)
            .Take(groupPageSize)
            .ToArray();

        // For example, 9 groups at 4 per page gives (9 + 3) / 4 = 3 pages.
        GroupPages = Math.Max(1, (Groups.Count + groupPageSize - 1) / groupPageSize);

        StateHasChanged();
    }

    public Product[] PagedProducts { get; set; } = Array.Empty<Product>();

    public void Dispose()
    {
        // Without this, the service's event would keep calling into this component after it is
        // gone.
        SettingsChangeService.OnChange -= _settingsChangeAction;
    }

    private void Feed()
    {
        BeepService.KeyBeep();

        PrinterService.FeedLabel();

    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is rendered until OnInitializedAsync has loaded data.
        if (IsLoading)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "keyboard-container");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "group-selector");

        builder.OpenElement(4, "div");
        // The disabled class is only styling. The click still fires, and the page handler rejects
        // the out-of-range page with an error beep.
        builder.AddAttribute(5, "class", "group-page-selector " + (groupPageNumber > 1 ? "" : "disabled"));
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleGroupChangePage(groupPageNumber - 1)));
        builder.AddMarkupContent(7, "<i class=\"fa fa-chevron-left\"></i>");
        builder.CloseElement();

        // Always emits groupPageSize cells, padding a short last page with unused placeholders so
        // the row keeps its layout. Sequence numbers stay constant inside the loop, as the render
        // tree builder requires.
        for (var i = 0; i < groupPageSize; i++)
        {
            if (i >= PagedGroups.Length)
            {
                builder.AddMarkupContent(8, "<div class=\"group-item unused\"></div>");
                continue;
            }

            var group = PagedGroups[i];
            builder.OpenComponent<TouchButton>(9);
            // Reference comparison works because SelectedGroup is always an element of the current
            // Groups list, including after a reload.
            builder.AddAttribute(10, "Class", "group-item " + (ReferenceEquals(group, SelectedGroup) ? "selected" : ""));
            builder.AddAttribute(11, "OnClick", EventCallback.Factory.Create(this, () => SelectGroup(group)));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(13, "div");
                content.AddAttribute(14, "class", "name");
                content.AddContent(15, PriceUtils.ToTitleCase(group.Name));
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "group-page-selector " + (groupPageNumber < GroupPages ? "" : "disabled"));
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleGroupChangePage(groupPageNumber + 1)));
        builder.AddMarkupContent(19, "<i class=\"fa fa-chevron-right\"></i>");
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "product-board");

        for (var i = 0; i < productPageSize; i++)
        {
            if (i >= PagedProducts.Length)
            {
                builder.AddMarkupContent(22, "<div class=\"product-item unused\"></div>");
                continue;
            }

            var product = PagedProducts[i];
            builder.OpenComponent<TouchButton>(23);
            // Products are matched by Id rather than by reference, so a product picked in search
            // or before a reload still shows as selected.
            builder.AddAttribute(24, "Class", "product-item " + (product.Id == SelectedProduct?.Id ? "selected" : ""));
            builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, () => SelectProduct(product)));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(27, "div");
                content.AddAttribute(28, "class", "name");
                content.AddContent(29, PriceUtils.ToTitleCase(product.Name));
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        // This cell takes the product slot removed in OnInitializedAsync.
        if (DeviceSettings.ShowFeedBtn)
        {
            builder.OpenComponent<TouchButton>(30);
            builder.AddAttribute(31, "Class", "product-item feed");
            builder.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, Feed));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(34, "<i class=\"fa fa-receipt\"></i>");
                content.AddMarkupContent(35, "<span class=\"label\">Doorvoer</span>");
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<TouchButton>(36);
        builder.AddAttribute(37, "Class", "product-item search");
        builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create(this, ShowSearchModal));
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(40, "<i class=\"fa fa-search\"></i>");
            content.AddMarkupContent(41, "<span class=\"label\">Zoeken</span>");
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "product-pager");

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "page-btn " + (productPageNumber > 1 ? "" : "disabled"));
        builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(productPageNumber - 1)));
        builder.AddMarkupContent(47, "<i class=\"fa fa-chevron-left\"></i>");
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "page-description");

        // Dots appear only for 8 pages or fewer. With more pages the range is empty and only the
        // count text remains; for example, 12 pages shows just 3 / 12.
        var dotCount = ProductPages <= 8 ? ProductPages : 0;
        foreach (var page in Enumerable.Range(1, dotCount))
        {
            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "dot " + (page == productPageNumber ? "active" : ""));
            builder.CloseElement();
        }

        builder.OpenElement(52, "span");
        builder.AddAttribute(53, "class", "page-count");
        builder.AddContent(54, productPageNumber);
        builder.AddContent(55, " / ");
        builder.AddContent(56, ProductPages);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "page-btn " + (productPageNumber < ProductPages ? "" : "disabled"));
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleProductChangePage(productPageNumber + 1)));
        builder.AddMarkupContent(60, "<i class=\"fa fa-chevron-right\"></i>");
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "weigth-container");
        builder.OpenComponent<WeightSelection>(63);
        // The child gets the current selection and can call UpdateProducts to reload the lists.
        builder.AddAttribute(64, "SelectedProduct", SelectedProduct);
        builder.AddAttribute(65, "UpdateProducts", EventCallback.Factory.Create(this, UpdateProducts));
        builder.CloseComponent();
        builder.CloseElement();
    }

}
