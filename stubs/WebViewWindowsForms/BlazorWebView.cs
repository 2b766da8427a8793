/*
 * Stands in for the WinForms BlazorWebView control of Microsoft.AspNetCore.Components.WebView.WindowsForms (not
 * served). A plain stand-in for a host: it keeps the settings that Minoza.Kitchen.Scale's MainWindow gives it (HostPage, Services,
 * RootComponents, the initializing/initialized events) and holds the WebView2 control of the served
 * Microsoft.Web.WebView2 package, but it does not bridge Blazor into that control (the renderer host is not
 * rebuilt). Off Windows the page is shown by stubs/WebViewHost instead.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

public class BlazorWebView : ContainerControl
{
    public BlazorWebView()
    {
        WebView = new WebView2 { Dock = DockStyle.Fill };
        Controls.Add(WebView);
    }

    /// <summary>The browser control the page would be shown in.</summary>
    public WebView2 WebView { get; }

    /// <summary>Path of the host page, relative to the application folder.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string? HostPage { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IServiceProvider Services { get; set; } = default!;

    public RootComponentsCollection RootComponents { get; } = new();

    public event EventHandler<BlazorWebViewInitializingEventArgs>? BlazorWebViewInitializing;

    public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;
}

public class RootComponent
{
    public RootComponent(string selector, Type componentType, IDictionary<string, object?>? parameters)
    {
        Selector = selector;
        ComponentType = componentType;
        Parameters = parameters;
    }

    public string Selector { get; }
    public Type ComponentType { get; }
    public IDictionary<string, object?>? Parameters { get; }
}

public class RootComponentsCollection : ObservableCollection<RootComponent>
{
    public void Add<TComponent>(string selector, IDictionary<string, object?>? parameters = null)
        where TComponent : IComponent
        => Add(new RootComponent(selector, typeof(TComponent), parameters));
}

public class BlazorWebViewInitializingEventArgs : EventArgs
{
    public string? BrowserExecutableFolder { get; set; }
    public string? UserDataFolder { get; set; }
    public CoreWebView2EnvironmentOptions? EnvironmentOptions { get; set; }
}

public class BlazorWebViewInitializedEventArgs : EventArgs
{
    public WebView2 WebView { get; internal set; } = default!;
}
