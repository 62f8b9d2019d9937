/*
 * Helpers for HttpClient setup. GetHttpClientFunc hands out a factory that reuses one client, and
 * the two extension methods fill in default request headers without overwriting any already set.
 * Both return the client so they can be chained after the factory call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace QuavoNia.Core.Http
{
    public static class HttpClientFunctions
    {
        /// <summary>
        /// Each call to this method captures its own variable, so every returned delegate creates
        /// one client on first use and returns that same instance afterwards. Separate delegates
        /// never share a client.
        /// </summary>
        public static Func<HttpClient> GetHttpClientFunc()
        {
            HttpClient httpClient = null;
            return () =>
                   {
                       if (httpClient != null) return httpClient;
                       httpClient = new HttpClient();
                       return httpClient;
                   };
        }

        public static HttpClient AddAuthorizationHeader(this HttpClient httpClient, string authorizationHeader)
        {
            // The header string is parsed as scheme and parameter, so "Bearer abc" becomes scheme
            // Bearer with parameter abc. A blank string, or an Authorization value already on the
            // client, leaves the client untouched.
            if (AuthorizationHeaderProvided(authorizationHeader) && AuthorizationHeaderNotYetAssigned(httpClient))
                httpClient.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(authorizationHeader);
            return httpClient;
        }

        public static HttpClient AddAdditionalHeaders(this HttpClient httpClient, Dictionary<string, string> additionalHeaders)
        {
            // A null dictionary makes the ?. comparison false, so null and empty both skip the
            // loop.
            if (additionalHeaders?.Count > 0)
                foreach (var additionalHeader in additionalHeaders)
                {
                    // Keys already present keep their existing values; a duplicate is skipped, not
                    // appended.
                    if (httpClient.DefaultRequestHeaders.Contains(additionalHeader.Key)) continue;
                    httpClient.DefaultRequestHeaders.Add(additionalHeader.Key, additionalHeader.Value);
                }
            return httpClient;
        }

        private static bool AuthorizationHeaderNotYetAssigned(HttpClient httpClient) => httpClient.DefaultRequestHeaders.Authorization == null;

        private static bool AuthorizationHeaderProvided(string authorizationHeader) => !string.IsNullOrWhiteSpace(authorizationHeader);
    }
}
