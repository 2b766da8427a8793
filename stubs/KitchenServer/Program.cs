// Stands in for the kitchen management server ("keukenbeheer", the Noa server) that the kitchen scale's
// KitchenApiClient calls: pairing a scale, the catalog (products, recipes, employees from catalog.json plus the open
// batches it holds), and storing and closing batches. Authenticated calls carry an `X-Api-Key` header; an unknown key
// gets 401. Pairings, keys and batches are kept in state.json in the folder KITCHEN_SERVER_DATA
// (default ./kitchen-server-data). A pending pairing is approved as someone would in the back office:
//   POST admin/pairing/{code}/approve?device=Naam
// Listens on --urls / ASPNETCORE_URLS, default http://127.0.0.1:5080.

using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Minoza.Kitchen.Core.Contracts;

var dataDir = Environment.GetEnvironmentVariable("KITCHEN_SERVER_DATA")
    ?? Path.Combine(Directory.GetCurrentDirectory(), "kitchen-server-data");
KitchenServerApp.Create(args, dataDir).Run();

public static class KitchenServerApp
{
    /// <summary>Builds the server; with <c>--urls http://127.0.0.1:0</c> a test reads the bound address from <c>Urls</c> after <c>StartAsync</c>.</summary>
    public static WebApplication Create(string[] args, string dataDir)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5080");

        var app = builder.Build();
        var state = new StateFile(Path.Combine(dataDir, "state.json"));
        var catalogPath = Path.Combine(AppContext.BaseDirectory, "catalog.json");

        app.MapPost("api/scale/pairing", () => state.Change(s =>
        {
            string code;
            do code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            while (s.Pairings.Any(p => p.Code == code && !p.Approved && p.ExpiresAt > DateTime.UtcNow));
            var pairing = new Pairing { Id = Guid.NewGuid(), Code = code, ExpiresAt = DateTime.UtcNow.AddMinutes(10) };
            s.Pairings.Add(pairing);
            return Results.Ok(new PairingStartResponse { PairingId = pairing.Id, Code = pairing.Code, ExpiresAt = pairing.ExpiresAt });
        }));

        app.MapGet("api/scale/pairing/{id:guid}", (Guid id) => state.Read(s =>
        {
            var pairing = s.Pairings.FirstOrDefault(p => p.Id == id);
            if (pairing is null)
                return Results.NotFound();
            return Results.Ok(new PairingStatusResponse
            {
                Approved = pairing.Approved,
                Expired = !pairing.Approved && pairing.ExpiresAt <= DateTime.UtcNow,
                ApiKey = pairing.ApiKey,
                DeviceName = pairing.DeviceName,
            });
        }));

        app.MapPost("admin/pairing/{code}/approve", (string code, string? device) => state.Change(s =>
        {
            var pairing = s.Pairings.FirstOrDefault(p => p.Code == code && !p.Approved && p.ExpiresAt > DateTime.UtcNow);
            if (pairing is null)
                return Results.NotFound();
            pairing.Approved = true;
            pairing.ApiKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            pairing.DeviceName = string.IsNullOrWhiteSpace(device) ? $"Weegschaal {s.Keys.Count + 1}" : device;
            s.Keys[pairing.ApiKey] = pairing.DeviceName;
            return Results.Ok(new { pairing.DeviceName, pairing.ApiKey });
        }));

        app.MapGet("api/scale/catalog", (HttpRequest request) => state.Read(s =>
        {
            if (!s.Knows(request))
                return Results.Unauthorized();
            var catalog = JsonSerializer.Deserialize<KitchenCatalog>(File.ReadAllText(catalogPath), StateFile.Options)!;
            catalog.GeneratedAt = DateTime.Now;
            catalog.OpenBatches = s.Batches.Select(b => b.Batch).Where(b => b.Status == BatchStatus.Open).ToList();
            return Results.Ok(catalog);
        }));

        app.MapPost("api/scale/batches", (HttpRequest request, List<BatchDto> batches) => state.Change(s =>
        {
            if (!s.Knows(request))
                return Results.Unauthorized();
            foreach (var batch in batches)
            {
                var stored = s.Batches.FirstOrDefault(b => b.Batch.Id == batch.Id);
                if (stored is null)
                    s.Batches.Add(stored = new StoredBatch());
                stored.Batch = batch;
                if (stored.Close is not null)
                    batch.Status = stored.Close.Status;
            }
            return Results.Ok();
        }));

        app.MapPost("api/scale/batches/close", (HttpRequest request, CloseBatchRequest close) => state.Change(s =>
        {
            if (!s.Knows(request))
                return Results.Unauthorized();
            var stored = s.Batches.FirstOrDefault(b => b.Batch.Id == close.BatchId);
            if (stored is null)
                return Results.NotFound();
            stored.Close = close;
            stored.Batch.Status = close.Status;
            return Results.Ok();
        }));

        return app;
    }

    private class State
    {
        public List<Pairing> Pairings { get; set; } = new();

        /// <summary>API key → device name.</summary>
        public Dictionary<string, string> Keys { get; set; } = new();

        public List<StoredBatch> Batches { get; set; } = new();

        public bool Knows(HttpRequest request) =>
            request.Headers.TryGetValue("X-Api-Key", out var key) && Keys.ContainsKey(key.ToString());
    }

    private class Pairing
    {
        public Guid Id { get; set; }
        public string Code { get; set; } = string.Empty;
        public DateTime ExpiresAt { get; set; }
        public bool Approved { get; set; }
        public string? ApiKey { get; set; }
        public string? DeviceName { get; set; }
    }

    private class StoredBatch
    {
        public BatchDto Batch { get; set; } = new();

        /// <summary>How and when the batch was closed (status, reason, closedAt); null while open.</summary>
        public CloseBatchRequest? Close { get; set; }
    }

    /// <summary>The state in one JSON file, read at start and written after each change.</summary>
    private class StateFile(string path)
    {
        /// <summary>Web defaults; enums are read as names or numbers (catalog.json uses names) and written as numbers.</summary>
        public static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter(allowIntegerValues: true) },
        };

        private readonly State _state = File.Exists(path)
            ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Options)!
            : new State();

        public IResult Read(Func<State, IResult> read)
        {
            lock (_state)
                return read(_state);
        }

        public IResult Change(Func<State, IResult> change)
        {
            lock (_state)
            {
                var result = change(_state);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(_state, Options));
                File.Move(path + ".tmp", path, overwrite: true);
                return result;
            }
        }
    }
}
