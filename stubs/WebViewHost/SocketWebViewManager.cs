// Stands in for the WebView2 window (Windows only): a WebViewManager whose "web view" is a browser page
// connected over a WebSocket. One page at a time: a newly connected page replaces the old one.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.FileProviders;

namespace WebViewHost;

internal sealed class SocketWebViewManager : WebViewManager
{
    private readonly Uri _baseUri;
    private readonly object _gate = new();
    private PageSocket? _page;

    public SocketWebViewManager(IServiceProvider services, Uri baseUri, IFileProvider fileProvider, string hostPage)
        : base(services, Dispatcher.CreateDefault(), baseUri, fileProvider, new JSComponentConfigurationStore(), hostPage)
    {
        _baseUri = baseUri;
    }

    public bool TryGetResponse(string path, bool allowFallbackOnHostPage, out int statusCode, out string statusMessage,
        out Stream content, out IDictionary<string, string> headers)
        => TryGetResponseContent(new Uri(_baseUri, path.TrimStart('/')).ToString(), allowFallbackOnHostPage,
            out statusCode, out statusMessage, out content, out headers);

    // Runs the page's side of the IPC until its socket closes or another page takes over.
    public async Task RunPageAsync(WebSocket socket, CancellationToken ct)
    {
        var page = new PageSocket(socket);
        PageSocket? old;
        lock (_gate)
        {
            old = _page;
            _page = page;
        }
        old?.Close();

        var sender = page.SendLoopAsync(ct);
        try
        {
            var buffer = new byte[16 * 1024];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open && !ct.IsCancellationRequested)
            {
                var result = await socket.ReceiveAsync(buffer, ct);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                {
                    continue;
                }
                var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                message.SetLength(0);
                if (!ReferenceEquals(_page, page))
                {
                    break;
                }
                // In order, one at a time, none dropped.
                await Dispatcher.InvokeAsync(() => MessageReceived(_baseUri, text));
            }
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
        }
        finally
        {
            lock (_gate)
            {
                if (ReferenceEquals(_page, page))
                {
                    _page = null;
                }
            }
            page.Close();
            await sender;
        }
    }

    protected override void NavigateCore(Uri absoluteUri)
        => _page?.Post("__nav:" + absoluteUri);

    protected override void SendMessage(string message)
        => _page?.Post(message);

    // One socket with its own outgoing queue, so frames are sent one after another in order.
    private sealed class PageSocket(WebSocket socket)
    {
        private readonly Channel<string> _outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

        public void Post(string message) => _outgoing.Writer.TryWrite(message);

        public void Close() => _outgoing.Writer.TryComplete();

        public async Task SendLoopAsync(CancellationToken ct)
        {
            try
            {
                await foreach (var message in _outgoing.Reader.ReadAllAsync(ct))
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, ct);
                }
                if (socket.State == WebSocketState.Open)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, ct);
                }
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
            }
        }
    }
}
