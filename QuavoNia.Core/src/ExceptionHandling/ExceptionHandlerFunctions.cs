/*
 * Runs actions under several exception-handling patterns: a retry loop driven by a list of delays
 * in seconds, try/catch and try/catch/finally wrappers, and helpers that build delay lists. In the
 * retry loop each exception is logged, then the context's WhatShouldHappenFunc decides whether to
 * sleep and retry, rethrow, or return quietly. The generic overload captures the func's value
 * through a closure passed to the void overload.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using QuavoNia.Core.Http;
using QuavoNia.Core.Lists;
using QuavoNia.Core.Logging;
using CSharpFunctionalExtensions;

// ReSharper disable InvertIf
namespace QuavoNia.Core.ExceptionHandling
{
    public static class ExceptionHandlerFunctions
    {
        /// <summary>
        /// Each RetryWithDelay failure sleeps for the head of the delay list and moves on to its
        /// tail, so the list length caps the retries. With the default 10, 20, 30, 60, 120 list, an
        /// action that keeps failing runs six times and waits 240 seconds in total; the sixth
        /// failure throws a wrapping exception with the last one as inner.
        /// </summary>
        public static void TransientExceptionHandler(TransientExceptionHandlerContext context, Action action)
        {
            var retryDelayHead = FunctionalList.ofEnumerable(context.DelaysInSeconds);
            var keepRetrying = true;
            while (keepRetrying)
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    exception.LogException();

                    // think very carefully about this 'defaulting'
                    ExceptionRetryMode whatShouldHappen = context.WhatShouldHappenFunc?.Invoke(exception) ?? ExceptionRetryMode.RetryWithDelay;

                    switch (whatShouldHappen)
                    {
                        case ExceptionRetryMode.RetryWithDelay:
                            if (retryDelayHead.IsEmpty)
                            {
                                LoggingFunctions.LogInfo($"End of retry loop for '{context.ProcessName}'. Aborting process.");
                                throw new Exception($"'{context.ProcessName}' failed after retry.", exception);
                            }

                            Thread.Sleep(TimeSpan.FromSeconds(retryDelayHead.Head));
                            retryDelayHead = retryDelayHead.Tail;

                            LoggingFunctions.LogInfo($"Retrying '{context.ProcessName}' after exception...");
                            break;
                        case ExceptionRetryMode.Throw:
                            // Rethrows the original exception with its stack trace and without
                            // consuming a delay.
                            throw;
                        case ExceptionRetryMode.SilentReturn:
                            // Clearing the flag makes the continue below end the loop, so the
                            // method returns normally as if the action had succeeded.
                            keepRetrying = false;
                            break;
                        default:
                            // Reached only for values outside the enum's named members.
                            throw new ArgumentOutOfRangeException();
                    }
                    continue; // Retry
                }
                // Reached only after the action completes without throwing.
                break;
            }
        }


        [Pure]
        public static T TransientExceptionHandler<T>(TransientExceptionHandlerContext context, Func<T> func)
        {
            // Stays default(T) when the loop ends through SilentReturn, so the caller gets null or
            // zero rather than an exception.
            T result = default(T);
            TransientExceptionHandler(context, () => { result = func(); } );
            return result;
        }

        /// <summary>
        /// Example:
        /// ExceptionHandlerFunctions.TryCatch(()=>{ /* doSomething */}, (exception)=>{ /* process exception */ });
        /// </summary>
        public static void TryCatch(Action action, Action<Exception> exceptionHandler)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                exceptionHandler(exception);
            }
        }

        /// <summary>
        /// Logs before calling the handler; an exception thrown by the handler itself escapes to
        /// the caller.
        /// </summary>
        public static void TryCatchWithLogging(Action action, Action<Exception> exceptionHandler)
        {
            TryCatch(action, (exception) =>
            {
                exception.LogException();
                exceptionHandler(exception);
            });
        }

        /// <summary>
        /// Example:
        /// ExceptionHandlerFunctions.TryCatch(()=>{ /* doSomething */}, (exception)=>{ /* process exception */ }, ()=>{ /* execute finally */ });
        /// </summary>
        public static void TryCatch(Action action, Action<Exception> exceptionHandler, Action finallyHandler)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                exceptionHandler(exception);
            }
            finally
            {
                finallyHandler();
            }
        }

        /// <summary>
        /// Example:
        /// ExceptionHandlerFunctions.TryCatchFinally(() => { this.LogDebugLine("z Something"); throw new Exception("Something bad happened."); }, (exception) => { this.LogDebugLine("Exception: " + exception.Message); }, () => { this.LogDebugLine("Finally"); });
        /// </summary>
        public static void TryCatchFinally(this Action doAction, [CanBeNull] Action<Exception> onException, [CanBeNull] Action onFinally)
        {
            // onException runs before the logging, so if it throws, the original exception is not
            // logged and the new one propagates after onFinally runs.
            try
            {
                doAction();
            }
            catch (Exception exception)
            {
                onException?.Invoke(exception);
                exception.LogException();
            }
            finally
            {
                onFinally?.Invoke();
            }
        }

        /// <summary>
        /// Delays in seconds, allowing five retries that wait 240 seconds in all (10+20+30+60+120).
        /// </summary>
        public static FunctionalList<int> GetDefaultDelayStrategy() => new[] { 10, 20, 30, 60, 2 * 60 }.GetDelayStrategy();
        public static FunctionalList<int> GetDelayStrategy(this System.Collections.Generic.IEnumerable<int> delays) => FunctionalList.ofEnumerable(delays);
    }
}
