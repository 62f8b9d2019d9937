/*
 * Blocking loop helpers that run an action and then wait a fixed number of milliseconds, until a
 * predicate turns false or forever. LoopUntilCancellationRequest builds on LoopWhileTrue. It
 * passes cancellation as the predicate and runs the action only once the time from getWaitUntil
 * has passed. Exceptions from the action are logged under the loop's name and passed to an
 * optional handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuavoNia.Core.ExceptionHandling;
using QuavoNia.Core.Logging;

namespace QuavoNia.Core.Lists
{
    public static class LoopFunctions
    {
        /// <summary>
        /// Never returns normally; an exception from action propagates and ends the loop.
        /// </summary>
        public static void InfiniteLoop(this int withMillisecondsDelay, Action action)
        {
            while (true)
            {
                action();
                Thread.Sleep(withMillisecondsDelay);
            }
        }

        public static void InfiniteLoop(this int withMillisecondsDelay)
        {
            while (true)
                Thread.Sleep(withMillisecondsDelay);
        }

        public static void LoopWhileTrue(this int withMillisecondsDelay, Func<bool> predicate, Action action)
        {
            // The predicate is checked before each action, so an initially false or null predicate
            // runs nothing. The delay also follows the last action.
            while (predicate != null && predicate())
            {
                action();
                Thread.Sleep(withMillisecondsDelay);
            }
        }

        public static void LoopWhileTrue(this int withMillisecondsDelay, Func<bool> predicate)
        {
            while (predicate != null && predicate())
                Thread.Sleep(withMillisecondsDelay);
        }

        /// <summary>
        /// The loop runs on a thread-pool task, but Task.WaitAll blocks the caller until it ends.
        /// An exception from predicate or action is rethrown wrapped in an AggregateException.
        /// </summary>
        public static void LoopWhileTrueAsync(this int withMillisecondsDelay, Func<bool> predicate, Action action)
        {
            var task = Task.Run(async () =>
            {
                while (predicate != null && predicate())
                {
                    action();
                    await Task.Delay(withMillisecondsDelay);
                }
            });

            Task.WaitAll(task);
        }

        public static void LoopUntilCancellationRequest(this CancellationToken cancellationToken, string loopName,
                                                        Func<DateTime> getWaitUntil, Action          action,
                                                        Action<Exception> onException = null, int withMillisecondsDelay = 1000,
                                                        bool reEvaluateWaitUntil = false)
        {
            // Starts one second in the past so the first pass runs the action immediately.
            var waitUntil = DateTime.Now.AddSeconds(-1);

            // Cancellation is checked only between passes, so it can take up to
            // withMillisecondsDelay to be noticed; the sleep itself is not interrupted.
            withMillisecondsDelay.LoopWhileTrue(() => { return !cancellationToken.IsCancellationRequested; }, () =>
            {
                // With reEvaluateWaitUntil set, waitUntil is refreshed on every pass, so a changed
                // schedule takes effect before the time check.
                if (reEvaluateWaitUntil)
                    reevaluateWaitUntil();

                // Example: if getWaitUntil returns now plus 60 seconds, later passes every 1000 ms
                // skip the action until those 60 seconds have passed.
                if (DateTime.Now > waitUntil)
                    action.TryCatchFinally(
                                           exception =>
                                           {
                                               // Logged with loopName so failures from separate
                                               // loops can be told apart, then forwarded to the
                                               // caller's handler if one is given.
                                               exception.LogException(loopName);
                                               onException?.Invoke(exception);
                                           },
                                           reevaluateWaitUntil);
            });

            void reevaluateWaitUntil()
            {
                // With no getWaitUntil, waitUntil stays in the past and the action runs on every
                // pass.
                if (getWaitUntil == null)
                    return;

                waitUntil = getWaitUntil();
            }
        }
    }
}
