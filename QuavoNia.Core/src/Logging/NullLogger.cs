/*
 * A shared logger context whose delegates all do nothing. It is the default that LoggingFactory
 * returns, so logging calls succeed with no output.
 */
namespace QuavoNia.Core.Logging
{
    public static class NullLogger
    {
        public static LoggerContext GetNullLogger() => LoggerContext;

        /// <summary>
        /// One static instance serves every caller. Each delegate is set to a no-op, so no delegate
        /// the logging methods call is left null.
        /// </summary>
        private static readonly LoggerContext LoggerContext = new LoggerContext()
                                                              {
                                                                  CloseLog = () => {},
                                                                  LogInfo = message => { },
                                                                  LogWarn = message => { },
                                                                  LogDebug = message => { },
                                                                  LogInfoIfDebugger = message => { },
                                                                  LogException = exception => { },
                                                                  LogExceptionMessage = message => { },
                                                                  LogExceptionMessageAndException = (message, exception) => { }
                                                              };
    }
}
