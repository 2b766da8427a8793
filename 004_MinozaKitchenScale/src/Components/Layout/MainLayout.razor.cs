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

    private DateTime _now = DateTime.Now;
    private System.Threading.Timer? _clock;

    private bool IsHome => Navigation.ToBaseRelativePath(Navigation.Uri).Length == 0;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "shell");
        __builder.OpenElement(2, "header");
        __builder.AddAttribute(3, "class", "topbar");
        __builder.OpenElement(4, "a");
        __builder.AddAttribute(5, "href", "");
        __builder.AddEventPreventDefaultAttribute(6, "onclick", true);
        __builder.AddAttribute<MouseEventArgs>(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
        __builder.AddMarkupContent(8, "<img class=\"logo\" src=\"img/dormevo-logo.webp\" alt=\"Dormevo.\">");
        __builder.CloseElement();
        if (!IsHome)
        {
            __builder.OpenElement(9, "button");
            __builder.AddAttribute(10, "class", "btn small");
            __builder.AddAttribute<MouseEventArgs>(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoHome));
            __builder.AddMarkupContent(12, "<i class=\"fa fa-house\"></i> Start");
            __builder.CloseElement();
        }
        __builder.AddMarkupContent(13, "<div class=\"spacer\"></div>\r\n\r\n        ");
        __builder.OpenComponent<RemoteSessionBanner>(14);
        __builder.CloseComponent();
        __builder.AddMarkupContent(15, "\r\n\r\n        ");
        __builder.OpenElement(16, "button");
        __builder.AddAttribute(17, "class", "chip " + ((Sync.State == SyncState.Online) ? "" : "warning"));
        __builder.AddAttribute<MouseEventArgs>(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            Navigation.NavigateTo("instellingen");
        }));
        __builder.AddAttribute(19, "title", Sync.LastError);
        switch (Sync.State)
        {
            case SyncState.NotPaired:
                __builder.AddMarkupContent(21, "<i class=\"fa fa-link-slash\"></i> Niet gekoppeld");
                break;
            case SyncState.Online:
                __builder.AddMarkupContent(20, "<i class=\"fa fa-cloud\"></i>");
                break;
            default:
                __builder.AddMarkupContent(22, "<i class=\"fa fa-cloud-arrow-up\"></i> Offline");
                break;
        }
        if (Store.PendingCount > 0)
        {
            __builder.OpenElement(23, "span");
            __builder.AddContent(24, Store.PendingCount);
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(25, "\r\n\r\n        ");
        __builder.OpenElement(26, "button");
        __builder.AddAttribute(27, "class", "chip");
        __builder.AddAttribute<MouseEventArgs>(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChooseEmployee));
        __builder.AddMarkupContent(29, "<i class=\"fa fa-user\"></i> ");
        __builder.AddContent(30, (Session.Employee?.Name) ?? "Wie ben je?");
        __builder.CloseElement();
        __builder.AddMarkupContent(31, "\r\n\r\n        ");
        __builder.OpenElement(32, "div");
        __builder.AddAttribute(33, "class", "clock");
        __builder.AddContent(34, _now.ToString("HH:mm"));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(35, "\r\n\r\n    ");
        __builder.OpenElement(36, "main");
        __builder.AddAttribute(37, "class", "page");
        __builder.AddContent(38, Body);
        __builder.CloseElement();
        __builder.CloseElement();
        if (Toast.Message != null)
        {
            __builder.OpenElement(39, "div");
            __builder.AddAttribute(40, "class", "toast " + Toast.Kind.ToString().ToLowerInvariant());
            __builder.AddAttribute<MouseEventArgs>(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toast.Hide));
            __builder.OpenElement(42, "i");
            __builder.AddAttribute(43, "class", "fa " + ((Toast.Kind == ToastKind.Error) ? "fa-circle-exclamation" : "fa-circle-check"));
            __builder.CloseElement();
            __builder.AddMarkupContent(44, "\r\n        ");
            __builder.AddContent(45, Toast.Message);
            __builder.CloseElement();
        }
        __builder.OpenComponent<LabelPreviewHost>(46);
        __builder.CloseComponent();
        __builder.AddMarkupContent(47, "\r\n\r\n");
        __builder.AddMarkupContent(48, "<div id=\"blazor-error-ui\" class=\"blazor-error\">\r\n    Er ging iets mis. <a href class=\"reload\">Opnieuw laden</a></div>");
    }

    protected override void OnInitialized()
    {
        Session.Changed += Refresh;
        Sync.Changed += Refresh;
        Store.Changed += Refresh;
        Toast.Changed += Refresh;
        Navigation.LocationChanged += OnLocationChanged;
        _clock = new System.Threading.Timer(delegate
        {
            _now = DateTime.Now;
            Refresh();
        }, null, TimeSpan.FromSeconds(10.0), TimeSpan.FromSeconds(10.0));
    }

    private void Refresh()
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        Session.Touch();
        Refresh();
    }

    private void GoHome()
    {
        Navigation.NavigateTo("");
    }

    private void ChooseEmployee()
    {
        string value = Navigation.ToBaseRelativePath(Navigation.Uri);
        Navigation.NavigateTo("medewerker?terug=" + Uri.EscapeDataString(value));
    }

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
