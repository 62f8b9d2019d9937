/*
 * String and Exception extension methods that forward to one shared logger context. That context
 * is created lazily from LoggingFactory.NewLoggerContext on first use. Each method calls the
 * matching delegate on the context.
 */
using System;
using System.Runtime.CompilerServices;

namespace QuavoNia.Core.Logging
{
    public static class LoggingFunctions
    {
        private static LoggerContext LoggerContext => DefaultLoggingContext.Value;

        /// <summary>
        /// The factory is read only once, on the first logging call. A NewLoggerContext set after
        /// that has no effect here. The name passed in is "QuavoNia.LoggingFunctions".
        /// </summary>
        private static readonly Lazy<LoggerContext> DefaultLoggingContext = new Lazy<LoggerContext>(
            () => LoggingFactory.NewLoggerContext($"{nameof(QuavoNia)}.{nameof(LoggingFunctions)}"));

        public static void LogInfo(this string message) => LoggerContext.LogInfo(message);

        public static void LogInfoIfDebugger(this string message) => LoggerContext.LogInfoIfDebugger(message);

        public static void LogDebug(this string message) => LoggerContext.LogDebug(message);

        public static void LogWarn(this string message) => LoggerContext.LogWarn(message);

        /// <summary>
        /// The three LogException overloads go to three different delegates: message only, message
        /// with exception, or exception only.
        /// </summary>
        public static void LogException(this string message) => LoggerContext.LogExceptionMessage(message);

        public static void LogException(this Exception ex, string message) => LoggerContext.LogExceptionMessageAndException(message, ex);

        public static void LogException(this Exception ex) => LoggerContext.LogException(ex);
    }
}
