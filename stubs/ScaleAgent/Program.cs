// Stands in for the local agent service (a Windows service in session 0): the other end of the scale app's
// AgentConnection. It listens on the same loopback channel (127.0.0.1, port MINOZA_AGENT_PORT), prints every line
// an app sends (its status as JSON), and on an admin call over HTTP on 127.0.0.1 (port MINOZA_AGENT_ADMIN_PORT)
// tells the connected apps that a remote session started or ended, or asks them to exit:
//   POST /remote/on   POST /remote/off   POST /exit
// A "stop-remote-session" from an app ends the session and is answered with "remote session off" to all apps.

using System.Net;
using System.Net.Sockets;
using System.Text;
using Minoza.Scale.Agent.Client;

var adminPort = int.TryParse(Environment.GetEnvironmentVariable("MINOZA_AGENT_ADMIN_PORT"), out var port)
    ? port
    : 47601;

var apps = new List<(StreamWriter Writer, SemaphoreSlim Lock)>();

var listener = new TcpListener(IPAddress.Loopback, AgentMessage.Port);
listener.Start();

var admin = new HttpListener();
admin.Prefixes.Add($"http://127.0.0.1:{adminPort}/");
admin.Start();

Console.WriteLine($"ScaleAgent: apps on 127.0.0.1:{AgentMessage.Port}, admin on http://127.0.0.1:{adminPort}/");

_ = Task.Run(async () =>
{
    while (true)
    {
        var client = await listener.AcceptTcpClientAsync();
        _ = Task.Run(() => ServeAsync(client));
    }
});

while (true)
{
    var context = await admin.GetContextAsync();
    AgentMessage? message = (context.Request.HttpMethod, context.Request.Url!.AbsolutePath) switch
    {
        ("POST", "/remote/on") => new AgentMessage(AgentMessage.RemoteSessionType, Active: true),
        ("POST", "/remote/off") => new AgentMessage(AgentMessage.RemoteSessionType, Active: false),
        ("POST", "/exit") => new AgentMessage(AgentMessage.ExitType),
        _ => null
    };

    if (message is null)
    {
        context.Response.StatusCode = 404;
    }
    else
    {
        var sent = await BroadcastAsync(message);
        var body = Encoding.UTF8.GetBytes($"sent to {sent} app(s)\n");
        // Linux's HttpListener answers a POST without Content-Length (plain `curl -X POST`) with 411 itself and
        // closes the response; the message has gone out all the same.
        try { await context.Response.OutputStream.WriteAsync(body); } catch (ObjectDisposedException) { continue; }
    }

    context.Response.Close();
}

async Task ServeAsync(TcpClient client)
{
    using var _ = client;
    var stream = client.GetStream();
    var app = (Writer: new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true }, Lock: new SemaphoreSlim(1, 1));
    lock (apps) apps.Add(app);
    Console.WriteLine($"app connected from {client.Client.RemoteEndPoint}");

    try
    {
        using var reader = new StreamReader(stream, Encoding.UTF8);
        while (await reader.ReadLineAsync() is { } line)
        {
            Console.WriteLine(line);
            if (AgentMessage.Parse(line)?.Type == AgentMessage.StopRemoteSessionType)
                await BroadcastAsync(new AgentMessage(AgentMessage.RemoteSessionType, Active: false));
        }
    }
    catch (IOException)
    {
    }
    finally
    {
        lock (apps) apps.Remove(app);
        Console.WriteLine("app disconnected");
    }
}

async Task<int> BroadcastAsync(AgentMessage message)
{
    List<(StreamWriter Writer, SemaphoreSlim Lock)> targets;
    lock (apps) targets = [.. apps];

    var line = message.ToJson();
    Console.WriteLine($"-> {line}");
    var sent = 0;
    foreach (var (writer, writeLock) in targets)
    {
        await writeLock.WaitAsync();
        try
        {
            await writer.WriteLineAsync(line);
            sent++;
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }
        finally
        {
            writeLock.Release();
        }
    }

    return sent;
}
