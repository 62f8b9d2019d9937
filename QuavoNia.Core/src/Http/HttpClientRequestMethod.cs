/*
 * The HTTP verbs a request can use: POST, PUT, GET and DELETE.
 */
namespace QuavoNia.Core.Http
{
    public enum HttpClientRequestMethod
    {
        Post,
        Put,
        Get,
        Delete
    }
}
