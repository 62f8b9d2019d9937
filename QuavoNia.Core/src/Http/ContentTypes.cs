/*
 * Holds MIME content type constants, with JSON as its only entry.
 */
namespace QuavoNia.Core.Http
{
    public static class ContentTypes
    {
        public const string Json = "application/json";
    }
}
