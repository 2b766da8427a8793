/*
 * Touch-screen product picker that loads all products once through the mediator and filters them
 * in memory as the user types on an on-screen keyboard. Each key press or backspace edits
 * SearchString and reruns OnSearch, which resets to page 1 through HandleChangePage.
 * HandleChangePage slices SearchItems into PagedItems, recomputes PagesCount and re-renders.
 * Choosing a result raises OnSelectedProduct with that product, while the close button raises it
 * with no product. The markup is emitted by hand in BuildRenderTree.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Scale.Shared.Components.Shared;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class OrderProductSearch : ComponentBase
{
    /// <summary>
    /// Results per page; HandleChangePage uses it for both the slice offset and the page count.
    /// </summary>
    private const int PageSize = 6;
    /// <summary>
    /// Added as a valueless attribute on every element and inside each markup string, so styles
    /// keyed to this attribute apply to the component's markup.
    /// </summary>
    private const string ScopeId = "b-9lziu9fl7c";

    [Inject]
    private IMediator Mediator { get; set; }

    /// <summary>
    /// Chooses the price each result shows: ConsumentPrijs when true, HorecaPrijs otherwise.
    /// </summary>
    [Parameter]
    public bool IsConsumer { get; set; }

    /// <summary>
    /// Raised with the chosen product, or with default null when the close button is pressed, so
    /// handlers must accept null.
    /// </summary>
    [Parameter]
    public EventCallback<Product> OnSelectedProduct { get; set; }

    /// <summary>
    /// Null until the first search; readers treat null as one page.
    /// </summary>
    private int? PagesCount { get; set; }

    /// <summary>
    /// Full list loaded once on initialisation; searches read it but never change it.
    /// </summary>
    public List<Product> Products { get; set; } = new();
    /// <summary>
    /// Matches for the current SearchString. It stays empty, and the grid stays blank, until the
    /// first key press, because initialisation runs no search.
    /// </summary>
    public List<Product> SearchItems { get; set; } = new();
    public IEnumerable<Product> PagedItems { get; set; } = new List<Product>();
    /// <summary>
    /// 1-based current page.
    /// </summary>
    private int PageNumber = 1;

    public string SearchString { get; set; } = "";
    /// <summary>
    /// Text the space key appends; it only affects the name match, since the PLU match trims it
    /// away.
    /// </summary>
    public string Space { get; set; } = " ";

    /// <summary>
    /// Rows of key captions appended verbatim. Letters are upper case to match the upper-cased
    /// product names in OnSearch.
    /// </summary>
    private readonly List<List<string>> Keyboard = new()
    {
        new List<string> {"1", "2", "3", "4", "5", "6", "7", "8", "9", "0"},
        new List<string> {"Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P"},
        new List<string> {"A", "S", "D", "F", "G", "H", "J", "K", "L"},
        new List<string> {"Z", "X", "C", "V", "B", "N", "M"},
    };

    protected override async Task OnInitializedAsync()
    {
        var response = await Mediator.Send(new GetProducts());
        Products = response.Products;
    }

    private void OnSearch()
    {
        // Matches when the upper-cased name contains the text as typed, spaces included, or the
        // PLU number starts with the trimmed text. For example, "12" matches PLU 123 and any name
        // containing "12". Null names and numbers become empty strings, and an empty search
        // matches every product.
        SearchItems = Products
            .Where(i => (i.Naam ?? "").ToUpper().Contains(SearchString) || (i.StoreWorldNumber?.ToString() ?? "").StartsWith(SearchString.Trim()))
            .ToList()
        ;

        // Always returns to page 1 without a key beep; page 1 passes the range check because
        // PagesCount is never below 1.
        HandleChangePage(1, false);
    }

    private void OnKeyClick(string key)
    {
        BeepService.KeyBeep();
        SearchString += key;

        OnSearch();
    }

    private void OnBackspace()
    {
        BeepService.KeyBeep();

        // Guards Remove, which would throw for index -1 on an empty string; the search still
        // reruns.
        if (SearchString.Length > 0)
        {
            SearchString = SearchString.Remove(SearchString.Length - 1);
        }

        OnSearch();
    }

    private async Task CloseModal()
    {
        // No argument, so the callback receives default(Product), null, which signals closing
        // without a choice.
        await OnSelectedProduct.InvokeAsync();
    }

    private async Task SelectProduct(Product product)
    {
        await OnSelectedProduct.InvokeAsync(product);
        // Sounds only after the parent's handler has finished.
        BeepService.KeyBeep();
    }

    private void HandleChangePage(int p, bool useBeep = true)
    {
        // Checked against the page count of the last slice. Out-of-range requests, such as up on
        // page 1, only sound the error beep and leave the page unchanged.
        if (p < 1 || p > (PagesCount ?? 1))
        {
            BeepService.ErrorBeep();
            return;
        }

        if (useBeep)
        {
            BeepService.KeyBeep();
        }

        PageNumber = p;
        // For example, with 14 matches, page 3 skips 12 and takes 6, giving the last 2 items.
        PagedItems = SearchItems.Skip((PageNumber - 1) * PageSize).Take(PageSize).ToArray();
        // Ceiling division: (14 + 5) / 6 = 3. With no matches, Max keeps it at 1, so the pager
        // reads 1/1.
        PagesCount = Math.Max(1, (SearchItems.Count + PageSize - 1) / PageSize);

        StateHasChanged();
    }

    /// <summary>
    /// Each sequence number is fixed to its place in the code and repeats across loop iterations,
    /// which Blazor's diffing relies on. Keep numbers unique per code position and stable when
    /// editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sl-search");
        builder.AddAttribute(2, ScopeId);

        // Search bar and close button
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "search-top");
        builder.AddAttribute(5, ScopeId);

        builder.OpenElement(6, "div");
        // The empty class styles the placeholder state and is dropped once text is typed.
        builder.AddAttribute(7, "class", "search-bar " + (string.IsNullOrEmpty(SearchString) ? "empty" : ""));
        builder.AddAttribute(8, ScopeId);
        builder.AddMarkupContent(9, $"<i class=\"fa fa-magnifying-glass\" {ScopeId}></i>");
        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "class", "text");
        builder.AddAttribute(12, ScopeId);
        builder.AddContent(13, string.IsNullOrEmpty(SearchString) ? "Typ een naam of PLU-nummer" : SearchString);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(SearchString))
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "count");
            builder.AddAttribute(16, ScopeId);
            // Counts all matches, not just the current page.
            builder.AddContent(17, SearchItems.Count);
            builder.AddContent(18, " gevonden");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "class", "touch-btn close-btn");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
        builder.AddAttribute(22, ScopeId);
        builder.AddMarkupContent(23, $"<i class=\"fa fa-times\" {ScopeId}></i>");
        builder.AddMarkupContent(24, $"<span {ScopeId}>Sluiten</span>");
        builder.CloseElement();
        builder.CloseElement();

        // Results and pager
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "results");
        builder.AddAttribute(27, ScopeId);

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "result-grid");
        builder.AddAttribute(30, ScopeId);
        // Each foreach iteration has its own item variable, so every click lambda selects the
        // product it was rendered for.
        foreach (var item in PagedItems)
        {
            builder.OpenComponent<TouchElement>(31);
            builder.AddAttribute(32, "Class", "result");
            builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create(this, () => SelectProduct(item)));
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(35, "div");
                content.AddAttribute(36, "class", "name");
                content.AddAttribute(37, ScopeId);
                content.AddContent(38, item.Naam);
                content.CloseElement();

                content.OpenElement(39, "div");
                content.AddAttribute(40, "class", "meta");
                content.AddAttribute(41, ScopeId);
                content.OpenElement(42, "span");
                content.AddAttribute(43, "class", "group");
                content.AddAttribute(44, ScopeId);
                // Shows the first group's name, or nothing when the collection, its first entry or
                // the group is null or missing.
                content.AddContent(45, item.ProductGroepen?.FirstOrDefault()?.Productgroep?.Naam ?? "");
                content.CloseElement();
                content.OpenElement(46, "span");
                content.AddAttribute(47, "class", "price");
                content.AddAttribute(48, ScopeId);
                // Currency with two decimals in the current culture.
                content.AddContent(49, (IsConsumer ? item.ConsumentPrijs : item.HorecaPrijs).ToString("c2"));
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        // Hidden while the search text is empty, so the initial state shows a blank grid rather
        // than this message.
        if (!string.IsNullOrEmpty(SearchString) && SearchItems.Count == 0)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "nothing");
            builder.AddAttribute(52, ScopeId);
            builder.AddContent(53, "Geen product gevonden met \"");
            builder.AddContent(54, SearchString);
            builder.AddContent(55, "\"");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "pager");
        builder.AddAttribute(58, ScopeId);
        builder.OpenElement(59, "button");
        // The disabled class only styles the button; clicks still reach HandleChangePage, which
        // rejects them with the error beep.
        builder.AddAttribute(60, "class", "page-btn " + (PageNumber > 1 ? "" : "disabled"));
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleChangePage(PageNumber - 1, true)));
        builder.AddAttribute(62, ScopeId);
        builder.AddMarkupContent(63, $"<i class=\"fa fa-chevron-up\" {ScopeId}></i>");
        builder.CloseElement();

        builder.OpenElement(64, "span");
        builder.AddAttribute(65, "class", "page-text");
        builder.AddAttribute(66, ScopeId);
        builder.AddContent(67, PageNumber);
        builder.AddContent(68, "/");
        // Shown as 1 while PagesCount is still null before the first search.
        builder.AddContent(69, PagesCount.GetValueOrDefault(1));
        builder.CloseElement();

        builder.OpenElement(70, "button");
        builder.AddAttribute(71, "class", "page-btn " + (PageNumber < PagesCount.GetValueOrDefault(1) ? "" : "disabled"));
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleChangePage(PageNumber + 1, true)));
        builder.AddAttribute(73, ScopeId);
        builder.AddMarkupContent(74, $"<i class=\"fa fa-chevron-down\" {ScopeId}></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // On-screen keyboard
        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "keyboard");
        builder.AddAttribute(77, ScopeId);
        foreach (var row in Keyboard)
        {
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "keyboard-row");
            builder.AddAttribute(80, ScopeId);
            foreach (var key in row)
            {
                builder.OpenComponent<TouchElement>(81);
                builder.AddAttribute(82, "Class", "key");
                // key is per iteration, so each button appends its own caption.
                builder.AddAttribute(83, "OnClick", EventCallback.Factory.Create(this, () => OnKeyClick(key)));
                builder.AddAttribute(84, "ChildContent", (RenderFragment)(content => content.AddContent(85, key)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "keyboard-row");
        builder.AddAttribute(88, ScopeId);
        builder.OpenComponent<TouchElement>(89);
        builder.AddAttribute(90, "Class", "key space");
        // Appends Space, a single blank, through the same path as the letter keys.
        builder.AddAttribute(91, "OnClick", EventCallback.Factory.Create(this, () => OnKeyClick(Space)));
        builder.AddAttribute(92, "ChildContent", (RenderFragment)(content => content.AddContent(93, "spatie")));
        builder.CloseComponent();
        builder.OpenComponent<TouchElement>(94);
        builder.AddAttribute(95, "Class", "key action");
        // Backspace shares the key styling but removes one character instead of appending.
        builder.AddAttribute(96, "OnClick", EventCallback.Factory.Create(this, OnBackspace));
        builder.AddAttribute(97, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(98, $"<i class=\"fa fa-delete-left\" {ScopeId}></i>")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
