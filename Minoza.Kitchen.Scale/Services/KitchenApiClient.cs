/*
 * Sends requests to the configured server with one shared HttpClient. Every call goes through
 * SendRawAsync. It reads the current settings, builds the URL from the server address, adds the
 * API key header for authenticated calls, serialises any body as JSON, and turns a 401 into
 * UnauthorizedAccessException. SendAsync adds a success check and JSON deserialisation. Batch
 * upload and close read the raw response and check its status themselves.
 */
using System.Net;
using System.Net.Http.Json;
using Minoza.Kitchen.Core.Contracts;

namespace Minoza.Kitchen.Scale.Services;

/// <summary>
/// Aanroepen naar de Minoza-server.
/// </summary>
public class KitchenApiClient
{
    private readonly ScaleSettingsStore _settings;
    /// <summary>
    /// The 20-second timeout applies to each request; a request that takes longer is cancelled with
    /// TaskCanceledException.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(20) };

    public KitchenApiClient(ScaleSettingsStore settings)
    {
        _settings = settings;
    }

    public Task<PairingStartResponse> StartPairingAsync(CancellationToken ct) =>
        SendAsync<PairingStartResponse>(HttpMethod.Post, "api/scale/pairing", null, authenticated: false, ct);

    public Task<PairingStatusResponse> GetPairingStatusAsync(Guid pairingId, CancellationToken ct) =>
        SendAsync<PairingStatusResponse>(HttpMethod.Get, $"api/scale/pairing/{pairingId}", null, authenticated: false, ct);

    public Task<KitchenCatalog> GetCatalogAsync(CancellationToken ct) =>
        SendAsync<KitchenCatalog>(HttpMethod.Get, "api/scale/catalog", null, authenticated: true, ct);

    /// <summary>
    /// Verstuurt batches.
    /// </summary>
    public async Task UploadBatchesAsync(IReadOnlyCollection<BatchDto> batches, CancellationToken ct)
    {
        using var response = await SendRawAsync(HttpMethod.Post, "api/scale/batches", batches, authenticated: true, ct);
        response.EnsureSuccessStatusCode();
    }

    /// <returns>Was de batch nog aanwezig op de server?</returns>
    public async Task<bool> CloseBatchAsync(CloseBatchRequest request, CancellationToken ct)
    {
        using var response = await SendRawAsync(HttpMethod.Post, "api/scale/batches/close", request, authenticated: true, ct);
        // A 404 means the batch is no longer on the server. It is reported as false; other error
        // statuses still throw.
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            return false;
        }
        response.EnsureSuccessStatusCode();
        return true;
    }

    private async Task<T> SendAsync<T>(HttpMethod method, string path, object? body, bool authenticated, CancellationToken ct)
    {
        using var response = await SendRawAsync(method, path, body, authenticated, ct);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>(JsonFile.Options, ct))!;
    }

    private async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string path, object? body, bool authenticated, CancellationToken ct)
    {
        // Settings are read on every request, so a changed server address or key applies to the
        // next call.
        var settings = _settings.Current;
        if (string.IsNullOrWhiteSpace(settings.ServerUrl))
        {
            throw new InvalidOperationException("Er is geen server ingesteld");
        }

        // Forcing one trailing slash makes the relative path append to the base. A base ending in
        // /app yields /app/api/scale/catalog; without the slash, app would be replaced by the
        // path.
        var baseUri = new Uri(settings.ServerUrl.TrimEnd('/') + "/");
        var request = new HttpRequestMessage(method, new Uri(baseUri, path));
        if (authenticated)
        {
            request.Headers.Add("X-Api-Key", settings.ApiKey);
        }
        if (body is not null)
        {
            request.Content = JsonContent.Create(body, options: JsonFile.Options);
        }

        var response = await _http.SendAsync(request, ct);
        // A 401 is disposed and turned into an exception, so callers never receive an unauthorized
        // response. Every other status is returned for the caller to check.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            response.Dispose();
            throw new UnauthorizedAccessException("De weegschaal is niet (meer) gekoppeld");
        }
        return response;
    }
}
