/*
 * Selects whether cached entries expire on a sliding or an absolute schedule.
 */
namespace QuavoNia.Core.Tools
{
    public enum CacheExpiryPolicy
    {
        Sliding,
        Absolute
    }
}
