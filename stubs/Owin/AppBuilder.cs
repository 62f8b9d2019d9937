// Stand-in for the OWIN startup interface (package Owin) and Web API's UseWebApi extension: keeps what the host needs.
using System.Collections.Generic;
using System.Web.Http;

namespace Owin
{
    /// <summary>What a Startup's Configuration method is handed; the host reads its Properties.</summary>
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }

    public static class WebApiAppBuilderExtensions
    {
        internal const string HttpConfigurationKey = "webapi.HttpConfiguration";

        /// <summary>Hands the Web API configuration to the host, which serves it.</summary>
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            app.Properties[HttpConfigurationKey] = configuration;
            return app;
        }
    }

    internal sealed class AppBuilder : IAppBuilder
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
