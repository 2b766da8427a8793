// Stands in for the TelsaFen back-office API that the shop scale's TelsaFenClient calls, and for the cloud image store
// (Google Cloud Storage) that its CloudStorageService and customer screen read from.
// - Back office (routes as listed at the top of Minoza.Scale.Shared/TelsaFenClient.cs): labels with items, departments, groups,
//   articles by device type and promotions, answered from data.json; device pairing (register, poll: 409 until
//   approved) and login/refresh hand out bearer tokens, and the data routes need one (else 401). A pending device is
//   approved as someone would in the back office:  POST admin/devices/{deviceId}/approve
// - Image store: the files under storage/{bucket}/{object}, through the JSON API's media download
//   (GET storage/v1/b/{bucket}/o/{object}?alt=media, what StorageClient.DownloadObjectAsync asks for) and the public
//   object URL (GET {bucket}/{object}).
// Devices and tokens are kept in state.json in the folder BACKOFFICE_DATA (default ./backoffice-data).
// Listens on --urls / ASPNETCORE_URLS, default http://127.0.0.1:5090.

using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

var dataDir = Environment.GetEnvironmentVariable("BACKOFFICE_DATA")
    ?? Path.Combine(Directory.GetCurrentDirectory(), "backoffice-data");
BackOfficeApp.Create(args, dataDir).Run();

public static class BackOfficeApp
{
    public static WebApplication Create(string[] args, string dataDir)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5090");

        var app = builder.Build();
        var state = new StateFile(Path.Combine(dataDir, "state.json"));
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject();
        var storageRoot = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "storage"));

        // --- pairing and login ---
        app.MapPost("api/devices/register", (DeviceRequest body) => state.Change(s =>
        {
            if (string.IsNullOrWhiteSpace(body.DeviceId))
                return Results.BadRequest();
            var device = s.Devices.FirstOrDefault(d => d.DeviceId == body.DeviceId);
            if (device is null)
                s.Devices.Add(device = new Device { DeviceId = body.DeviceId });
            device.DeviceName = body.DeviceName ?? body.DeviceId;
            app.Logger.LogInformation("Device {DeviceId} wants to pair; approve: POST admin/devices/{DeviceId}/approve", body.DeviceId, body.DeviceId);
            return device.Approved ? Results.Ok(new { token = s.Issue(device.DeviceId) }) : Results.Accepted();
        }));

        app.MapPost("api/devices/poll", (DeviceRequest body) => state.Change(s =>
        {
            var device = s.Devices.FirstOrDefault(d => d.DeviceId == body.DeviceId);
            if (device is null)
                return Results.NotFound();
            return device.Approved ? Results.Ok(new { token = s.Issue(device.DeviceId) }) : Results.Conflict();
        }));

        app.MapPost("admin/devices/{deviceId}/approve", (string deviceId) => state.Change(s =>
        {
            var device = s.Devices.FirstOrDefault(d => d.DeviceId == deviceId);
            if (device is null)
                return Results.NotFound();
            device.Approved = true;
            return Results.Ok(new { device.DeviceId, device.DeviceName });
        }));

        app.MapPost("api/auth/login", (LoginBody body) => state.Change(s =>
        {
            var known = data["users"]!.AsArray().Any(u =>
                (string?)u!["userName"] == body.UserName && (string?)u["password"] == body.Password);
            return known && body.UserName is not null ? Results.Ok(new { token = s.Issue("user:" + body.UserName) }) : Results.Unauthorized();
        }));

        app.MapPost("api/auth/refresh", (HttpRequest request) => state.Change(s =>
        {
            var owner = s.Owner(request);
            if (owner is null)
                return Results.Unauthorized();
            s.Tokens.Remove(Bearer(request)!);
            return Results.Ok(new { token = s.Issue(owner) });
        }));

        // --- scale data ---
        IResult List(HttpRequest request, string name, Func<JsonNode, bool>? filter = null) => state.Read(s =>
            s.Owner(request) is null
                ? Results.Unauthorized()
                : Results.Content(new JsonArray(data[name]!.AsArray().Where(n => filter?.Invoke(n!) ?? true)
                    .Select(n => n!.DeepClone()).ToArray()).ToJsonString(), "application/json"));

        app.MapGet("api/scale/labels", (HttpRequest r) => List(r, "labels"));
        app.MapGet("api/scale/departments", (HttpRequest r) => List(r, "departments"));
        app.MapGet("api/scale/groups", (HttpRequest r) => List(r, "groups"));
        app.MapGet("api/scale/promotions", (HttpRequest r) => List(r, "promotions"));
        app.MapGet("api/scale/articles", (HttpRequest r, int? deviceType) =>
            List(r, "articles", a => deviceType is null || (int?)a["deviceType"] == deviceType));

        // --- image store ---
        var contentTypes = new FileExtensionContentTypeProvider();
        // No credentials are checked on any storage route. Cloud Storage, by contrast, refuses
        // unauthenticated requests for objects that are not publicly readable.
        IResult Download(string bucket, string objectName)
        {
            var path = Path.GetFullPath(Path.Combine(storageRoot, bucket, Uri.UnescapeDataString(objectName)));
            if (!path.StartsWith(storageRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(path))
                return Results.NotFound();
            // The type is guessed from the file extension. Cloud Storage instead sends the content
            // type stored with the object.
            if (!contentTypes.TryGetContentType(path, out var contentType))
                contentType = "application/octet-stream";
            return Results.File(path, contentType);
        }

        // The file bytes are returned whatever the query string holds. Cloud Storage answers this
        // path with the object's JSON metadata unless alt=media is given.
        app.MapGet("storage/v1/b/{bucket}/o/{**objectName}", (string bucket, string objectName) => Download(bucket, objectName));
        app.MapGet("download/storage/v1/b/{bucket}/o/{**objectName}", (string bucket, string objectName) => Download(bucket, objectName));
        app.MapGet("{bucket}/{**objectName}", (string bucket, string objectName) => Download(bucket, objectName));

        return app;
    }

    private static string? Bearer(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
    }

    public record DeviceRequest(string? DeviceId, string? DeviceName);

    public record LoginBody(string? UserName, string? Password);

    public class Device
    {
        public string DeviceId { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public bool Approved { get; set; }
    }

    public class State
    {
        public List<Device> Devices { get; set; } = new();

        /// <summary>token → device id (or "user:name" for a login)</summary>
        public Dictionary<string, string> Tokens { get; set; } = new();

        public string Issue(string owner)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = owner;
            return token;
        }

        public string? Owner(HttpRequest request) =>
            Bearer(request) is { } token && Tokens.TryGetValue(token, out var owner) ? owner : null;
    }

    private sealed class StateFile(string path)
    {
        private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { WriteIndented = true };
        private readonly object _lock = new();

        public IResult Read(Func<State, IResult> action)
        {
            lock (_lock) return action(Load());
        }

        public IResult Change(Func<State, IResult> action)
        {
            lock (_lock)
            {
                var state = Load();
                var result = action(state);
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path, JsonSerializer.Serialize(state, Options));
                return result;
            }
        }

        private State Load() => File.Exists(path)
            ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Options) ?? new State()
            : new State();
    }
}
