/*
 * Wraps the launcher's REST API: launcher info for self-update, server time, key and welcome
 * activations, session upload, cookie-based auth calls, tariffs, user info and games. Before
 * sending, each request method reads IsInternetAvailable, which re-probes the /time endpoint at
 * most every 10 seconds; when the server is unreachable the method returns a fallback (null,
 * false, local time or a NetworkError result) instead of sending. Each probe also switches
 * _requestTimeout between 10 s and 2 s and, on success, stores an encrypted last-online stamp
 * through ISaverLoader. All requests go through the NetworkService retry helpers on one
 * RestClient, and that client's cookie container carries whatever SetAuthToken and AddCookie put
 * into it. The constructor builds the client first, then probes, then loads launcher info, and
 * that order matters.
 */
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Configs;
using ApiSeldaBex.Entities.KeyActivationResults.Abstractions;
using ApiSeldaBex.Entities.KeyActivationResults.Enums;
using ApiSeldaBex.Entities.Responses;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.SelfUpdating;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using Unity;

namespace SeldaBex.Modules.Api.Services
{
    public class ApiService : NetworkService, IApiService, IUpdateInfoProvider
    {
        private const int RequestTimeout = 10000; // 10s timeout for normal requests
        private const int RequestTimeoutWhenNoInternet = 2000; // 2s timeout when internet is missing (aggressive fail-fast)
        /// <summary>
        /// The single client for every call, built in the constructor from the injected base URI;
        /// its cookie container is the one the cookie methods read and write.
        /// </summary>
        private readonly RestClient _apiRest;
        /// <summary>
        /// Starts at 10000 and is reset by every probe: 10000 when the server answered, 2000 when
        /// it did not. Only GetLauncherInfo and UploadSessions copy it onto their requests.
        /// BuildApiRestClient reads it once, before the constructor's probe, so the client's
        /// MaxTimeout stays 10000.
        /// </summary>
        private int _requestTimeout = RequestTimeout;
        /// <summary>
        /// Filled by the first GetLauncherInfo call that returns a non-null value and kept from
        /// then on. Version, PackageLink, ExeFileName and ChangeLogLink read it.
        /// </summary>
        private LauncherInfo _launcherInfo;
        private readonly CultureInfo _cultureInfo;
        private readonly ISaverLoader _saverLoader;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IEncriptionService _encriptionService;

        private bool _noInternetSetted = false;
        /// <summary>
        /// Created by BuildApiRestClient and handed to the client, so cookies added here go out
        /// with every request to the base host.
        /// </summary>
        private CookieContainer _cookiesContainer;
        private bool _isInternetAvailable;
        /// <summary>
        /// MinValue makes a read with no prior check probe at once, although the constructor's
        /// setter already stamps a time.
        /// </summary>
        private DateTime _lastInternetCheck = DateTime.MinValue;
        public bool IsInternetAvailable
        {
            get
            {
                // Re-probes only when the cached answer is older than 10 s. For example, after a
                // check at t=0 s, a read at t=5 s returns the cached value, while a read at t=11 s
                // sends a new /time request with the 2 s probe timeout.
                if ((DateTime.Now - _lastInternetCheck).TotalSeconds > 10)
                {
                    _isInternetAvailable = HasInternet();
                    _lastInternetCheck = DateTime.Now;
                }
                return _isInternetAvailable;
            }
            // Setting the value also stamps the check time, so the constructor's 3 s probe result
            // is reused for the next 10 s instead of probing again.
            private set
            {
                _isInternetAvailable = value;
                _lastInternetCheck = DateTime.Now;
            }
        }

