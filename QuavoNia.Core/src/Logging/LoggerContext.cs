/*
 * Holds a logger name and one delegate for each log operation. As a struct, a copy with a delegate
 * reassigned does not change the original. Calling a delegate that was never assigned throws
 * NullReferenceException.
 */
using System;

namespace QuavoNia.Core.Logging
{
    public struct LoggerContext
    {
        string _loggerName;

        public string LoggerName
        {
            get { return _loggerName; }
            set { _loggerName = value; }
        }

        public Action<string> LogInfo;
        public Action<string> LogDebug;
        public Action<string> LogInfoIfDebugger;
        public Action<string> LogWarn;
        public Action<Exception> LogException;
        public Action<string> LogExceptionMessage;
        public Action<string, Exception> LogExceptionMessageAndException;
        public Action CloseLog;
    }
}
