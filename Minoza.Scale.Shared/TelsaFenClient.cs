/*
 * HTTP implementation of ITelsaFenClient against the TelsaFen back-office REST API. The base
 * address is the MINOZA_BACKOFFICE_URL environment variable (default http://127.0.0.1:5090/, the
 * local BackOffice stand-in). Bodies are JSON (Newtonsoft, as the generated interface); any answer
 * outside 2xx throws ApiException with the status and the response text. Registration, login and
 * refresh answers may carry {"token": "..."}: the token is kept in
 * %LOCALAPPDATA%/scale/telsafen-token and sent as a bearer token with every later call. A device
 * poll that is not approved yet is answered with 409 (ApiException, StatusCode 409).
 *
 * Routes:
 *   PUT  api/scale/articles/price            UpdatePrice (UpdateArticlePrice)
 *   POST api/auth/login | api/auth/refresh   Login (LoginRequest) | Refresh (RefreshTokenRequest)
 *   POST api/devices/register | poll         Register (DeviceRegistrationRequest) | Poll (DeviceRegistrationPollRequest)
 *   GET  api/checkouts                       Checkouts
 *   GET  api/price-templates/{priceTagId}    GetPriceTemplate
 *   GET  api/scale/articles?deviceType=0     GetAllScaleArticles (deviceType as its number)
 *   GET  api/scale/departments | groups | presets | labels | promotions | images
 *   GET  api/opening-hours                   GetOpeningHours
 *   POST api/jobs/xml?jobType=0              Xml (Job)
 *   GET  api/data                            Data
 *   POST api/checkouts/upload?checkoutNumber=1   Upload (multipart, part "file")
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Minoza.Scale.Shared
{
    /// <summary>
    /// Every public method comes as a pair: the overload without a token passes
    /// CancellationToken.None. All calls end in SendAsync(HttpRequestMessage, ...), which adds the
    /// stored token and turns a failed status into ApiException.
    /// </summary>
    public class TelsaFenClient : ITelsaFenClient
    {
        public const string BaseUrlVariable = "MINOZA_BACKOFFICE_URL";
        private const string DefaultBaseUrl = "http://127.0.0.1:5090/";

        private readonly HttpClient _httpClient;

        public TelsaFenClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // A base address already set on the given HttpClient wins; the environment variable is
            // read only when there is none.
            if (_httpClient.BaseAddress == null)
            {
                var baseUrl = Environment.GetEnvironmentVariable(BaseUrlVariable);
                baseUrl = string.IsNullOrWhiteSpace(baseUrl) ? DefaultBaseUrl : baseUrl;
                // The trailing slash matters because a relative route replaces the last path
                // segment of a base that lacks one; with the slash, routes are appended after that
                // segment.
                _httpClient.BaseAddress = new Uri(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/");
            }
        }

        /// <summary>
        /// Computed on each access under the current user's local application data folder, so each
        /// OS user has a token file of their own.
        /// </summary>
        private static string TokenPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "scale", "telsafen-token");

        public Task UpdatePriceAsync(UpdateArticlePrice body) => UpdatePriceAsync(body, CancellationToken.None);
        public Task UpdatePriceAsync(UpdateArticlePrice body, CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Put, "api/scale/articles/price", body, cancellationToken);

        public Task LoginAsync(LoginRequest body) => LoginAsync(body, CancellationToken.None);
        /// <summary>
        /// StoreToken runs only after a 2xx answer; a failed login throws before it and leaves any
        /// stored token as it was.
        /// </summary>
        public async Task LoginAsync(LoginRequest body, CancellationToken cancellationToken) =>
            StoreToken(await SendAsync(HttpMethod.Post, "api/auth/login", body, cancellationToken));

        public Task RefreshAsync(RefreshTokenRequest body) => RefreshAsync(body, CancellationToken.None);
        public async Task RefreshAsync(RefreshTokenRequest body, CancellationToken cancellationToken) =>
            StoreToken(await SendAsync(HttpMethod.Post, "api/auth/refresh", body, cancellationToken));

        public Task RegisterAsync(DeviceRegistrationRequest body) => RegisterAsync(body, CancellationToken.None);
        public async Task RegisterAsync(DeviceRegistrationRequest body, CancellationToken cancellationToken) =>
            StoreToken(await SendAsync(HttpMethod.Post, "api/devices/register", body, cancellationToken));

        public Task PollAsync(DeviceRegistrationPollRequest body) => PollAsync(body, CancellationToken.None);
        /// <summary>
        /// A poll that is not approved yet throws before StoreToken, so the token file stays
        /// unchanged until an approved poll answers with a token.
        /// </summary>
        public async Task PollAsync(DeviceRegistrationPollRequest body, CancellationToken cancellationToken) =>
            StoreToken(await SendAsync(HttpMethod.Post, "api/devices/poll", body, cancellationToken));

        public Task CheckoutsAsync() => CheckoutsAsync(CancellationToken.None);
        public Task CheckoutsAsync(CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Get, "api/checkouts", null, cancellationToken);

        public Task GetPriceTemplateAsync(string priceTagId) => GetPriceTemplateAsync(priceTagId, CancellationToken.None);
        /// <summary>
        /// The id is escaped as one path segment: a/b goes out as a%2Fb and a space as %20.
        /// </summary>
        public Task GetPriceTemplateAsync(string priceTagId, CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Get, "api/price-templates/" + Uri.EscapeDataString(priceTagId), null, cancellationToken);

        public Task<ICollection<ScaleArticleDto>> GetAllScaleArticlesAsync(DeviceType? deviceType) =>
            GetAllScaleArticlesAsync(deviceType, CancellationToken.None);
        /// <summary>
        /// A null deviceType sends no query; DeviceType.Scale and its alias both send deviceType=0.
        /// </summary>
        public Task<ICollection<ScaleArticleDto>> GetAllScaleArticlesAsync(DeviceType? deviceType, CancellationToken cancellationToken) =>
            GetAsync<ScaleArticleDto>("api/scale/articles" + (deviceType.HasValue ? "?deviceType=" + (int)deviceType.Value : ""), cancellationToken);

        public Task<ICollection<ScaleDepartmentDto>> GetAllScaleDepartmentsAsync() => GetAllScaleDepartmentsAsync(CancellationToken.None);
        public Task<ICollection<ScaleDepartmentDto>> GetAllScaleDepartmentsAsync(CancellationToken cancellationToken) =>
            GetAsync<ScaleDepartmentDto>("api/scale/departments", cancellationToken);

        public Task<ICollection<ScaleGroupDto>> GetAllScaleGroupsAsync() => GetAllScaleGroupsAsync(CancellationToken.None);
        public Task<ICollection<ScaleGroupDto>> GetAllScaleGroupsAsync(CancellationToken cancellationToken) =>
            GetAsync<ScaleGroupDto>("api/scale/groups", cancellationToken);

        public Task<ICollection<ScalePresetDto>> GetAllScalePresetsAsync() => GetAllScalePresetsAsync(CancellationToken.None);
        public Task<ICollection<ScalePresetDto>> GetAllScalePresetsAsync(CancellationToken cancellationToken) =>
            GetAsync<ScalePresetDto>("api/scale/presets", cancellationToken);

        public Task<ICollection<ScaleLabelDto>> GetAllScaleLabelsAsync() => GetAllScaleLabelsAsync(CancellationToken.None);
        public Task<ICollection<ScaleLabelDto>> GetAllScaleLabelsAsync(CancellationToken cancellationToken) =>
            GetAsync<ScaleLabelDto>("api/scale/labels", cancellationToken);

        public Task<ICollection<ScalePromotionDto>> GetScalePromotionsAsync() => GetScalePromotionsAsync(CancellationToken.None);
        public Task<ICollection<ScalePromotionDto>> GetScalePromotionsAsync(CancellationToken cancellationToken) =>
            GetAsync<ScalePromotionDto>("api/scale/promotions", cancellationToken);

        public Task<ICollection<ScaleImageDto>> GetProductImagesAsync() => GetProductImagesAsync(CancellationToken.None);
        public Task<ICollection<ScaleImageDto>> GetProductImagesAsync(CancellationToken cancellationToken) =>
            GetAsync<ScaleImageDto>("api/scale/images", cancellationToken);

        public Task GetOpeningHoursAsync() => GetOpeningHoursAsync(CancellationToken.None);
        public Task GetOpeningHoursAsync(CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Get, "api/opening-hours", null, cancellationToken);

        public Task XmlAsync(JobType jobType, Job body) => XmlAsync(jobType, body, CancellationToken.None);
        /// <summary>
        /// The job type goes as its number in the query and the job as JSON in the body.
        /// </summary>
        public Task XmlAsync(JobType jobType, Job body, CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Post, "api/jobs/xml?jobType=" + (int)jobType, body, cancellationToken);

        public Task DataAsync() => DataAsync(CancellationToken.None);
        public Task DataAsync(CancellationToken cancellationToken) =>
            SendAsync(HttpMethod.Get, "api/data", null, cancellationToken);

        public Task UploadAsync(int? checkoutNumber, FileParameter file) => UploadAsync(checkoutNumber, file, CancellationToken.None);
        /// <summary>
        /// The file's stream is sent as it is; a ContentType that does not parse as a media type
        /// makes MediaTypeHeaderValue.Parse throw before any request is sent.
        /// </summary>
        public async Task UploadAsync(int? checkoutNumber, FileParameter file, CancellationToken cancellationToken)
        {
            using var content = new MultipartFormDataContent();
            var part = new StreamContent(file.Data);
            if (file.ContentType != null)
            {
                part.Headers.ContentType = MediaTypeHeaderValue.Parse(file.ContentType);
            }
            content.Add(part, "file", file.FileName ?? "file");

            // The form is the whole body, so this goes straight to the raw SendAsync instead of
            // the JSON helper.
            var url = "api/checkouts/upload" + (checkoutNumber.HasValue ? "?checkoutNumber=" + checkoutNumber.Value : "");
            using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            await SendAsync(request, cancellationToken);
        }

        private async Task<ICollection<T>> GetAsync<T>(string url, CancellationToken cancellationToken)
        {
            var text = await SendAsync(HttpMethod.Get, url, null, cancellationToken);
            // Every list route is read as a JSON array; a body of literal null yields an empty
            // list instead of null, and a body that is not an array makes Newtonsoft throw.
            return JsonConvert.DeserializeObject<List<T>>(text) ?? new List<T>();
        }

        private Task<string> SendAsync(HttpMethod method, string url, object? body, CancellationToken cancellationToken)
        {
            // A null body leaves the request without content, which is how all GET routes here are
            // sent.
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return SendAsync(request, cancellationToken);
        }

        private async Task<string> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Disposing the request also disposes its content once the answer is read, so a
            // request message is used for one call only.
            using (request)
            {
                // The token file is read on every request, so a token stored by an earlier login
                // applies to the next call without a new client; with no file there is no
                // Authorization header.
                if (File.Exists(TokenPath))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", File.ReadAllText(TokenPath).Trim());
                }

                using var response = await _httpClient.SendAsync(request, cancellationToken);
                // The body is read before the status check so that an error answer's text ends up
                // in ApiException.Response.
                var text = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    throw new ApiException("The HTTP status code of the response was not expected (" + (int)response.StatusCode + ").",
                        (int)response.StatusCode, text);
                }
                return text;
            }
        }

        private static void StoreToken(string responseText)
        {
            // An empty answer, or one that is not a JSON object, such as an array or plain text,
            // keeps the current token.
            if (string.IsNullOrWhiteSpace(responseText) || !responseText.TrimStart().StartsWith('{'))
            {
                return;
            }

            // The property name is matched case-insensitively, so token and Token both count; a
            // malformed object still throws from JObject.Parse even though the call itself
            // succeeded.
            var token = JObject.Parse(responseText).GetValue("token", StringComparison.OrdinalIgnoreCase)?.ToString();
            if (!string.IsNullOrEmpty(token))
            {
                // File.WriteAllText does not create folders, so the scale folder is made first; an
                // existing token is overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(TokenPath)!);
                File.WriteAllText(TokenPath, token);
            }
        }
    }
}
