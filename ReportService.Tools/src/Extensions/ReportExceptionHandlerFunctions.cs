/*
 * Runs a delegate and swallows any exception: it is logged, then passed to
 * ExceptionDisplayProvider if one is assigned, and the generic form returns default(T), so callers
 * cannot tell a failure from a genuine default result.
 */
using System;
using QuavoNia.Core.Logging;

namespace ReportService.Tools.Extensions
{
    public static class ReportExceptionHandlerFunctions
    {
        /// <summary>
        /// Static and shared across all callers; while it is null, failures are only logged.
        /// </summary>
        public static Action<Exception> ExceptionDisplayProvider;

        public static void WrapInExceptionHandler(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ex.LogException();
                ExceptionDisplayProvider?.Invoke(ex);
            }
        }

        public static T WrapInExceptionHandler<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                ex.LogException();
                ExceptionDisplayProvider?.Invoke(ex);
                return default(T);
            }
        }
    }
}
