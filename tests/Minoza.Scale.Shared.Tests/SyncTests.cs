// Job S7: the sync from the back office (stubs/BackOffice, in-process on loopback) into the local SQLite db and the
// image folder, through the composition root's handler, and at start when "Data synchroniseren bij opstarten" is on.
using System.Text.Json.Nodes;
using Bunit;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components;
using Minoza.Scale.Shared.Components.DataSync;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Tests;

/// <summary>
/// Runs in the same collection as ShopOfficeTests, never in parallel with it, because both change
/// the same process-wide environment variables.
/// </summary>
[Collection("SHOP_DB_PATH")]
public class SyncTests
{
    /// <summary>
    /// The product names the back office serves, in name order, compared against the synced rows
    /// sorted by name.
    /// </summary>
    private static readonly string[] BackOfficeProducts = ["Biefstuk", "Kipburger", "Kipfilet", "Rundergehakt"];

    // A back office in-process, the settings pointing at it, and this scale paired with it (as TelsaFenPairing).
    private static async Task WithPairedBackOfficeAsync(Func<string, IServiceCollection, Task> test)
    {
        // Each test gets its own temp folder holding the local db, the app data, the logs and the
        // back office's data.
        var dir = Directory.CreateTempSubdirectory("shop-sync-").FullName;
        Directory.CreateDirectory(Path.Combine(dir, "appdata")); // GetFolderPath gives "" for a missing folder
        // Port 0 lets the OS choose. The bound address is read from Urls after the start.
        await using var backOffice = BackOfficeApp.Create(["--urls", "http://127.0.0.1:0"], Path.Combine(dir, "backoffice"));
        await backOffice.StartAsync();
        // The trailing slash makes the relative URIs built from url, such as the approve path, add
        // to the path instead of replacing its last segment.
        var url = new Uri(backOffice.Urls.First() + "/");
        var settings = new Dictionary<string, string?>
        {
            ["SHOP_DB_PATH"] = Path.Combine(dir, "data.db"),
            ["XDG_DATA_HOME"] = Path.Combine(dir, "appdata"), // LocalApplicationData: the pairing token and the images
            ["MINOZA_LOG_DIR"] = Path.Combine(dir, "logs"),
            ["MINOZA_BACKOFFICE_URL"] = url.ToString(),
            ["MINOZA_STORAGE_URL"] = url + "storage/v1/",
            ["SHOP_PROBE_HOST"] = url.Host,
            ["SHOP_PROBE_PORT"] = url.Port.ToString(),
        };
        // The current values are saved first and restored in the finally block. Restoring a null
        // removes a variable that was not set before.
        var previous = settings.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
        foreach (var (name, value) in settings) Environment.SetEnvironmentVariable(name, value);
        try
        {
            // Pairing runs in its own provider, which is disposed before the test runs. The test
            // then builds a new provider from the same collection, so it starts with new
            // singletons.
            var services = new ServiceCollection().AddScaleShared(new LoadcellSimulatorOptions { Enabled = true });
            await using (var app = services.BuildServiceProvider())
            {
                var client = app.GetRequiredService<ITelsaFenClient>();
                var device = ScaleJobSubscriberService.DeviceId; // as TelsaFenPairing
                // Registers this scale, approves it through the back office's admin endpoint, then
                // polls so the client picks up the approval.
                await client.RegisterAsync(new DeviceRegistrationRequest { DeviceId = device, DeviceName = device });
                using var http = new HttpClient();
                (await http.PostAsync(new Uri(url, $"admin/devices/{device}/approve"), null)).EnsureSuccessStatusCode();
                await client.PollAsync(new DeviceRegistrationPollRequest { DeviceId = device });
            }
            // The test gets the folder and the unbuilt collection, so it can add or override
            // registrations before building its own provider.
            await test(dir, services);
        }
        finally
        {
            foreach (var (name, value) in previous) Environment.SetEnvironmentVariable(name, value);
        }
    }

