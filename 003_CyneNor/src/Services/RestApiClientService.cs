/*
 * Singleton that sends GET requests to the game server's REST API and deserializes the JSON
 * replies. GetAsyncRaw builds the URL and sends the request through AuthTokenService when
 * authentication is required. It turns an HTTP failure, an empty body or any exception into a
 * logged default(T). GetAsync adds a business check on top: if the response type's Success
 * property is not true, it logs the ErrorDetail and returns null. Callers see null for every kind
 * of failure and must check for it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyneNor.Server;

namespace CyneNor.Services
{
    public sealed class RestApiClientService
    {
        private static readonly RestApiClientService _current = new RestApiClientService();
        public static RestApiClientService Current => _current;

        private RestApiClientService()
        {
        }

        public async Task<T> GetAsyncRaw<T>(string apiPath, IDictionary<string, string> queryParams = null, bool requiresAuth = true)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string url = BuildUrl(apiPath, queryParams);
                    // With authentication, AuthTokenService receives this client and the finished
                    // URL to send the request. Without it, the plain client sends it directly.
                    HttpResponseMessage response = requiresAuth
                        ? await AuthTokenService.Current.GetAsync(client, url)
                        : await client.GetAsync(url);

                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.Log((string.Format("REST GET failed. Url: {0}. HTTP {1} {2}", url, (int)response.StatusCode, response.ReasonPhrase)), null, false);
                        return default(T);
                    }

                    string responseContent = await response.Content.ReadAsStringAsync();
                    // A success status with a blank body is treated as no data and never reaches
                    // Json.NET.
                    if (string.IsNullOrWhiteSpace(responseContent))
                    {
                        return default(T);
                    }

                    return JsonConvert.DeserializeObject<T>(responseContent);
                }
            }
            catch (Exception ex)
            {
                // This catch takes every exception, including the ArgumentException from BuildUrl
                // for a blank path, so callers never get an exception from this method.
                Logger.Log(("REST GET exception for path '" + apiPath + "': " + ex.Message), null, false);
                return default(T);
            }
        }

        public async Task<T> GetAsync<T>(string apiPath, IDictionary<string, string> queryParams = null, bool requiresAuth = true, string operationName = null) where T : class
        {
            T result = await GetAsyncRaw<T>(apiPath, queryParams, requiresAuth);
            if (result == null)
            {
                return default(T);
            }

            if (!HasBusinessSuccess(result, out string errorDetail))
            {
                string operation = string.IsNullOrWhiteSpace(operationName) ? apiPath : operationName;
                Logger.Log(("REST business failure for '" + operation + "'. ErrorDetail: " + errorDetail), null, false);
                return default(T);
            }

            return result;
        }

        /// <summary>
        /// Reflection looks up Success on the declared type T, not on the runtime type. Types
        /// without that property always pass. A Success that is false or not a bool fails, and
        /// ErrorDetail is read if that property exists and holds a string.
        /// </summary>
        private static bool HasBusinessSuccess<T>(T result, out string errorDetail)
        {
            errorDetail = null;
            Type type = typeof(T);
            PropertyInfo successProperty = type.GetProperty("Success");
            if (successProperty == null)
            {
                return true;
            }

            object successValue = successProperty.GetValue(result);
            if (successValue is bool && (bool)successValue)
            {
                return true;
            }

            PropertyInfo errorDetailProperty = type.GetProperty("ErrorDetail");
            errorDetail = errorDetailProperty?.GetValue(result) as string;
            return false;
        }

        private static string BuildUrl(string apiPath, IDictionary<string, string> queryParams)
        {
            if (string.IsNullOrWhiteSpace(apiPath))
            {
                throw new ArgumentException("API path is required.", nameof(apiPath));
            }

            // localhost uses plain HTTP on the configured port; any other server uses HTTPS on the
            // default port.
            string baseUrl = SettingsProgram.ServerIP == "localhost" ? "http://localhost:" + SettingsProgram.Port : "https://" + SettingsProgram.ServerIP;
            string normalizedPath = apiPath.TrimStart('/');
            StringBuilder urlBuilder = new StringBuilder($"{baseUrl}/{normalizedPath}");

            if (queryParams == null || queryParams.Count == 0)
            {
                return urlBuilder.ToString();
            }

            // When the path already has a query, the parameters are appended with & instead of
            // starting a second ?.
            bool hasExistingQuery = normalizedPath.Contains("?");
            urlBuilder.Append(hasExistingQuery ? "&" : "?");

            bool isFirst = true;
            foreach (KeyValuePair<string, string> kvp in queryParams)
            {
                // Entries with empty keys are skipped, and isFirst keeps the separators right even
                // when leading entries are skipped. For example, path "a" with entries x="1 2",
                // ""="y", z=null, in that order, gives "{base}/a?x=1%202&z=".
                if (!string.IsNullOrEmpty(kvp.Key))
                {
                    if (!isFirst)
                    {
                        urlBuilder.Append("&");
                    }

                    string encodedKey = Uri.EscapeDataString(kvp.Key);
                    string encodedValue = Uri.EscapeDataString(kvp.Value ?? string.Empty);
                    urlBuilder.Append($"{encodedKey}={encodedValue}");
                    isFirst = false;
                }
            }

            return urlBuilder.ToString();
        }
    }
}