        public DateTime? LastOnlineDate
        {
            get
            {
                // Stored under the key "LastOnlineDate", the same key the setter writes.
                var val = _saverLoader.GetKeyValue(nameof(LastOnlineDate));
                if (string.IsNullOrEmpty(val))
                    return null;

                try
                {
                    // Uses the device identifier as the key, as the setter does. If decryption
                    // succeeds but the text is not a date, the plain-text fallback in the catch is
                    // not tried.
                    var decrypted = _encriptionService.Decrypt(val, _deviceInfoService.GetDeviceUniqueIdentifier());
                    if (DateTime.TryParse(decrypted, out var dt))
                        return dt;
                }
                catch
                {
                    // Backward compatibility if saved previously as plain text
                    if (DateTime.TryParse(val, out var plainDt))
                        return plainDt;
                }
                // Reached when the decrypted text is not a date, or when decryption throws and the
                // raw value is not a date either.
                return null;
            }
            private set
            {
                if (!value.HasValue)
                {
#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
                    _saverLoader.SetKeyValue(nameof(LastOnlineDate), null);
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.
                }
                else
                {
                    // The round-trip "O" format keeps the full date, time and kind, so TryParse in
                    // the getter can read the value back.
                    var enc = _encriptionService.Encrypt(value.Value.ToString("O"), _deviceInfoService.GetDeviceUniqueIdentifier());
                    _saverLoader.SetKeyValue(nameof(LastOnlineDate), enc);
                }
            }
        }

        public Version Version
        {
            get
            {
                // Null until launcher info has been fetched. Version.Parse throws if the server's
                // version text is not in dotted numeric form.
                if (_launcherInfo?.Version == null)
                    return null;
                return Version.Parse(_launcherInfo.Version);
            }
        }

        public string PackageLink => _launcherInfo.PackageLink.ToString();

        public string ExeFileName => _launcherInfo.ExeFileName;

        public string ChangeLogLink => _launcherInfo.ChangeLogLink;

        /// <summary>
        /// apiBaseUri is resolved by the container under the name "ApiBaseUri". The client must
        /// exist before the probe, and the probe must run before GetLauncherInfo, which skips its
        /// request when offline.
        /// </summary>
        public ApiService([Dependency("ApiBaseUri")] string apiBaseUri, 
                          CultureInfo cultureInfo, 
                          ISaverLoader saverLoader, 
                          IDeviceInfoService deviceInfoService,
                          IEncriptionService encriptionService)
        {
            _cultureInfo = cultureInfo;
            _saverLoader = saverLoader;
            _deviceInfoService = deviceInfoService;
            _encriptionService = encriptionService;
            _apiRest = BuildApiRestClient(apiBaseUri);

            // Initial check during startup (top-level service used by selfupdater)
            IsInternetAvailable = HasInternet(3000); // Give it 3s at most at startup
            Log.Information("Initial Internet Check: {IsAvailable}", IsInternetAvailable);

            if (!IsInternetAvailable)
            {
                _requestTimeout = RequestTimeoutWhenNoInternet;
            }
            else
            {
                _requestTimeout = RequestTimeout;
            }

            // Loads launcher info eagerly so the update properties are filled as soon as the
            // service is resolved. When offline this leaves them empty, and a later
            // GetLauncherInfo call fetches again.
            GetLauncherInfo();
        }

        /// <summary>
        /// The default 2000 ms is used by the cached getter; the constructor passes 3000. Besides
        /// returning reachability, the method sets _requestTimeout and, when the server is
        /// reachable, writes a new LastOnlineDate.
        /// </summary>
        private bool HasInternet(int timeoutMs = RequestTimeoutWhenNoInternet)
        {
            try
            {
                // Create a fast request with very short timeout for availability check
                var request = new RestRequest("/time", Method.Get) { Timeout = TimeSpan.FromMilliseconds(timeoutMs) };
                var response = _apiRest.Get(request);
                
                // 401 and 403 count as online because the server answered, even though it refused
                // the call. A null response or any other failed status counts as offline.
                bool available = response != null && (response.IsSuccessful || response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden);
                if (available)
                {
                    _requestTimeout = RequestTimeout; // Restore full timeout
                    LastOnlineDate = DateTime.Now; // Stamp grace-period timer!
                }
                else
                {
                    _requestTimeout = RequestTimeoutWhenNoInternet;
                    Log.Information("API Server is NOT reachable at {Url}. Response Status: {Status}", _apiRest.Options.BaseUrl, response?.StatusCode);
                }
                return available;
            }
            catch (Exception ex) when (ex.Message.Contains("Unauthorized") || ex.Message.Contains("Forbidden"))
            {
                _requestTimeout = RequestTimeout; // Restore full timeout
                LastOnlineDate = DateTime.Now; // Stamp grace-period timer!
                return true;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a timeout or a connection error, switches the two
                // requests that use _requestTimeout to the 2 s fail-fast value.
                _requestTimeout = RequestTimeoutWhenNoInternet;
                Log.Information(ex, "Exception during API Server availability check.");
                return false;
            }
        }