    [Fact]
    public Task Sync_fills_the_local_db_and_the_image_folder_from_the_paired_back_office() =>
        WithPairedBackOfficeAsync(async (dir, services) =>
        {
            await using var app = services.BuildServiceProvider();
            // Runs the sync through MediatR, the same way the app does.
            await app.GetRequiredService<IMediator>().Send(new SyncTelsaFen());

            using var db = app.GetRequiredService<IDbConnectionFactory>().GetLocalDb();
            Assert.Equal("Slagerij", db.Table<Department>().Single().Name);
            Assert.Equal(["Gevogelte", "Rund"], db.Table<ProductGroup>().OrderBy(g => g.Name).ToList().Select(g => g.Name));
            Assert.Equal(BackOfficeProducts, db.Table<Product>().OrderBy(p => p.Name).ToList().Select(p => p.Name));
            var label = db.Table<Label>().Single();
            // The single synced label is expected to carry eight items.
            Assert.Equal(8, db.Table<LabelItem>().Count(i => i.LabelId == label.Id));
            // The image lands under the app data folder set through XDG_DATA_HOME.
            Assert.True(File.Exists(Path.Combine(dir, "appdata", "scale", "images", "minoza", "kipfilet.png")));
        });

    // The back office's articles with one more, whose group the back office does not have.
    private sealed class ArticleWithoutGroup() : DelegatingHandler(new HttpClientHandler())
    {
        /// <summary>
        /// Passes every request on unchanged. Only the article list's response is rewritten, to
        /// append one article in group 99, which the back office does not have.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            if (request.RequestUri!.AbsolutePath.EndsWith("api/scale/articles"))
            {
                var articles = JsonNode.Parse(await response.Content.ReadAsStringAsync(cancellationToken))!.AsArray();
                articles.Add(new JsonObject { ["externalId"] = 104, ["description"] = "Runderrollade", ["departmentId"] = 1, ["productGroupId"] = 99, ["plu"] = 103, ["unit"] = "KG" });
                // Replaces the response body with the extended array, keeping the status and the
                // other headers.
                response.Content = new StringContent(articles.ToJsonString());
            }
            return response;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public Task An_article_of_an_unknown_group_is_synced_without_a_group(bool scaleManager) =>
        WithPairedBackOfficeAsync(async (_, services) =>
        {
            // Registered after AddScaleShared's own client, so GetRequiredService resolves this
            // one, which routes through the rewriting handler.
            services.AddSingleton<ITelsaFenClient>(_ => new TelsaFenClient(new HttpClient(new ArticleWithoutGroup())));
            await using var app = services.BuildServiceProvider();
            // The cast gives both branches of the conditional one type, so Send takes either
            // request as object. The theory runs both sync paths.
            await app.GetRequiredService<IMediator>().Send(scaleManager ? new SyncScaleManager() : (object)new SyncTelsaFen());

            using var db = app.GetRequiredService<IDbConnectionFactory>().GetLocalDb();
            // An article whose group is unknown is stored with group id 0 instead of being
            // dropped.
            Assert.Equal(0, db.Table<Product>().Single(p => p.Name == "Runderrollade").ProductGroupId);
            // Four back-office products plus the added one make five.
            Assert.Equal(BackOfficeProducts.Length + 1, db.Table<Product>().Count());
        });

    [Fact]
    public Task A_downloaded_file_is_read_from_its_start() =>
        WithPairedBackOfficeAsync(async (_, _) =>
        {
            // The download comes from the stub's storage endpoint, set through MINOZA_STORAGE_URL.
            using var file = await new CloudStorageService().DownloadFileAsync("telsafen-scale-images", "minoza/kipfilet.png");

            using var read = new MemoryStream();
            await file.CopyToAsync(read);
            Assert.NotEqual(0, read.Length);
            // The stream must be at its start when returned: the bytes copied must equal its full
            // length, and a stream left at its end would copy nothing.
            Assert.Equal(file.Length, read.Length);
        });

    [Fact]
    public Task A_start_syncs_the_data_when_sync_at_startup_is_on() =>
        WithPairedBackOfficeAsync(async (_, services) =>
        {
            await using var ctx = new BunitContext();
            // Copies every registration from the shared collection into bUnit's container, so
            // Routes resolves the same services as the app.
            foreach (var service in services) ctx.Services.Add(service);
            // Loose mode returns default values for JS calls nobody set up, instead of throwing.
            ctx.JSInterop.Mode = JSRuntimeMode.Loose;

            ctx.Render<Routes>(); // a new settings row has SyncDataByStartup on

            using var db = ctx.Services.GetRequiredService<IDbConnectionFactory>().GetLocalDb();
            // Polls every 100 ms until the four products arrive. After 20 seconds the assertion
            // fails with the message.
            for (var end = DateTime.UtcNow.AddSeconds(20); db.Table<Product>().Count() < BackOfficeProducts.Length; await Task.Delay(100))
                Assert.True(DateTime.UtcNow < end, "no sync at start");
        });
}
