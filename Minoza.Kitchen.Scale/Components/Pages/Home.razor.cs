/*
 * Start page of the scale. When the store has no catalog, it shows only a prompt with buttons to
 * settings and to free weighing; otherwise it shows a grid of tiles, each navigating to another
 * page. The tile for what must go shows a badge with the number of open batches whose use-by
 * moment falls before the end of today. That count is taken at initialization and again whenever
 * the store raises Changed, and the subscription made in OnInitialized is removed in Dispose.
 */
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/")]
public class Home : ComponentBase, IDisposable
{
    /// <summary>
    /// Cached badge count; only Count writes it, so rendering never queries the store for it.
    /// </summary>
    private int _dueCount;

    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private SyncService Sync { get; set; } = null!;
    [Inject] private KitchenStore Store { get; set; } = null!;

    /// <summary>
    /// Passing this as the receiver makes the component re-render after the handler, as with any
    /// Blazor event callback; the page string is a path relative to the base URI, such as
    /// instellingen.
    /// </summary>
    private EventCallback<MouseEventArgs> GoTo(string page) =>
        EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo(page));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // HasCatalog is read on every render, so a render triggered through Store.Changed switches
        // from the prompt to the tiles once it turns true.
        if (!Store.HasCatalog)
        {
            // This branch uses sequence numbers 0–13 and the tile grid uses 14–65; keeping the
            // ranges apart lets the diff tell the two layouts apart.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card empty");
            builder.AddMarkupContent(2, "<i class=\"fa fa-link\"></i>\r\n        ");
            builder.AddMarkupContent(3, "<h2>Nog geen producten</h2>\r\n        ");
            builder.AddMarkupContent(4, "<p>Koppel deze weegschaal aan het keukenbeheer om producten en recepten op te halen.</p>\r\n        ");

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "btn primary big");
            builder.AddAttribute(7, "onclick", GoTo("instellingen"));
            builder.AddContent(8, "Naar instellingen");
            builder.CloseElement();

            builder.AddMarkupContent(9, "\r\n        ");

            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", "btn big");
            builder.AddAttribute(12, "onclick", GoTo("wegen"));
            builder.AddMarkupContent(13, "<i class=\"fa fa-scale-balanced\"></i> Vrij wegen");
            builder.CloseElement();

            builder.CloseElement();
            // Early return: neither the tile grid nor the due badge is rendered without a catalog.
            return;
        }

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "tiles");

        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "class", "tile");
        builder.AddAttribute(18, "onclick", GoTo("etiket"));
        builder.AddMarkupContent(19, "<i class=\"icon fa fa-tag\"></i>\r\n        ");
        builder.AddMarkupContent(20, "<div><div class=\"title\">Etiket maken</div>\r\n            <div class=\"sub\">Wegen en etiketteren</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n    ");

        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "class", "tile");
        builder.AddAttribute(24, "onclick", GoTo("recepten"));
        builder.AddMarkupContent(25, "<i class=\"icon fa fa-book-open\"></i>\r\n        ");
        builder.AddMarkupContent(26, "<div><div class=\"title\">Recept bereiden</div>\r\n            <div class=\"sub\">Stap voor stap afwegen</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(27, "\r\n    ");

        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "tile");
        builder.AddAttribute(30, "onclick", GoTo("wegen"));
        builder.AddMarkupContent(31, "<i class=\"icon fa fa-scale-balanced\"></i>\r\n        ");
        builder.AddMarkupContent(32, "<div><div class=\"title\">Vrij wegen</div>\r\n            <div class=\"sub\">Gewoon als keukenweegschaal</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(33, "\r\n    ");

        builder.OpenElement(34, "button");
        builder.AddAttribute(35, "class", "tile");
        builder.AddAttribute(36, "onclick", GoTo("weg"));
        // The badge is left out at zero, so no empty count bubble appears.
        if (_dueCount > 0)
        {
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "badge");
            builder.AddContent(39, _dueCount);
            builder.CloseElement();
        }
        builder.AddMarkupContent(40, "<i class=\"icon fa fa-clock\"></i>\r\n        ");
        builder.AddMarkupContent(41, "<div><div class=\"title\">Wat moet weg?</div>\r\n            <div class=\"sub\">Over datum en vandaag</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(42, "\r\n    ");

        builder.OpenElement(43, "button");
        builder.AddAttribute(44, "class", "tile");
        builder.AddAttribute(45, "onclick", GoTo("voorraad"));
        builder.AddMarkupContent(46, "<i class=\"icon fa fa-boxes-stacked\"></i>\r\n        ");
        builder.AddMarkupContent(47, "<div><div class=\"title\">Voorraad</div>\r\n            <div class=\"sub\">Wat er nog is, per product</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(48, "\r\n    ");

        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "class", "tile");
        builder.AddAttribute(51, "onclick", GoTo("vriezer"));
        builder.AddMarkupContent(52, "<i class=\"icon fa fa-snowflake\"></i>\r\n        ");
        builder.AddMarkupContent(53, "<div><div class=\"title\">Uit de vriezer</div>\r\n            <div class=\"sub\">Ontdooid-etiket printen</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(54, "\r\n    ");

        builder.OpenElement(55, "button");
        builder.AddAttribute(56, "class", "tile");
        builder.AddAttribute(57, "onclick", GoTo("opnieuw"));
        builder.AddMarkupContent(58, "<i class=\"icon fa fa-print\"></i>\r\n        ");
        builder.AddMarkupContent(59, "<div><div class=\"title\">Opnieuw printen</div>\r\n            <div class=\"sub\">Laatste etiketten</div></div>");
        builder.CloseElement();

        builder.AddMarkupContent(60, "\r\n    ");

        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "class", "tile");
        builder.AddAttribute(63, "onclick", GoTo("instellingen"));
        builder.AddMarkupContent(64, "<i class=\"icon fa fa-gear\"></i>\r\n        ");
        builder.AddMarkupContent(65, "<div><div class=\"title\">Instellingen</div>\r\n            <div class=\"sub\">Weegschaal en printer</div></div>");
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Subscribing before the first count means any change raised after this line triggers a
        // recount.
        Store.Changed += OnStoreChanged;
        Count();
    }

    private void Count()
    {
        // Midnight at the start of tomorrow, local time. With the < comparison this includes every
        // UseBy up to the last tick of today: a batch due today at 23:59 counts, one due tomorrow
        // at 00:00 does not, and anything already past its use-by counts as well.
        var endOfToday = DateTime.Today.AddDays(1);
        _dueCount = Store.OpenBatches.Count(b => b.UseBy < endOfToday);
    }

    private void OnStoreChanged()
    {
        // Changed may be raised outside the renderer's synchronization context; InvokeAsync runs
        // both the recount and StateHasChanged on it, which Blazor requires for StateHasChanged.
        InvokeAsync(() => { Count(); StateHasChanged(); });
    }

    /// <summary>
    /// Unsubscribing stops the store from holding this component and calling OnStoreChanged after
    /// the page is gone.
    /// </summary>
    public void Dispose() => Store.Changed -= OnStoreChanged;
}
