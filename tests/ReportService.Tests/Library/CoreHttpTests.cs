/*
 * Tests ExecuteHttpRequest, the request runner driven by HttpClientRequestContext, against local
 * HTTP servers. Server wraps an HttpListener on a loopback port, records every request with its
 * body, and passes each response to a callback together with a 1-based counter, so a test can
 * answer each attempt differently. One test uses a raw TcpListener so it can reset a connection.
 * Covered are request shaping, retry after an exception or a 429, cancellation during a retry
 * wait, and how ExceptionHandler's retry mode decides between throwing and returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using QuavoNia.Core.Http;
using Xunit;

namespace ReportService.Tests.Library
{
    // HttpClientRequestFunctions.ExecuteHttpRequest against an HttpListener on 127.0.0.1.
    public class CoreHttpTests
    {
        public CoreHttpTests() => TestEnvironment.Start();

        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<(HttpListenerRequest Request, string Body)> Requests = new List<(HttpListenerRequest, string)>();
            /// <summary>
            /// Prefixes must end with '/', and the port is fixed when the server is constructed.
            /// </summary>
            public readonly string Url = $"http://127.0.0.1:{TestEnvironment.FreePort()}/";

            // respond gets the 1-based request number.
            public Server(Action<int, HttpListenerResponse> respond)
            {
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // Requests are handled one at a time in arrival order, so the counter equals the
                // attempt number; Close in Dispose makes GetContext throw, which ends the loop.
                Task.Run(() =>
                {
                    try
                    {
                        for (var i = 1; ; i++)
                        {
                            var context = _listener.GetContext();
                            // The body is read before respond runs, so it is captured whatever the
                            // callback does with the response.
                            lock (Requests) Requests.Add((context.Request, new StreamReader(context.Request.InputStream).ReadToEnd()));
                            respond(i, context.Response);
                        }
                    }
                    catch (Exception) { /* stopped */ }
                });
            }

            public void Dispose() => _listener.Close();
        }


        private static void Answer(HttpListenerResponse response, int status, string body, string contentType = "text/plain")
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            // Status and content type are set before anything is written, because headers go out
            // with the first body bytes; disposing the writer closes the output stream.
            using (var writer = new StreamWriter(response.OutputStream)) writer.Write(body);
            response.Close();
        }

        /// <summary>
        /// A GET with no body; a null retryDelays is passed through unchanged.
        /// </summary>
        private static HttpClientRequestContext NewContext(string url, int[] retryDelays = null) => new HttpClientRequestContext
        {
            GetHttpClient = HttpClientFunctions.GetHttpClientFunc(),
            HttpClientRestRequest = new HttpClientRestRequest { EndPointAddress = url, RequestType = HttpClientRequestMethod.Get },
            RetryDelays = retryDelays
        };

        [Fact]
        public async Task ExecuteHttpRequest_PostsJsonWithHeaders_AndReturnsTheResponse()
        {
            using (var server = new Server((_, response) => Answer(response, 201, "{\"accepted\":true}", "application/json")))
            {
                // The retry delays are never used here, because the first attempt succeeds, as the
                // single recorded request confirms.
                var context = await new HttpClientRequestContext
                {
                    GetHttpClient = HttpClientFunctions.GetHttpClientFunc(),
                    HttpClientRestRequest = new HttpClientRestRequest
                    {
                        EndPointAddress = server.Url + "api/TextMessage/PostMessage",
                        RequestType = HttpClientRequestMethod.Post,
                        ContentType = ContentTypes.Json,
                        Content = "{\"Message\":\"hi\"}",
                        AuthenticationHeader = "Bearer lib-token",
                        AdditionalHeaders = new Dictionary<string, string> { ["X-Api-Key"] = "lib-key" }
                    },
                    RetryDelays = new[] { 1, 2 }
                }.ExecuteHttpRequest();

                Assert.Equal(HttpStatusCode.Created, context.HttpClientRestResponse.StatusCode);
                Assert.True(context.HttpClientRestResponse.IsSuccessStatusCode);
                Assert.Equal("application/json", context.HttpClientRestResponse.ContentType);
                Assert.Equal("{\"accepted\":true}", context.HttpClientRestResponse.Content);

                var (request, body) = Assert.Single(server.Requests);
                Assert.Equal("POST", request.HttpMethod);
                Assert.Equal("/api/TextMessage/PostMessage", request.Url.AbsolutePath);
                // StartsWith, because a charset parameter may follow the media type.
                Assert.StartsWith("application/json", request.ContentType);
                Assert.Equal("Bearer lib-token", request.Headers["Authorization"]);
                Assert.Equal("lib-key", request.Headers["X-Api-Key"]);
                Assert.Equal("{\"Message\":\"hi\"}", body);
            }
        }

        [Fact]
        public async Task ExecuteHttpRequest_ExceptionOnFirstAttempt_RetriesAfterTheDelay()
        {
            // A raw listener: the first connection is reset without an answer, the second is answered.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var served = Task.Run(() =>
            {
                // A linger time of zero makes closing send a reset instead of a normal close, so
                // the client sees a connection error rather than an empty answer.
                using (var first = listener.AcceptTcpClient()) first.Client.LingerState = new LingerOption(true, 0);
                using (var second = listener.AcceptTcpClient())
                {
                    var stream = second.GetStream();
                    var reader = new StreamReader(stream);
                    // Reads the request headers up to the blank line; a GET has no body to read.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Content-Length 6 matches "second", and Connection: close ends the exchange.
                    var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 6\r\nConnection: close\r\n\r\nsecond");
                    stream.Write(answer, 0, answer.Length);
                }
            });
            try
            {
                // A single delay of 0 seconds allows the retry without waiting.
                var context = await NewContext($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/", new[] { 0 }).ExecuteHttpRequest();

                // Shows that both connections were accepted.
                Assert.True(served.Wait(5000));
                Assert.Null(context.RequestException);
                Assert.Equal("second", context.HttpClientRestResponse.Content);
            }
            finally
            {
                // Stopping the listener also unblocks the serving task if the client never
                // connected.
                listener.Stop();
            }
        }

        [Fact]
        public async Task ExecuteHttpRequest_TooManyRequests_WaitsRetryAfterAndRetriesWithoutUsingDelays()
        {
            using (var server = new Server((n, response) =>
            {
                if (n == 1)
                {
                    // Asks the client to wait 1 second before asking again.
                    response.AddHeader("Retry-After", "1");
                    Answer(response, 429, "slow down");
                }
                else Answer(response, 200, "done");
            }))
            {
                var watch = Stopwatch.StartNew();
                // No exception delays at all: a 429 does not consume one.
                var context = await NewContext(server.Url, new int[0]).ExecuteHttpRequest();

                // Two requests despite an empty delay list, and at least 0.9 seconds elapsed,
                // which leaves room for timer resolution on the 1-second Retry-After.
                Assert.Equal(2, server.Requests.Count);
                Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(0.9), watch.Elapsed.ToString());
                Assert.Equal(HttpStatusCode.OK, context.HttpClientRestResponse.StatusCode);
                Assert.Equal("done", context.HttpClientRestResponse.Content);
            }
        }

        [Fact]
        public async Task ExecuteHttpRequest_CancelledWhileWaitingToRetry_ReturnsAtOnce()
        {
            using (var cancellation = new System.Threading.CancellationTokenSource())
            {
                // Nothing listens, so the first attempt fails and a 60-second retry wait begins;
                // cancelling after 1 second must cut it short, and staying under 30 seconds proves
                // it was.
                var context = NewContext($"http://127.0.0.1:{TestEnvironment.FreePort()}/", new[] { 60 });
                context.CancellationToken = cancellation.Token;
                cancellation.CancelAfter(1000);
                var watch = Stopwatch.StartNew();

                // Awaited directly, so the test also fails if cancellation surfaces as an
                // exception.
                await context.ExecuteHttpRequest();

                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), watch.Elapsed.ToString());
            }
        }

        /// <summary>
        /// Without a handler the default throws "after retry"; Throw throws at once; SilentReturn
        /// returns the context instead of throwing.
        /// </summary>
        [Theory]
        [InlineData(null, "Http request failed after retry.")]
        [InlineData(ExceptionRetryMode.Throw, "Http request failed.")]
        [InlineData(ExceptionRetryMode.SilentReturn, null)]
        public async Task ExecuteHttpRequest_NothingListening_FollowsTheHandlersRetryMode(ExceptionRetryMode? mode, string expectedMessage)
        {
            var context = NewContext($"http://127.0.0.1:{TestEnvironment.FreePort()}/", new int[0]);
            // The handler ignores both arguments and always answers with the mode under test.
            if (mode.HasValue) context.ExceptionHandler = (_, __) => mode.Value;

            if (expectedMessage != null)
            {
                var ex = await Assert.ThrowsAsync<Exception>(() => context.ExecuteHttpRequest());
                Assert.Equal(expectedMessage, ex.Message);
                // The connection failure is kept as the inner exception.
                Assert.NotNull(ex.InnerException);
            }
            else
            {
                var result = await context.ExecuteHttpRequest();
                Assert.NotNull(result.RequestException);
                // HttpClientRestResponse is read without a null check, so it must exist even when
                // no answer arrived.
                Assert.Null(result.HttpClientRestResponse.Content);
            }
        }
    }
}
