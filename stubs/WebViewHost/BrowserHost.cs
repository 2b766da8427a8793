// Stands in for the WebView2 window (Windows only): serves a program's host page and Blazor root component to a browser
// from Kestrel on 127.0.0.1 and carries the page's IPC (window.external.sendMessage/receiveMessage) over a WebSocket.
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

namespace WebViewHost;

public static class BrowserHost
{
    private const string IpcPath = "/_webviewhost/ipc";

    // Put just before the blazor.webview.js script tag: gives it the window.external pair that WebView2 would give.
    private const string BridgeScript = """
        <script>
        (function () {
            var queue = [], listeners = [];
            var socket = new WebSocket((location.protocol === 'https:' ? 'wss://' : 'ws://') + location.host + '/_webviewhost/ipc');
            window.external.sendMessage = function (message) {
                if (socket.readyState === 1) socket.send(message); else if (socket.readyState === 0) queue.push(message);
            };
            window.external.receiveMessage = function (callback) { listeners.push(callback); };
            socket.onopen = function () { while (queue.length) socket.send(queue.shift()); };
            socket.onmessage = function (e) {
                if (e.data.indexOf('__nav:') === 0) { location.href = e.data.substring(6); return; }
                listeners.forEach(function (callback) { callback(e.data); });
            };
        })();
        </script>
        """;

    /// <summary>
    /// Shows <paramref name="rootComponent"/> at <paramref name="selector"/> of <paramref name="hostPage"/> (in the folder
    /// <paramref name="contentRoot"/>, the program's wwwroot) at http://127.0.0.1:<paramref name="port"/>/ until
    /// <paramref name="ct"/> is cancelled or the process is stopped. <paramref name="services"/> must hold what
    /// AddBlazorWebView() registers. <paramref name="extraRoutes"/> may map more endpoints on the same app.
    /// </summary>
    public static async Task RunAsync(IServiceProvider services, string contentRoot, string hostPage, Type rootComponent,
        string selector, int port, Action<WebApplication>? extraRoutes = null, CancellationToken ct = default)
    {
        contentRoot = Path.GetFullPath(contentRoot);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory,
            WebRootPath = contentRoot,
        });
        // blazor.webview.js comes from the WebView package as a static web asset.
        builder.WebHost.UseStaticWebAssets();
        builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));

        var app = builder.Build();
        // The program's wwwroot first, then the static web assets, then this library's copy of them.
        var fileProvider = new CompositeFileProvider(
            new PhysicalFileProvider(contentRoot),
            app.Environment.WebRootFileProvider,
            new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "webviewhost")));
        var manager = new SocketWebViewManager(services, new Uri($"http://127.0.0.1:{port}/"), fileProvider, hostPage);
        await manager.Dispatcher.InvokeAsync(() => manager.AddRootComponentAsync(rootComponent, selector, ParameterView.Empty));

        app.UseWebSockets();
        extraRoutes?.Invoke(app);

        app.Map(IpcPath, async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest || !IsLoopbackOrigin(context.Request.Headers.Origin))
            {
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, app.Lifetime.ApplicationStopping);
            await manager.RunPageAsync(socket, stop.Token);
        });

        app.MapGet("/{**path}", async context =>
        {
            var path = context.Request.Path.Value ?? "/";
            if (!manager.TryGetResponse(path + context.Request.QueryString, !Path.HasExtension(path),
                    out var statusCode, out _, out var content, out var headers))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            await using (content)
            {
                context.Response.StatusCode = statusCode;
                foreach (var (name, value) in headers)
                {
                    if (!string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
                    {
                        context.Response.Headers[name] = value;
                    }
                }

                if (context.Response.ContentType?.StartsWith("text/html", StringComparison.OrdinalIgnoreCase) == true)
                {
                    using var reader = new StreamReader(content);
                    var html = await reader.ReadToEndAsync(context.RequestAborted);
                    await context.Response.WriteAsync(InjectBridge(html), Encoding.UTF8, context.RequestAborted);
                }
                else
                {
                    await content.CopyToAsync(context.Response.Body, context.RequestAborted);
                }
            }
        });

        try
        {
            await app.StartAsync(ct);
            Console.WriteLine($"Open http://127.0.0.1:{port}/ in a browser.");
            await app.WaitForShutdownAsync(ct);
        }
        finally
        {
            await app.DisposeAsync();
            await manager.DisposeAsync();
        }
    }

    private static string InjectBridge(string html)
    {
        var js = html.IndexOf("blazor.webview.js", StringComparison.OrdinalIgnoreCase);
        var at = js < 0 ? -1 : html.LastIndexOf("<script", js, StringComparison.OrdinalIgnoreCase);
        return at < 0 ? html : html.Insert(at, BridgeScript);
    }

    private static bool IsLoopbackOrigin(string? origin)
        => Uri.TryCreate(origin, UriKind.Absolute, out var uri)
           && (uri.IsLoopback || (IPAddress.TryParse(uri.Host, out var address) && IPAddress.IsLoopback(address)));
}
