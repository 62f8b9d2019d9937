/*
 * Turns an exception into text: one line per message, or blocks of message, stack trace and an
 * 80-dash rule. Both public methods walk the InnerException chain through IterException. A null
 * exception gives an empty string.
 */
using System;
using System.Text;

namespace QuavoNia.Core.Logging
{
    public static class LoggingFormatFunctions
    {
        public static string GetExceptionMessages(this Exception ex)
        {
            var sb = new StringBuilder();
            if (ex is AggregateException aggregateException)
            {
                // Flatten unwraps nested AggregateExceptions, and each resulting inner exception
                // then has its own InnerException chain written out. The outer aggregate's own
                // message is not included.
                foreach (var iterEx in aggregateException.Flatten().InnerExceptions)
                {
                    IterExceptionMessages(iterEx, message => sb.AppendLine(message));
                }
            }
            else
            {
                IterExceptionMessages(ex, message => sb.AppendLine(message));
            }
            return sb.ToString();
        }

        public static string GetExceptionFullStackTrace(this Exception ex)
        {
            var sb = new StringBuilder();
            // Only the InnerException chain is followed here, so an AggregateException contributes
            // just itself and its first inner exception, not its other inner exceptions.
            IterException(
                ex,
                e =>
                {
                    sb.AppendLine($"{e.Message}:");
                    sb.AppendLine(e.StackTrace);
                    sb.AppendLine("".PadRight(80, '-'));
                });
            return sb.ToString();
        }

        private static void IterExceptionMessages(this Exception ex, Action<string> action)
        {
            if (ex == null) return;
            IterException(ex, e => { action(e.Message); });
        }

        private static void IterException(this Exception ex, Action<Exception> action)
        {
            // Walks from the given exception down to the innermost one, calling action on each
            // level in that order.
            for (var ptr = ex; ptr != null; ptr = ptr.InnerException)
            {
                action(ptr);
            }
        }
    }
}
