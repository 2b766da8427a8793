/*
 * Lays out every page: a top bar with the logo, a start button, the sync chip, the employee chip
 * and a clock, then the page body, an optional toast and an error block. OnInitialized subscribes
 * to the Changed events of the session, sync, store and toast services and to navigation. It also
 * starts a ten-second clock timer. Each of these only asks for a re-render through Refresh.
 * Dispose undoes the same subscriptions and stops the timer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Layout;

public class MainLayout : LayoutComponentBase, IDisposable
{
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private ToastService Toast { get; set; } = null!;
    [Inject] private KitchenStore Store { get; set; } = null!;
    [Inject] private SyncService Sync { get; set; } = null!;
    [Inject] private KitchenSession Session { get; set; } = null!;

    /// <summary>
    /// Set at construction so the first render already shows a time. After that only the timer
    /// moves it, so the clock can lag the real minute by up to ten seconds.
    /// </summary>
    private DateTime _now = DateTime.Now;
    private System.Threading.Timer? _clock;

    /// <summary>
    /// The base-relative path is empty only on the root page. There the start button is left out.
    /// </summary>
    private bool IsHome => Navigation.ToBaseRelativePath(Navigation.Uri).Length == 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "shell");
        builder.OpenElement(2, "header");
        builder.AddAttribute(3, "class", "topbar");
        builder.OpenElement(4, "a");
        builder.AddAttribute(5, "href", "");
        // Stops the browser from following the empty href, so the click is handled only by GoHome
        // through the NavigationManager.
        builder.AddEventPreventDefaultAttribute(6, "onclick", true);
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
        builder.AddMarkupContent(8, "<img class=\"logo\" src=\"img/dormevo-logo.webp\" alt=\"Dormevo.\">");
        builder.CloseElement();
        if (!IsHome)
        {
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn small");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
            builder.AddMarkupContent(12, "<i class=\"fa fa-house\"></i> Start");
            builder.CloseElement();
        }
        builder.AddMarkupContent(13, "<div class=\"spacer\"></div>\r\n\r\n        ");
        builder.OpenComponent<RemoteSessionBanner>(14);
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n\r\n        ");
        builder.OpenElement(16, "button");
        // Anything other than Online, including NotPaired, gets the warning style.
        builder.AddAttribute(17, "class", "chip " + (Sync.State == SyncState.Online ? "" : "warning"));
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            Navigation.NavigateTo("instellingen");
        }));
        // The last sync error shows as the chip's tooltip.
        builder.AddAttribute(19, "title", Sync.LastError);
        // Only one branch renders, and each uses its own sequence number so the diff can tell the
        // three variants apart.
        switch (Sync.State)
        {
            case SyncState.NotPaired:
                builder.AddMarkupContent(21, "<i class=\"fa fa-link-slash\"></i> Niet gekoppeld");
                break;
            case SyncState.Online:
                builder.AddMarkupContent(20, "<i class=\"fa fa-cloud\"></i>");
                break;
            default:
                builder.AddMarkupContent(22, "<i class=\"fa fa-cloud-arrow-up\"></i> Offline");
                break;
        }
        // The count badge appears only while the store reports pending items.
        if (Store.PendingCount > 0)
        {
            builder.OpenElement(23, "span");
            builder.AddContent(24, Store.PendingCount);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(25, "\r\n\r\n        ");
        builder.OpenElement(26, "button");
        builder.AddAttribute(27, "class", "chip");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseEmployee));
        builder.AddMarkupContent(29, "<i class=\"fa fa-user\"></i> ");
        builder.AddContent(30, Session.Employee?.Name ?? "Wie ben je?");
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n\r\n        ");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "clock");
        builder.AddContent(34, _now.ToString("HH:mm"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n\r\n    ");
        builder.OpenElement(36, "main");
        builder.AddAttribute(37, "class", "page");
        builder.AddContent(38, Body);
        builder.CloseElement();
        builder.CloseElement();
        // The toast renders only while it has a message, and clicking it hides it. The class comes
        // from the kind in lower case, e.g. ToastKind.Error gives "toast error".
        if (Toast.Message != null)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "toast " + Toast.Kind.ToString().ToLowerInvariant());
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toast.Hide));
            builder.OpenElement(42, "i");
            builder.AddAttribute(43, "class", "fa " + (Toast.Kind == ToastKind.Error ? "fa-circle-exclamation" : "fa-circle-check"));
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n        ");
            builder.AddContent(45, Toast.Message);
            builder.CloseElement();
        }
        builder.OpenComponent<LabelPreviewHost>(46);
        builder.CloseComponent();
        builder.AddMarkupContent(47, "\r\n\r\n");
        // Blazor shows the element with this id when an unhandled error occurs.
        builder.AddMarkupContent(48, "<div id=\"blazor-error-ui\" class=\"blazor-error\">\r\n    Er ging iets mis. <a href class=\"reload\">Opnieuw laden</a></div>");
    }

    /// <summary>
    /// Every subscription here has its matching removal in Dispose.
    /// </summary>
    protected override void OnInitialized()
    {
        Session.Changed += Refresh;
        Sync.Changed += Refresh;
        Store.Changed += Refresh;
        Toast.Changed += Refresh;
        Navigation.LocationChanged += OnLocationChanged;
        // The callback runs on a thread-pool thread. Its first tick is ten seconds after start,
        // and then it ticks every ten seconds.
        _clock = new System.Threading.Timer(_ =>
        {
            _now = DateTime.Now;
            Refresh();
        }, null, TimeSpan.FromSeconds(10.0), TimeSpan.FromSeconds(10.0));
    }

    /// <summary>
    /// Events and the timer can fire off the renderer's thread, so StateHasChanged is dispatched
    /// through InvokeAsync.
    /// </summary>
    private void Refresh()
    {
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each navigation calls Session.Touch and re-renders, which also shows or hides the start
    /// button.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        Session.Touch();
        Refresh();
    }

    private void GoHome()
    {
        Navigation.NavigateTo("");
    }

    /// <summary>
    /// Sends the current page along in the escaped "terug" query value, e.g. from "a/b" it goes to
    /// "medewerker?terug=a%2Fb".
    /// </summary>
    private void ChooseEmployee()
    {
        Navigation.NavigateTo("medewerker?terug=" + Uri.EscapeDataString(Navigation.ToBaseRelativePath(Navigation.Uri)));
    }

    /// <summary>
    /// Without the removals, the services would keep calling Refresh on a disposed layout.
    /// Disposing the timer stops its ticks.
    /// </summary>
    public void Dispose()
    {
        Session.Changed -= Refresh;
        Sync.Changed -= Refresh;
        Store.Changed -= Refresh;
        Toast.Changed -= Refresh;
        Navigation.LocationChanged -= OnLocationChanged;
        _clock?.Dispose();
    }
}