        public LauncherInfo GetLauncherInfo()
        {
            // Only a non-null result is cached, so a fetch that failed or got a 404 (both give
            // null) is repeated on the next call.
            if (_launcherInfo != null) return _launcherInfo;

            if (!IsInternetAvailable)
            {
                Log.Information("Internet is not available. Skipping GetLauncherInfo.");
                return null;
            }

            var launcherVersion = GetLauncherFileVersion();
            var request = new RestRequest($"/LaucnherInfo/{launcherVersion}/{_cultureInfo.Name}");
            request.Timeout = TimeSpan.FromMilliseconds(_requestTimeout);
            // maxAttempts 3 allows up to 4 sends. A 404 returns null at once without a retry.
            _launcherInfo = SavedJsonHttpRequest<LauncherInfo>(_apiRest, Method.Get, request, "Getting Launcher Info", 3);
            return _launcherInfo;
        }

        /// <summary>
        /// Returns the local clock on every failure path, so callers always get a time. This
        /// request is sent once and is not routed through the retry helpers.
        /// </summary>
        public DateTime GetServerTime()
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Returning local time instead of server time.");
                return DateTime.Now;
            }

            var request = new RestRequest("/time", Method.Get);
            RestResponse response;
            try
            {
                // The client throws on any failed answer, such as a server gone inside the 10 s
                // reachability window.
                response = _apiRest.Get(request);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to get server time. Returning local time.");
                return DateTime.Now;
            }
            if (response == null || !response.IsSuccessful)
            {
                Log.Warning("Failed to get server time. Returning local time.");
                return DateTime.Now;
            }
            // The body must be a JSON date, such as a quoted ISO string; anything else makes
            // DeserializeObject throw to the caller.
            return JsonConvert.DeserializeObject<DateTime>(response.Content);
        }

        /// <summary>
        /// Sends the key in the path and the caller's local balance as a query value, retrying up
        /// to 3 times. SavedHttpRequest passes 401 and 403 through, so their body is also read as a
        /// KeyActivationBase. When every send fails, the result is a NetworkError that carries the
        /// key.
        /// </summary>
        public KeyActivationBase ActivateKey(string key, int localBalance)
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping ActivateKey.");
                return new KeyActivationBase() { ResultType = KeyActivationResultType.NetworkError, ErrorMessage = "No internet connection", Key = key};
            }

            var request = new RestRequest($"activations/{key}");
            request.AddQueryParameter("localBalance", localBalance);
            var response = SavedHttpRequest(_apiRest, Method.Post, request, $"Sending request for activate key {key}", 3);
            if (response == null)
                return new KeyActivationBase() { ResultType = KeyActivationResultType.NetworkError, ErrorMessage = "Response is null", Key = key};
            var result = JsonConvert.DeserializeObject<KeyActivationBase>(response.Content);
            return result;
        }

        public KeyActivationBase ActivateWelcomeKey()
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping ActivateWelcomeKey.");
                return new KeyActivationBase() { ResultType = KeyActivationResultType.NetworkError, ErrorMessage = "No internet connection" };
            }

            var request = new RestRequest($"activations/welcome");
            // maxAttempts 0 means exactly one send; a failed send is not repeated.
            var response = SavedHttpRequest(_apiRest, Method.Post, request, $"Sending request for activate welcome key", 0);
            if (response == null)
                return new KeyActivationBase() { ResultType = KeyActivationResultType.NetworkError, ErrorMessage = "Response is null" };
            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;
            var result = JsonConvert.DeserializeObject<KeyActivationBase>(response.Content);
            return result;
        }

        /// <summary>
        /// Sends the sessions as a JSON body with one retry, so up to 2 sends. Only a 200 answer
        /// counts as uploaded. A 401 or 403 is returned by SavedHttpRequest but fails the status
        /// check, so the method returns false. Success also refreshes LastOnlineDate.
        /// </summary>
        public bool UploadSessions(List<SessionData> closedAndNotUploadedSessions, int localBalance)
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping UploadSessions.");
                return false;
            }

            Log.Information("Uploading {Count} sessions to server. LocalBalance: {Balance}", closedAndNotUploadedSessions.Count, localBalance);
            var request = new RestRequest("/sessions/upload");
            request.Timeout = TimeSpan.FromMilliseconds(_requestTimeout); 
            request.AddQueryParameter("localBalance", localBalance);
            request.AddJsonBody(closedAndNotUploadedSessions);
            var response = SavedHttpRequest(_apiRest, Method.Post, request, $"Upload sessions", 1);
            if (response == null)
            {
                Log.Information("UploadSessions: Response is null.");
                return false;
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Log.Information("UploadSessions: Unexpected status code {StatusCode}.", response.StatusCode);
                return false;
            }
            LastOnlineDate = DateTime.Now;
            Log.Information("UploadSessions: Success.");
            return true;
        }

        /// <summary>
        /// Runs from the constructor before the probe, while _requestTimeout still holds its
        /// initial 10000, so MaxTimeout is 10000 ms. ThrowOnAnyError makes the client throw on
        /// failures, which is why HasInternet and GetServerTime catch exceptions.
        /// </summary>
        private RestClient BuildApiRestClient(string baseUrl)
        {
            // Assigns the shared cookie field, so this must run before SetAuthToken, AddCookie or
            // GetCookie.
            _cookiesContainer = new CookieContainer();
            var client = new RestClient(new RestClientOptions(baseUrl)
            {
                ThrowOnAnyError = true,
                MaxTimeout = _requestTimeout,
                CookieContainer = _cookiesContainer
            });
            client.AddDefaultHeader("User-Agent", "Aldezo Launcher");
            return client;
        }

        /// <summary>
        /// Reads the FileVersion of the entry executable, not of this library's assembly;
        /// GetLauncherInfo puts it in the request path.
        /// </summary>
        private static string GetLauncherFileVersion()
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;
        }

        public void SetAuthToken(string token)
        {
            // The token travels as cookie "j" on path "/" for the API host, so every later request
            // through _apiRest sends it.
            _cookiesContainer.Add(new Cookie("j", token, "/", _apiRest.Options.BaseUrl.Host));
        }

        public void AddCookie(string name, string value)
        {
            _cookiesContainer.Add(new Cookie(name, value, "/", _apiRest.Options.BaseUrl.Host));
        }

        /// <summary>
        /// Uses the method the caller set on the request and allows one retry. Returns null when
        /// offline or when both sends fail; a 401 or 403 response is returned as is.
        /// </summary>
        public RestResponse Execute(RestRequest request)
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping Execute.");
                return null;
            }
            // Sent with the method the request itself carries.
            return SavedHttpRequest(_apiRest, request.Method, request, "Executing manual RestRequest", 1);
        }

        /// <summary>
        /// Copies the query parameters onto the request and parses only a 200 body. A 401 or 403, a
        /// failed send, or a body that cannot be parsed all give null; only a thrown error is
        /// logged as an error.
        /// </summary>
        public AuthResponse? SendAuthGet(string resource, params QueryParameter[] queryParams)
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping SendAuthGet ({Resource}).", resource);
                return null;
            }

            try
            {
                var request = new RestRequest(resource, Method.Get);
                foreach (var param in queryParams)
                    request.AddParameter(param);
                
                var response = SavedHttpRequest(_apiRest, Method.Get, request, $"Auth GET request: {resource}", 1);
                if (response == null || response.StatusCode != HttpStatusCode.OK)
                    return null;
                return JsonConvert.DeserializeObject<AuthResponse>(response.Content);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Auth request failed ({Resource}).", resource);
                return null;
            }
        }

        /// <summary>
        /// Behaves the same as SendAuthGet, except that it uses POST and serializes body as JSON.
        /// </summary>
        public AuthResponse? SendAuthPost<T>(string resource, T body, params QueryParameter[] queryParams) where T : class
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping SendAuthPost ({Resource}).", resource);
                return null;
            }

            try
            {
                var request = new RestRequest(resource, Method.Post);
                foreach (var param in queryParams)
                    request.AddParameter(param);
                
                request.AddJsonBody(body);
                var response = SavedHttpRequest(_apiRest, Method.Post, request, $"Auth POST request: {resource}", 1);
                if (response == null || response.StatusCode != HttpStatusCode.OK)
                    return null;
                return JsonConvert.DeserializeObject<AuthResponse>(response.Content);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Auth request failed ({Resource}).", resource);
                return null;
            }
        }

        public string GetCookie(string name)
        {
            // Null when the cookie is absent.
            return _cookiesContainer.GetCookies(_apiRest.Options.BaseUrl)[name]?.Value;
        }

        /// <summary>
        /// Unwraps the Tarifs list from a TarifsResponse. Allows up to 4 sends and returns null
        /// when offline or when every send fails.
        /// </summary>
        public List<TarifInfo> GetTarifs()
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping GetTarifs.");
                return null;
            }

            var request = new RestRequest("tarifs");
            var response = SavedHttpRequest(_apiRest, Method.Get, request, "Sending request for get tarifs", 3);
            if (response == null)
                return null;
            return JsonConvert.DeserializeObject<TarifsResponse>(response.Content).Tarifs;
        }

        public UserInfoResponse GetUserInfo()
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping GetUserInfo.");
                return null;
            }

            var request = new RestRequest("userinfo");
            var response = SavedHttpRequest(_apiRest, Method.Get, request, "Sending request for get user info", 3);
            if (response == null)
                return null;
            return JsonConvert.DeserializeObject<UserInfoResponse>(response.Content);
        }

        public IEnumerable<GameV2> GetGames()
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping GetGames.");
                return null;
            }

            var request = new RestRequest("games");
            var response = SavedHttpRequest(_apiRest, Method.Get, request, "Sending request for get games", 3);
            // Unlike GetTarifs and GetUserInfo, this method also checks IsSuccessful, so a 401 or
            // 403 yields null instead of a parsed body.
            if (response == null || !response.IsSuccessful)
                return null;
            return JsonConvert.DeserializeObject<List<GameV2>>(response.Content);
        }

        public ActivateGameResponse ActivateGameKey(string key)
        {
            if (!IsInternetAvailable)
            {
                Log.Information("Internet is NOT available. Skipping ActivateGameKey.");
                return new ActivateGameResponse().WithError(ActivateGameErrorTypes.Unknown, "No internet connection");
            }

            var request = new RestRequest($"GamesActivations");
            // The key goes in a query parameter named "key", so NetworkService masks its value in
            // the network log's URL and parameter lines.
            request.AddQueryParameter("key", key);
            // Up to 4 sends; a missing response maps to Unknown so callers always get an
            // object back.
            var response = SavedHttpRequest(_apiRest, Method.Post, request, $"Sending request for activate key {key}", 3);

            if (response == null)
                return new ActivateGameResponse().WithError(ActivateGameErrorTypes.Unknown, "Response is null");

            var result = JsonConvert.DeserializeObject<ActivateGameResponse>(response.Content);
            return result;
        }
    }
}
