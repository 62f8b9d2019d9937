/*
 * Carries one HTTP call's state: request and response, a client factory, a cancellation token, a
 * handler choosing the retry mode, the caught exception, and the retry delays.
 */
using System;
using System.Net.Http;
using System.Threading;

namespace QuavoNia.Core.Http
{
    public struct HttpClientRequestContext
    {
        public HttpClientRestRequest HttpClientRestRequest;

        public HttpClientRestResponse HttpClientRestResponse;

        public Func<HttpClient> GetHttpClient;

        public CancellationToken CancellationToken;

        public Func<Exception, HttpResponseMessage, ExceptionRetryMode> ExceptionHandler;

        public Exception RequestException;

        public int[] RetryDelays;
    }
}
