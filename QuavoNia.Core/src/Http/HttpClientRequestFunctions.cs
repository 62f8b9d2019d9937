/*
 * Sends an HTTP request described by an HttpClientRequestContext and stores the response on that
 * context, retrying on 429 responses and on exceptions. ExecuteHttpRequest loops over
 * GetHttpResponseMessage. That method builds the client and headers and sends by request method. A
 * 429 waits and loops again, and any other status is read into the context by AddResponse. An
 * exception is logged and stored on the context. Then the context's ExceptionHandler, or
 * RetryWithDelay by default, decides whether to retry after the next delay from a list consumed
 * head by head, throw, or return silently. A cancellation seen after a response or exception
 * returns the context as it stands.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using QuavoNia.Core.Lists;
using QuavoNia.Core.Logging;

namespace QuavoNia.Core.Http
{
    public static class HttpClientRequestFunctions
    {
        /// <summary>
        /// Delays in seconds, used in order, so four retries after exceptions are allowed and the
        /// fifth exception throws.
        /// </summary>
        private static readonly int[] DefaultRetryDelays = { 10, 20, 40, 80 };

        public static async Task<HttpClientRequestContext> ExecuteHttpRequest(this HttpClientRequestContext httpClientRequestContext)
        {
            // An immutable list; each retry replaces it with its tail, so the list's length is the
            // number of exception retries left.
            var retryDelayHead = GetRetryDelays(httpClientRequestContext);
            var retry          = true;

            // Declared outside the loop so the exception handler receives a response. It is null
            // if the first send threw. If a later send throws, it still holds the previous 429
            // response.
            HttpResponseMessage responseMessage = null;

            while (retry)
            {
                try
                {
                    responseMessage = await GetHttpResponseMessage(httpClientRequestContext);

                    if (IsCancellationRequested(httpClientRequestContext))
                        return httpClientRequestContext;

                    // A 429 waits and loops without consuming retryDelayHead, so these retries are
                    // not counted against the delay list, and the wait does not observe the
                    // cancellation token.
                    if (responseMessage.Has429TooManyRequestsStatus())
                        await responseMessage.Do429TooManyRequestsDelay();
                    else
                    {
                        // Every status other than 429, error statuses such as 500 included, ends
                        // the loop as a stored response rather than a retry.
                        httpClientRequestContext = await AddResponse(httpClientRequestContext, responseMessage);
                        return httpClientRequestContext;
                    }
                }
                catch (Exception e)
                {
                    e.LogException();

                    // Cancellation during the send arrives here as an exception; returning before
                    // the next line leaves RequestException unset.
                    if (IsCancellationRequested(httpClientRequestContext))
                        return httpClientRequestContext;

                    // Set before the handler decides, so a SilentReturn hands the context back
                    // with the exception recorded and no new response.
                    httpClientRequestContext.RequestException = e;

                    // With no handler, every non-cancellation exception is retried with delay
                    // until the list runs out.
                    var retryMode = httpClientRequestContext.ExceptionHandler == null
                                        ? ExceptionRetryMode.RetryWithDelay
                                        : httpClientRequestContext.ExceptionHandler(e, responseMessage);

                    switch (retryMode)
                    {
                        case ExceptionRetryMode.RetryWithDelay:
                            // With the default delays, exceptions one to four wait 10, 20, 40 and
                            // 80 seconds; the fifth finds the list empty and throws with the
                            // exception as inner exception.
                            if (retryDelayHead.EndOfDelayReached())
                            {
                                "End of delay loop reached. Aborting".LogInfo();
                                throw new Exception("Http request failed after retry.", e);
                            }

                            // DoDelay waits without blocking the thread, ends early on cancellation
                            // and returns the remaining delays.
                            retryDelayHead = await retryDelayHead.DoDelay(e, httpClientRequestContext.CancellationToken);
                            "Retrying after exception...".LogInfo();
                            // Cleared so that a later successful attempt does not return alongside
                            // an exception from an earlier one.
                            httpClientRequestContext.RequestException = null;
                            break;
                        case ExceptionRetryMode.Throw:
                            throw new Exception("Http request failed.", e);
                        case ExceptionRetryMode.SilentReturn:
                            // Leaves the loop and returns the context with RequestException still
                            // set.
                            retry = false;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            return httpClientRequestContext;
        }

        /// <summary>
        /// Compares exact types, so only an exception whose runtime type is WebException itself
        /// matches; derived types and other exception types return false.
        /// </summary>
        public static bool IsTransientException(this Exception ex)
        {
            var webEx = new[]
            {
                typeof(System.Net.WebException)
            };

            return webEx.Contains(ex.GetType());
        }

        static bool EndOfDelayReached(this FunctionalList<int> retryDelayHead) =>
            retryDelayHead.IsEmpty;

        static async Task<FunctionalList<int>> DoDelay(this FunctionalList<int> retryDelayHead, Exception e, CancellationToken cancellationToken)
        {
            $"Retry after exception {e.Message}. Waiting {retryDelayHead.Head} seconds.".LogInfo();
            // ContinueWith absorbs the cancellation of the delay, so a cancelled wait ends early
            // without throwing. The next send then fails on the cancelled token and returns
            // through the cancellation check.
            await Task.Delay(TimeSpan.FromSeconds(retryDelayHead.Head), cancellationToken).ContinueWith(_ => { });
            // The head has been used, so only the remaining delays are returned.
            return retryDelayHead.Tail;
        }

        static bool IsCancellationRequested(this HttpClientRequestContext httpClientRequestContext) => httpClientRequestContext.CancellationToken.IsCancellationRequested;

        static FunctionalList<int> GetRetryDelays(this HttpClientRequestContext httpClientRequestContext) =>
            httpClientRequestContext.RetryDelays != null
                ? httpClientRequestContext.RetryDelays.ofEnumerable()
                : DefaultRetryDelays.ofEnumerable();
                
        /// <summary>
        /// Runs on every attempt, so headers are applied and, for Post and Put, a new content
        /// object is built each time.
        /// </summary>
        static async Task<HttpResponseMessage> GetHttpResponseMessage(this HttpClientRequestContext httpClientRequestContext)
        {
            var httpClient = httpClientRequestContext
                             .GetHttpClient()
                             .AddAuthorizationHeader(httpClientRequestContext.HttpClientRestRequest.AuthenticationHeader)
                             .AddAdditionalHeaders(httpClientRequestContext.HttpClientRestRequest.AdditionalHeaders);
            var requestUri = httpClientRequestContext.HttpClientRestRequest.EndPointAddress;

            switch (httpClientRequestContext.HttpClientRestRequest.RequestType)
            {
                case HttpClientRequestMethod.Post:
                    return await httpClient.PostAsync(requestUri, httpClientRequestContext.HttpClientRestRequest.GetContent(), httpClientRequestContext.CancellationToken);
                case HttpClientRequestMethod.Put:
                    return await httpClient.PutAsync(requestUri, httpClientRequestContext.HttpClientRestRequest.GetContent(), httpClientRequestContext.CancellationToken);
                case HttpClientRequestMethod.Get:
                    return await httpClient.GetAsync(requestUri, httpClientRequestContext.CancellationToken);
                case HttpClientRequestMethod.Delete:
                    return await httpClient.DeleteAsync(requestUri, httpClientRequestContext.CancellationToken);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// StringContent's default Content-Type is replaced by the parsed ContentType. An
        /// unparsable value throws here, inside the send, and is handled like any request
        /// exception.
        /// </summary>
        static HttpContent GetContent(this HttpClientRestRequest httpClientRestRequest)
        {
            var content = new StringContent(httpClientRestRequest.Content);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(httpClientRestRequest.ContentType);
            return content;
        }

        static async Task<HttpClientRequestContext> AddResponse(this HttpClientRequestContext httpClientRequestContext, HttpResponseMessage httpResponseMessage)
        {
            // The whole body is read as a string before the context is returned. ContentType stays
            // null when the response has no Content-Type header.
            var content = await httpResponseMessage.Content.ReadAsStringAsync();
            httpClientRequestContext.HttpClientRestResponse = new HttpClientRestResponse
            {
                StatusCode        = httpResponseMessage.StatusCode,
                IsSuccessStatusCode = httpResponseMessage.IsSuccessStatusCode,
                ContentType       = httpResponseMessage.Content.Headers.ContentType?.MediaType,
                Content           = content
            };
            return httpClientRequestContext;
        }
    }
}
