/*
 * Connects log4net to the core LoggingFactory through a delegate that turns a log name into a
 * LoggerContext of logging callbacks. Configuration is deferred: the delegate runs its configure
 * step, either programmatic appenders or an XML file, on the first logger it hands out and never
 * again. The bind methods install a fresh delegate globally, while NewLoggerContext keeps one
 * cached delegate of its own.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace QuavoNia.Log4Net.Logging
{
    public static class Log4NetLoggingFactory
    {
        public static Log4NetDefaultConfig DefaultConfig(
            string logFileRootPath,
            string logFileName = "log.txt",
            string logName = "LOG")
        {
            // Levels references the shared DefaultLevels array, so changing its elements changes
            // every default config.
            return new Log4NetDefaultConfig
            {
                LogFileRootPath = logFileRootPath,
                LogFileName = logFileName,
                LogName = logName,
                Levels = DefaultLevels,
                AddFileAppender = true,
                AddConsoleAppender = true
            };
        }

        public static void BindLog4Net(Log4NetDefaultConfig log4NetDefaultConfig)
        {
            // Each bind builds a new delegate with its own completion flag, so binding again
            // reconfigures log4net on the next logger request.
            LoggingFactory.NewLoggerContext = GetLoggerFactoryFunction(log => log.ConfigureLog(log4NetDefaultConfig));
        }


        public static readonly Level[] DefaultLevels = new[] { Level.Info, Level.Debug, Level.Warn, Level.Error };


        public static LoggerContext NewLoggerContext(
            string logFileRootPath,
            string logFileName = "log.txt",
            string logName = "LOG")
        {
            return NewLoggerContext(DefaultConfig(logFileRootPath, logFileName, logName));
        }

        /// <summary>
        /// Kept apart from the delegate installed by BindLog4Net, so using both paths configures
        /// log4net once for each of them.
        /// </summary>
        private static Func<string, LoggerContext> _loggerFactoryFunction;

        /// <summary>
        /// Every call shares one factory, so only the first call configures log4net; later calls
        /// get their named logger on the same appenders.
        /// </summary>
        public static LoggerContext NewLoggerContext(Log4NetDefaultConfig log4NetDefaultConfig)
        {
            // For any config after the first, the paths, flags and Levels are ignored and only
            // LogName is used.
            _loggerFactoryFunction ??= GetLoggerFactoryFunction(log => log.ConfigureLog(log4NetDefaultConfig));
            return _loggerFactoryFunction.Invoke(log4NetDefaultConfig.LogName);
        }


        /// <summary>
        /// An empty root path reads log4net.config from the process's current directory.
        /// </summary>
        public static void BindLog4Net(string configFileRootPath = "")
        {
            LoggingFactory.NewLoggerContext = GetLoggerFactoryFunction(log => log.ConfigureLog(configFileRootPath));
        }

        private static Func<string, LoggerContext> GetLoggerFactoryFunction(Func<ILog, ILog> configureLoggerFunc)
        {
            // The flag and lock live in the closure, one pair per delegate. The flag is set only
            // after configuring returns, so a configure step that throws leaves it false and the
            // next call tries again. The lock stops concurrent first calls from configuring twice.
            var configurationIsComplete = false;
            var configurationLock = new object();

            return logName =>
            {
                // Blank names fall back to "LOG" for the log4net logger, but LoggerName below
                // keeps the caller's original value.
                var logger = LogManager.GetLogger(string.IsNullOrWhiteSpace(logName) ? "LOG" : logName);

                lock (configurationLock)
                    if (!configurationIsComplete)
                    {
                        logger = configureLoggerFunc.Invoke(logger);
                        configurationIsComplete = true;
                    }

                return new LoggerContext
                {
                    LoggerName = logName,
                    LogInfo = message => logger.Info(message),
                    LogWarn = message => logger.Warn(message),
                    LogDebug = message => logger.Debug(message),
                    LogInfoIfDebugger = message =>
                    {
                        // Checked on every message, so attaching a debugger later turns these
                        // messages on.
                        if (Debugger.IsAttached)
                        logger.Info(message);
                    },
                    LogException = exception => logger.Error(exception),
                    LogExceptionMessage = message => logger.Error(message),
                    LogExceptionMessageAndException = (message, exception) => logger.Error(message, exception)
                };
            };
        }

        private static ILog ConfigureLog(this ILog log, Log4NetDefaultConfig log4NetDefaultConfig)
        {
            // The cast exposes AddAppender, which the ILogger interface lacks.
            var logger = (log4net.Repository.Hierarchy.Logger)LogManager.GetLogger("").Logger;

            IAppender consoleAppender = null;
            IAppender fileAppender = null;

            if (log4NetDefaultConfig.AddConsoleAppender)
            {
                consoleAppender = log4NetDefaultConfig.NewConsoleAppender();
                logger.AddAppender(consoleAppender);
            }

            if (log4NetDefaultConfig.AddFileAppender)
            {
                fileAppender = log4NetDefaultConfig.NewFileAppender();
                logger.AddAppender(fileAppender);
            }

            // Appenders left null because their flag is off are filtered out; with both flags off
            // an empty array is passed.
            BasicConfigurator.Configure(new[] { consoleAppender, fileAppender }.Where(appender => appender != null).ToArray());
            return log;
        }

        private static ILog ConfigureLog(this ILog log, string configFileRootPath)
        {
            var configFilePath = "log4net.config";
            if (configFileRootPath.IsNotNullOrWhiteSpace())
            {
                // Only an explicit root is checked for existence; the config file itself is not
                // checked here.
                if (!FolderFunctions.FolderExists(configFileRootPath))
                    throw new Exception($"Log4Net configFileRootPath '{configFileRootPath}' not found.");

                configFilePath = Path.Combine(configFileRootPath, configFilePath);
            }

            var configFileInfo = new FileInfo(configFilePath);
            XmlConfigurator.Configure(configFileInfo);

            return log;
        }
    }
}
