/*
 * Turns exceptions into CSharpFunctionalExtensions failure results whose message comes from a
 * format string and the exception message, and unwraps a result to its value or default.
 */
using System;
using QuavoNia.Core.Logging;
using CSharpFunctionalExtensions;
using JetBrains.Annotations;

namespace QuavoNia.Core.ExceptionHandling
{
    public static class ResultFunctions
    {
        /// <summary>
        /// A failed Result returned by func passes through unchanged; only a thrown exception
        /// becomes a new failure. For example, the format "Load failed: {0}" with message "timeout"
        /// gives "Load failed: timeout".
        /// </summary>
        [Pure]
        [NotNull]
        public static Result<T> Try<T>([NotNull] Func<Result<T>> func, string exceptionMessageFormatString = "{0}") {
            try
            {
                return func();
            }
            catch (Exception exception)
            {
                // The format string should contain {0} for the exception message; the default
                // gives the exception message itself.
                return Result.Failure<T>(string.Format(exceptionMessageFormatString, exception.Message));
            }
        }

        [Pure]
        [NotNull]
        public static Result<T> Try<T>([NotNull] Func<T> func, string exceptionMessageFormatString = "{0}") {
            try
            {
                return Result.Success(func());
            }
            catch (Exception exception)
            {
                return Result.Failure<T>(string.Format(exceptionMessageFormatString, exception.Message));
            }
        }

        [Pure]
        [NotNull]
        public static Result<T> TryCatchWithLogging<T>([NotNull] Func<Result<T>> func, string exceptionMessageFormatString = "{0}")
        {
            try
            {
                return func();
            }
            catch (Exception exception)
            {
                // The format string and the exception are logged as two separate entries.
                exceptionMessageFormatString.LogException();
                exception.LogException();
                return Result.Failure<T>(string.Format(exceptionMessageFormatString, exception.Message));
            }
        }

        [Pure]
        [CanBeNull]
        public static T ValueOrDefault<T>([CanBeNull] this Result<T> result)
        {
            // A failure yields default(T), such as null or 0, so a failed result and a successful
            // default value look the same.
            return result.IsSuccess ? result.Value : default(T);
        }
    }
}
