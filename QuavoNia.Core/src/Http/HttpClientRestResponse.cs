/*
 * Holds a response's content type, body text, status code and success flag.
 */
using System.Net;

namespace QuavoNia.Core.Http
{
    public struct HttpClientRestResponse
    {
        public string ContentType;

        public string Content;

        public HttpStatusCode StatusCode;

        public bool IsSuccessStatusCode;
    }
}
