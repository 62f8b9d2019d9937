using System;
using System.Threading;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Lists;
using QuavoNia.Core.RunAsync;

namespace ReportService.Utilities.Extensions
{
    public static class AsyncToolFunctions
    {
        /// <summary>
        ///     Run an async in the background, producing no return value. The async must be 'normal' and capable of finishing
        ///     without calling back after its finished.
        /// </summary>
        public static void RunAsync(Action<CancellationToken> asyncAction)
        {
            // Any exception escaping the async is logged here and swallowed, so callers never see
            // it and a failed run simply returns.
            AsyncFunctions.RunAsync(token =>
            {
                try
                {
                    asyncAction(token);
                }
                catch (Exception ex)
                {
                    LoggingFunctions.LogException(ex);
                }
            });
        }

        /// <summary>
        /// The delay is added to the current local time when each wait is computed, so a value of
        /// zero or below schedules the next pass immediately.
        /// </summary>
        public static void RunAsyncForever(int queueProcessDelaySeconds, Action<CancellationToken> asyncAction)
        {
            // Run the code until its requested to stop
            RunAsync(token => LoopFunctions.LoopUntilCancellationRequest(token,
                "RunAsyncForever",
                () => DateTime.Now.AddSeconds(queueProcessDelaySeconds),
                () =>
                {
                    // Run the passed in action.
                    asyncAction(token);
                }));
        }
    }
}
