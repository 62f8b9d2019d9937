// Stand-in for Microsoft.Owin.Hosting's WebApp: serves a Startup's Web API configuration through HttpListener and Web API's HttpServer.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>Creates the Startup, runs its Configuration(IAppBuilder) and serves the result on url until disposed.</summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var startup = Activator.CreateInstance(typeof(TStartup));
            var configure = typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                            ?? throw new MissingMethodException(typeof(TStartup).FullName, "Configuration(IAppBuilder)");
            var app = new AppBuilder();
            configure.Invoke(startup, new object[] { app });
            // Only the HttpConfiguration handed to UseWebApi is served, and other middleware added
            // in Configuration never runs. Katana's WebApp.Start, by contrast, builds and runs the
            // whole OWIN pipeline.
            if (!app.Properties.TryGetValue(WebApiAppBuilderExtensions.HttpConfigurationKey, out var config))
                throw new InvalidOperationException("The Startup did not call UseWebApi.");
            return new ListenerHost(url, (HttpConfiguration)config);
        }
    }

    internal sealed class ListenerHost : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpMessageInvoker _invoker;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public ListenerHost(string url, HttpConfiguration config)
        {
            _invoker = new HttpMessageInvoker(new HttpServer(config), disposeHandler: true);
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) when (!_listener.IsListening) { return; }
                catch (HttpListenerException) { continue; }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                using (var request = ToRequestMessage(context.Request))
                using (var reply = await _invoker.SendAsync(request, _stop.Token).ConfigureAwait(false))
                {
                    await CopyResponse(reply, response).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    response.StatusCode = 500;
                    var body = System.Text.Encoding.UTF8.GetBytes(ex.Message);
                    response.ContentType = "text/plain; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception) { /* the connection is gone */ }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { /* the connection is gone */ }
            }
        }

        private static HttpRequestMessage ToRequestMessage(HttpListenerRequest source)
        {
            var request = new HttpRequestMessage(new HttpMethod(source.HttpMethod), source.Url);
            if (source.HasEntityBody) request.Content = new StreamContent(source.InputStream);
            foreach (var name in source.Headers.AllKeys)
            {
                var values = source.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                    request.Content?.Headers.TryAddWithoutValidation(name, values);
            }
            return request;
        }

        private static async Task CopyResponse(HttpResponseMessage reply, HttpListenerResponse response)
        {
            response.StatusCode = (int)reply.StatusCode;
            if (reply.ReasonPhrase != null) response.StatusDescription = reply.ReasonPhrase;
            var headers = reply.Headers.AsEnumerable();
            if (reply.Content != null) headers = headers.Concat(reply.Content.Headers);
            foreach (var header in headers)
            {
                var value = string.Join(", ", header.Value);
                switch (header.Key.ToLowerInvariant())
                {
                    case "content-type": response.ContentType = value; break;
                    case "content-length": case "transfer-encoding": case "connection": case "keep-alive": break;
                    default: response.Headers[header.Key] = value; break;
                }
            }
            if (reply.Content == null) { response.ContentLength64 = 0; return; }
            var body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            response.ContentLength64 = body.Length;
            await response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Close();
            _invoker.Dispose();
        }
    }
}
