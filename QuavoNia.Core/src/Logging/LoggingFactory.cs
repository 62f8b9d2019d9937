/*
 * Holds the replaceable factory for named logger contexts; by default it ignores the name and
 * returns the shared no-op logger.
 */
using System;

namespace QuavoNia.Core.Logging
{
    public static class LoggingFactory
    {
        public static Func<string, LoggerContext> NewLoggerContext = _ => NullLogger.GetNullLogger(); 
    }
}
