/*
 * Main borderless, maximized window that hosts the Blazor interface in a WebView2 control. The
 * service container is built only when the form is first shown. OnShown then configures the
 * WebView2 environment and hides the cursor unless the simulator is in use. It mounts the root
 * component and starts weighing, sync and the scale agent, and opens the simulator window when
 * that is enabled. On close it stops weighing and then disposes the container.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Kitchen.Scale.Components;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;

namespace Minoza.Kitchen.Scale;

internal class MainWindow : Form
{
    private static readonly Color SplashColor = Color.FromArgb(0xFA, 0xF6, 0xF1);

    private readonly BlazorWebView _webView;
    /// <summary>
    /// Stays null until OnShown runs; OnFormClosed checks for that before stopping weighing.
    /// </summary>
    private ServiceProvider? _services;

    public MainWindow()
    {
        _webView = new BlazorWebView { Dock = DockStyle.Fill };

        Text = "Noa. keuken";
        // Form, control and WebView2 default background all use one color, so the window shows it
        // until the page renders.
        BackColor = SplashColor;
        _webView.BackColor = SplashColor;
        _webView.WebView.DefaultBackgroundColor = SplashColor;
        Icon = File.Exists(Path.Combine(AppContext.BaseDirectory, "app.ico"))
            ? new Icon(Path.Combine(AppContext.BaseDirectory, "app.ico"))
            : null;
        ClientSize = new Size(1024, 768);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.None;
        WindowState = FormWindowState.Maximized;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);

        _services = AppServices.Build();
        var config = _services.GetRequiredService<AppConfig>();

        // This handler runs before WebView2 is created, so the environment options, user data
        // folder and runtime folder have to be set here to take effect.
        _webView.BlazorWebViewInitializing += (_, args) =>
        {
            args.EnvironmentOptions = new CoreWebView2EnvironmentOptions(
                null,
                null,
                null,
                false)
            {
                AdditionalBrowserArguments = "--disable-pinch --disable-features=OverscrollHistoryNavigation,msExperimentalScrolling,ElasticOverscroll",
            };
            // The browser profile is kept under the app's configured data directory.
            args.UserDataFolder = Path.Combine(config.DataDirectory, "WebView2");

            // Meegeleverde WebView2-runtime als die map er staat. Zo niet,
            // dan valt WebView2 terug op de op het systeem geïnstalleerde runtime.
            var bundledRuntime = Path.Combine(
                "C:\\ScaleApp\\WebView",
                Environment.Is64BitProcess ? "x64" : "x86");
            if (Directory.Exists(bundledRuntime))
            {
                args.BrowserExecutableFolder = bundledRuntime;
            }
        };

        var simulatorEnabled = _services.GetRequiredService<Minoza.Scale.Hardware.ScaleHardwareOptions>().UseSimulator;

        if (!simulatorEnabled)
        {
            // Op een aanraakscherm is geen muiscursor nodig.
            Cursor.Hide();
            // A document-created script runs on every page loaded afterwards, so the no-cursor
            // class is applied again after a reload.
            _webView.BlazorWebViewInitialized += async (_, args) =>
                await args.WebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                    "document.documentElement.classList.add('no-cursor')");
        }

        _webView.HostPage = Path.Combine("wwwroot", "index.html");
        _webView.Services = _services;
        _webView.RootComponents.Add<Routes>("#app");

        Controls.Add(_webView);

        // These are resolved from the same container the web view uses, so they are the singletons
        // registered in AppServices.
        _services.GetRequiredService<WeightServiceFactory>().GetWeightService().StartWeight();
        _services.GetRequiredService<SyncService>().Start();
        _services.GetRequiredService<ScaleAgentService>().Start();

        if (simulatorEnabled)
        {
            var simulator = _services.GetRequiredService<SimulatorWeightService>();
            // Show(this) makes the simulator window owned by the main window.
            new LoadcellSimulatorWindow(simulator).Show(this);
        }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        if (_services is not null)
        {
            // Weighing is stopped before the container is disposed, while the weight service can
            // still be resolved.
            _services.GetRequiredService<WeightServiceFactory>().GetWeightService().StopWeight();
            _services.Dispose();
        }
        base.OnFormClosed(e);
    }
}
