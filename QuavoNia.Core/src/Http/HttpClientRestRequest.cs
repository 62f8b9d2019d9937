/*
 * Describes an outgoing REST call: endpoint, authentication header, method, content type, body
 * text and any extra named headers.
 */
using System.Collections.Generic;

namespace QuavoNia.Core.Http
{
    public struct HttpClientRestRequest
    {
        public string EndPointAddress;

        public string AuthenticationHeader;

        public HttpClientRequestMethod RequestType;

        public string ContentType;

        public string Content;

        public Dictionary<string, string> AdditionalHeaders;
    }
}
