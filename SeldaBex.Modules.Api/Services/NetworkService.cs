/*
 * Supplies the HTTP helpers that ApiService builds on: SavedHttpRequest returns the raw response,
 * and SavedJsonHttpRequest returns the body deserialized to T. Both execute the request, write it
 * and its response to a separate daily network log, turn failed answers into exceptions, and call
 * themselves again with a higher attempt count until the retries are spent, then return null or
 * default. They differ in what they let through: SavedHttpRequest passes 401 and 403 to the caller
 * to judge, while SavedJsonHttpRequest treats 404 as an empty result and does not retry JSON it
 * cannot read. Query and parameter values whose names look secret are masked in the log.
 */
using RestSharp;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonException = Newtonsoft.Json.JsonException;

namespace SeldaBex.Modules.Api.Services
{
    /// <summary>
    /// Base for HTTP calls with recursive retry and request/response logging to a separate network
    /// log, with secret values masked.
    /// </summary>
    public abstract class NetworkService
    {
        /// <summary>
        /// Parameters whose name holds one of these (authorization headers, tokens, keys, codes) are
        /// logged masked.
        /// </summary>
        private static readonly string[] SecretNames = { "authorization", "token", "key", "code", "secret", "password" };
        private const string Masked = "***";

        /// <summary>
        /// A Serilog logger separate from the global Log used for retry messages. It writes one
        /// file per day, keeps 31 files and caps each file at 1 GB; since rolling on the size limit
        /// is not enabled, Serilog stops writing to a day's file once it reaches the cap.
        /// </summary>
        private static readonly ILogger NetworkLogger = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .WriteTo.File("logs/network.log",
                rollingInterval: RollingInterval.Day,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                retainedFileCountLimit: 31,
                fileSizeLimitBytes: 1024 * 1024 * 1024) // 1 GB
            .CreateLogger();

        /// <summary>
        /// attempts counts earlier sends from 0, so the total number of sends is maxAttempts + 1.
        /// For example, with maxAttempts 3 the sends carry attempts 0, 1, 2 and 3, and after the
        /// fourth failure the method returns null. The same RestRequest object is sent again on
        /// each retry.
        /// </summary>
        protected RestResponse? SavedHttpRequest(RestClient client, Method method, RestRequest request, string comment, int maxAttempts, int attempts = 0)
        {
            try
            {
                LogRequest(client, method, request, comment, attempts);

                var response = client.Execute(request, method);

                LogResponse(response);

                // A null response is returned at once and is not retried.
                if (response == null)
                {
                    Log.Error("SavedHttpRequest: Response is null for {Comment}", comment);
                    return null;
                }
                else if (!response.IsSuccessful && response.StatusCode != HttpStatusCode.Forbidden &&
                         response.StatusCode != HttpStatusCode.Unauthorized)
                {
                    // Failed statuses other than 401 and 403 become exceptions so they reach the
                    // retry path in the catch below. The client's own exception is rethrown when
                    // it has one.
                    if (response.ErrorException != null)
                        throw response.ErrorException;
                    else
                        throw new Exception($"Request failed with status {response.StatusCode}. Content: {response.Content}");
                }

                return response;
            }
            catch (Exception ex)
            {
                if (attempts < maxAttempts)
                {
                    Log.Information(ex, "Failed request ({comment}) ({attempts}). Repeat.", comment, attempts);
                    // The recursion depth is bounded by maxAttempts, and there is no delay between
                    // sends.
                    return SavedHttpRequest(client, method, request, comment, maxAttempts, attempts + 1);
                }
                else
                {
                    Log.Information(ex, "Failed request ({comment}) ({attempts}). Return null.", comment, attempts);
                    return null;
                }
            }
        }

