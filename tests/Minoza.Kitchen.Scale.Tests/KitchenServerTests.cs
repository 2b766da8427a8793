/*
 * Tests the kitchen program's links to a kitchen server and to a local agent. A stub server is
 * created on a free loopback port in the constructor and started in InitializeAsync, which then
 * builds the app's services over a temporary data folder in the same way as the scale tests.
 * Pairing is a start call, an admin approval over HTTP and a status call that returns the API key.
 * The sync tests then check upload, catalog refresh and the Unauthorized and Offline states. The
 * agent test plays the agent itself over a TCP listener, one JSON message per line.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Pages;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Minoza.Scale.Agent.Client;
using Minoza.Scale.Hardware.Loadcell;
using static Minoza.Kitchen.Scale.Services.SyncService;

// Both test classes point NOA_DATA_DIR (and the agent port) at their own folder: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Minoza.Kitchen.Scale.Tests;

/// The kitchen program's links to the outside: the kitchen server (stubs/KitchenServer, in-process on loopback)
/// and the local agent (a loopback listener speaking the agent's line protocol).
public sealed class KitchenServerTests : IAsyncLifetime
{
    /// <summary>
    /// Longer than the scale tests' wait, because pairing and sync go over HTTP to the stub.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    private readonly string _dataDir = Directory.CreateTempSubdirectory("noa-keuken-").FullName;
    private readonly string _serverDir = Directory.CreateTempSubdirectory("noa-server-").FullName;
    private readonly WebApplication _server;
    private readonly HttpClient _http = new();
    private readonly BunitContext _ui = new();
    private ServiceProvider _app = null!;
    private string _serverUrl = null!;

    /// <summary>
    /// Port 0 lets the operating system pick a free port; the real address is known only after
    /// StartAsync.
    /// </summary>
    public KitchenServerTests() => _server = KitchenServerApp.Create(["--urls", "http://127.0.0.1:0"], _serverDir);

    public async Task InitializeAsync()
    {
        await _server.StartAsync();
        // Once the server has started, Urls holds the address it is bound to.
        _serverUrl = _server.Urls.First();
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("nl-NL");
        File.WriteAllText(Path.Combine(_dataDir, "settings.json"), """{ "useSimulator": true }""");
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", _dataDir);
        // Built after the server is running and after the data folder variable is set.
        _app = AppServices.Build();
        _ui.Services.AddFallbackServiceProvider(_app);
        _app.GetRequiredService<WeightServiceFactory>().GetWeightService().StartWeight();
    }

    private ScaleSettingsStore Settings => _app.GetRequiredService<ScaleSettingsStore>();

    /// <summary>
    /// The approval names the device "Keuken links", with the space URL-encoded, and that name
    /// later appears as deviceName in settings.
    /// </summary>
    private Task<HttpResponseMessage> ApproveAsync(string code) =>
        _http.PostAsync($"{_serverUrl}/admin/pairing/{code}/approve?device=Keuken%20links", null);

    private async Task PairAsync()
    {
        Settings.Current.ServerUrl = _serverUrl;
        var api = _app.GetRequiredService<KitchenApiClient>();
        // The server hands out a code and a pairing id; the code must be approved before the
        // status call returns an API key.
        var pairing = await api.StartPairingAsync(CancellationToken.None);
        (await ApproveAsync(pairing.Code)).EnsureSuccessStatusCode();
        Settings.Current.ApiKey = (await api.GetPairingStatusAsync(pairing.PairingId, CancellationToken.None)).ApiKey;
    }

    [Fact]
    public async Task Pairing_on_the_settings_page_stores_the_key_once_the_code_is_approved()
    {
        var page = _ui.Render<ScaleSettingsPage>();
        // "Wijzigen" opens the on-screen keyboard for the server URL, which is confirmed with its
        // primary key.
        page.FindAll("button").Single(b => b.TextContent.Contains("Wijzigen")).Click();
        page.Find(".keyboard-input").Input(_serverUrl);
        page.Find(".keyboard .btn.primary").Click();

        await page.FindAll("button").Single(b => b.TextContent.Contains("Koppelen")).ClickAsync(new MouseEventArgs());
        // The pairing code is read from the letter-spaced block in the modal.
        var code = page.WaitForElement(".modal div[style*='letter-spacing']").TextContent.Trim();
        (await ApproveAsync(code)).EnsureSuccessStatusCode();

        // After approval the page gets its key and syncs, and the stub's catalog holds six
        // products.
        page.WaitForAssertion(() => Assert.Equal(6, _app.GetRequiredService<KitchenStore>().Catalog.Products.Count), Wait);
        var saved = File.ReadAllText(Path.Combine(_dataDir, "settings.json"));
        Assert.Contains($"\"apiKey\": \"{Settings.Current.ApiKey}\"", saved);
        Assert.Contains("\"deviceName\": \"Keuken links\"", saved);
        Assert.Equal(SyncState.Online, _app.GetRequiredService<SyncService>().State);
    }

    [Fact]
    public async Task Sync_uploads_batches_and_closes_and_refreshes_the_catalog()
    {
        await PairAsync();
        var store = _app.GetRequiredService<KitchenStore>();
        var sync = _app.GetRequiredService<SyncService>();
        var batch = new BatchDto { Id = Guid.NewGuid(), Code = "100001", ProductId = 1, ProductName = "Kipfilet gegaard", Storage = StorageType.Chilled, PreparedAt = DateTime.Now, UseBy = DateTime.Now.AddDays(3) };
        store.AddBatch(batch);

        await sync.SyncNowAsync();

        Assert.Equal(SyncState.Online, sync.State);
        Assert.Equal(0, store.PendingCount);
        // The uploaded batch comes back among the server catalog's open batches, with the same
        // device name.
        Assert.Contains(store.Catalog.OpenBatches, b => b.Id == batch.Id && b.DeviceName == batch.DeviceName);
        Assert.True(File.Exists(Path.Combine(_dataDir, "catalog.json")));

        // Closing queues a close request; the next sync sends it, and the refreshed catalog no
        // longer lists the batch.
        store.CloseBatch(new CloseBatchRequest { BatchId = batch.Id, Status = BatchStatus.Used, ClosedAt = DateTime.Now });
        await sync.SyncNowAsync();

        Assert.Equal(0, store.PendingCount);
        Assert.DoesNotContain(store.Catalog.OpenBatches, b => b.Id == batch.Id);
    }

    [Fact]
    public async Task A_key_the_server_does_not_know_leaves_the_scale_unauthorized()
    {
        Settings.Current.ServerUrl = _serverUrl;
        // A key the stub never issued.
        Settings.Current.ApiKey = "onbekend";
        var sync = _app.GetRequiredService<SyncService>();

        await sync.SyncNowAsync();

        Assert.Equal(SyncState.Unauthorized, sync.State);
    }

    [Fact]
    public async Task A_reply_that_is_no_catalog_leaves_the_scale_offline_and_the_sync_running()
    {
        await using var bad = WebApplication.Create(["--urls", "http://127.0.0.1:0"]);
        // The endpoint answers with plain text that is not a catalog, so the state becomes Offline
        // and not Unauthorized.
        bad.MapGet("/api/scale/catalog", () => "geen catalogus");
        await bad.StartAsync();
        Settings.Current.ServerUrl = bad.Urls.First();
        Settings.Current.ApiKey = "sleutel";
        var sync = _app.GetRequiredService<SyncService>();

        await sync.SyncNowAsync();

        Assert.Equal(SyncState.Offline, sync.State);
    }

    [Fact]
    public async Task The_agent_link_sends_status_shows_the_remote_session_and_passes_on_stop_and_exit()
    {
        // The listener plays the agent, and its port goes into the variable that the app reads to
        // connect.
        using var agent = new TcpListener(IPAddress.Loopback, 0);
        agent.Start();
        Environment.SetEnvironmentVariable(AgentMessage.PortVariable, ((IPEndPoint)agent.LocalEndpoint).Port.ToString());
        var lifetime = new RecordingLifetime();
        // Built with the recording lifetime so that the agent's exit request can be seen through
        // Exited.
        await using var app = AppServices.Build(lifetime); // as the start hands in its lifetime
        var service = app.GetRequiredService<ScaleAgentService>();
        // The banner gets the agent service from bunit, so the instance the test started is
        // registered there.
        _ui.Services.AddSingleton(service);
        service.Start();
        using var client = await agent.AcceptTcpClientAsync().WaitAsync(Wait);
        var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
        // UTF8Encoding(false) writes no byte order mark before the first line, and AutoFlush sends
        // each line at once.
        var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        async Task<AgentMessage> ReadAsync() => AgentMessage.Parse((await reader.ReadLineAsync().WaitAsync(Wait))!)!;

        // The first line from the app is its status.
        Assert.Equal("Noa. keuken", (await ReadAsync()).Status!.AppName);
        var banner = _ui.Render<RemoteSessionBanner>();
        await writer.WriteLineAsync(new AgentMessage(AgentMessage.RemoteSessionType, Active: true).ToJson());
        banner.WaitForAssertion(() => Assert.Contains("Op afstand", banner.Markup), Wait);

        // Clicking the remote chip asks the agent to stop the remote session.
        await banner.Find("button.chip.remote").ClickAsync(new MouseEventArgs());
        Assert.Equal(AgentMessage.StopRemoteSessionType, (await ReadAsync()).Type);

        await writer.WriteLineAsync(new AgentMessage(AgentMessage.ExitType).ToJson());
        // The exit message reaches the lifetime's Exit, which completes Exited.
        await lifetime.Exited.Task.WaitAsync(Wait);
    }

    private sealed class RecordingLifetime : IAppLifetime
    {
        public TaskCompletionSource Exited { get; } = new();
        public void Restart() { }
        /// <summary>
        /// TrySetResult lets a second exit request pass without throwing.
        /// </summary>
        public void Exit() => Exited.TrySetResult();
    }

    public async Task DisposeAsync()
    {
        // The variables are cleared so the next test starts without this folder or agent port.
        await _ui.DisposeAsync();
        _app.GetRequiredService<SimulatorWeightService>().StopWeight();
        await _app.DisposeAsync();
        await _server.DisposeAsync();
        _http.Dispose();
        Environment.SetEnvironmentVariable("NOA_DATA_DIR", null);
        Environment.SetEnvironmentVariable(AgentMessage.PortVariable, null);
        Directory.Delete(_dataDir, true);
        Directory.Delete(_serverDir, true);
    }
}
