/*
 * Detects HTTP 429 responses and waits before ExecuteHttpRequest sends again.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using QuavoNia.Core.Logging;

namespace QuavoNia.Core.Http
{
    public static class TooManyRequestsFunctions
    {
        public static bool Has429TooManyRequestsStatus(this HttpResponseMessage httpResponseMessage)
        {
            return httpResponseMessage.StatusCode == (HttpStatusCode)429;
        }

        public static async Task Do429TooManyRequestsDelay(this HttpResponseMessage httpResponseMessage)
        {
            // Only the Retry-After delta form is used; a date form or a missing header falls back
            // to 10 seconds.
            var timeSpan = httpResponseMessage.Headers.RetryAfter?.Delta ?? TimeSpan.FromSeconds(10);
            LoggingFunctions.LogInfo($"429 Too many request. Delaying for {timeSpan}");
            // This delay takes no cancellation token.
            await Task.Delay(timeSpan);
        }
    }
}
