/*
 * Choices after a request exception: retry after a delay, throw, or return silently.
 */
namespace QuavoNia.Core.Http
{
    public enum ExceptionRetryMode
    {
        RetryWithDelay,

        Throw,

        SilentReturn
    }
}