        /// <summary>
        /// Отправить запрос и попытаться преобразовать ответ в соответсвующий тип.
        /// </summary>
        /// <typeparam name="T">Ожидаемый тип данных в ответе запроса.</typeparam>
        /// <param name="client">Экземпляр RestClient.</param>
        /// <param name="method">Метод запроса.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="comment">Комментарий о запросе для логов.</param>
        /// <param name="maxAttempts">Количество магсимального числа повторений запроса в случае неудачного ответа.</param>
        /// <param name="attempts">Текущее кол-во выполненных попыток.</param>
        /// <returns>Тип данных ответа ожидаемого типа.</returns>
        protected T? SavedJsonHttpRequest<T>(RestClient client, Method method, RestRequest request, string comment, int maxAttempts, int attempts = 0)
        {
            try
            {
                LogRequest(client, method, request, comment, attempts);

                var response = client.Execute(request, method);

                LogResponse(response);

                // Unlike SavedHttpRequest, this method treats 401 and 403 as failures, so they are
                // retried.
                if (response == null || !response.IsSuccessful)
                {
                    // A 404 means there is nothing to read, so default(T) is returned at once with
                    // no retry.
                    if (response?.StatusCode == HttpStatusCode.NotFound)
                        return default;
                    else
                    {
                        if (response?.ErrorException != null)
                            throw response.ErrorException;
                        else
                            throw new Exception($"Request failed with status {response?.StatusCode}. Content: {response?.Content}");
                    }
                }
                // A response that arrives but cannot be deserialized is not sent again: the same
                // answer would come back.
                return JsonConvert.DeserializeObject<T>(response.Content);
            }
            catch (JsonException ex)
            {
                Log.Error(ex, "Failed request ({comment}) ({attempts}): the answer cannot be read. Return default(T).", comment, attempts);
                return default(T);
            }
            catch (Exception ex)
            {
                // Every other exception, whether thrown by the client or built above, follows the
                // same count rule as SavedHttpRequest: maxAttempts 3 means up to 4 sends.
                if (attempts < maxAttempts)
                {
                    Log.Information(ex, "Failed request ({comment}) ({attempts}). Repeat.", comment, attempts);
                    return SavedJsonHttpRequest<T>(client, method, request, comment, maxAttempts, attempts + 1);
                }
                else
                {
                    Log.Information(ex, "Failed request ({comment}) ({attempts}). Return default(T).", comment, attempts);
                    return default(T);
                }
            }
        }

        private void LogRequest(RestClient client, Method method, RestRequest request, string comment, int attempts)
        {
            // The URL's query and the parameters are logged with their secret values masked.
            var fullUri = client.BuildUri(request);
            NetworkLogger.Information("--- REQUEST START ({Comment}) ---", comment);
            NetworkLogger.Information("Attempt: {Attempts}", attempts);
            NetworkLogger.Information("Method: {Method}", method);
            NetworkLogger.Information("URL: {Url}", MaskQuery(fullUri));

            // Only the first RequestBody parameter is written.
            var bodyParam = request.Parameters.FirstOrDefault(p => p.Type == ParameterType.RequestBody);
            if (bodyParam != null)
            {
                NetworkLogger.Information("Body: {Body}", bodyParam.Value);
            }

            // Every parameter that is not the body is written with its type, and IsSecret decides
            // masking by the parameter's name alone.
            var otherParams = request.Parameters.Where(p => p.Type != ParameterType.RequestBody).ToList();
            if (otherParams.Any())
            {
                foreach (var param in otherParams)
                {
                    NetworkLogger.Information("Param ({Type}): {Name} = {Value}", param.Type, param.Name, IsSecret(param.Name) ? Masked : param.Value);
                }
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test, so names such as Authorization,
        /// access_token or apiKey are masked. A null name is never treated as secret.
        /// </summary>
        private static bool IsSecret(string name) =>
            name != null && SecretNames.Any(s => name.Contains(s, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Rebuilds the URL with each secret query value replaced; for example,
        /// .../GamesActivations?key=ABC becomes .../GamesActivations?key=***. Names are unescaped
        /// before the test, and other values are kept as they appear. A URL without a query is
        /// returned unchanged.
        /// </summary>
        private static string MaskQuery(Uri uri)
        {
            if (string.IsNullOrEmpty(uri.Query))
                return uri.ToString();
            var pairs = uri.Query.TrimStart('?').Split('&')
                .Select(p => IsSecret(Uri.UnescapeDataString(p.Split('=')[0])) ? p.Split('=')[0] + "=" + Masked : p);
            // GetLeftPart(Path) drops the original query and any fragment, and the masked pairs
            // are then appended.
            return uri.GetLeftPart(UriPartial.Path) + "?" + string.Join("&", pairs);
        }

        private void LogResponse(RestResponse response)
        {
            NetworkLogger.Information("--- RESPONSE ---");
            // For a null response only the warning is written; the END marker is skipped.
            if (response == null)
            {
                NetworkLogger.Warning("Response is NULL");
                return;
            }

            // Logs the status both by name and by number, for example NotFound (404).
            NetworkLogger.Information("Status Code: {StatusCode} ({IntStatusCode})", response.StatusCode, (int)response.StatusCode);
            NetworkLogger.Information("Response Content: {Content}", response.Content);

            if (response.ErrorException != null)
            {
                NetworkLogger.Error(response.ErrorException, "Response Error");
            }
            NetworkLogger.Information("--- REQUEST END ---");
        }
    }
}
