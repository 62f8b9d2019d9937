/*
 * Creates a RateLimitContext from an execution count, window seconds and throttle seconds.
 */
namespace QuavoNia.Core.Tools
{
	public static class RateLimiterFunctions
	{
		public static RateLimitContext NewRateLimitContext(this int maxExecutions, int windowSizeSeconds, int throttlePeriodSeconds) =>
			new RateLimitContext(maxExecutions, windowSizeSeconds, throttlePeriodSeconds);
	}
}
