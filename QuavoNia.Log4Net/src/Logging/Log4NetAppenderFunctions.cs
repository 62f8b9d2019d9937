/*
 * Builds ready-to-use log4net appenders from a Log4NetDefaultConfig: a coloured console appender
 * and a file appender that rolls by date. Both use the same pattern text and the same filter
 * chain, which lets through only the exact levels in the config's Levels array. Each appender is
 * activated before it is returned, so callers can attach it directly.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using System.IO;

namespace QuavoNia.Log4Net.Logging
{
    public static class Log4NetAppenderFunctions
    {
        /// <summary>
        /// The level is left-aligned in five characters, so an info line renders as "[INFO
        /// ][timestamp][LOG] - message".
        /// </summary>
        private const string LayoutPattern = "[%-5p][%d{yyyy-MM-dd HH:mm:ss}][%logger] - %message%newline";
        public static IAppender NewConsoleAppender(this Log4NetDefaultConfig log4NetDefaultConfig)
        {
            var appender = new ManagedColoredConsoleAppender
            {
                Target = "Console.Out",
                Layout = NewPatternLayout()
            };

            appender.AddMapping(Level.Info.NewLevelColor(System.ConsoleColor.Green));
            appender.AddMapping(Level.Warn.NewLevelColor(System.ConsoleColor.Yellow));
            appender.AddMapping(Level.Debug.NewLevelColor(System.ConsoleColor.Cyan));
            appender.AddMapping(Level.Error.NewLevelColor(System.ConsoleColor.Red));

            log4NetDefaultConfig.SetAppenderLevels(appender);

            appender.ActivateOptions();
            return appender;
        }

        private static ManagedColoredConsoleAppender.LevelColors NewLevelColor(this Level level, System.ConsoleColor color)
        {
            return new ManagedColoredConsoleAppender.LevelColors
            {
                Level = level,
                ForeColor = color
            };
        }

        public static IAppender NewFileAppender(this Log4NetDefaultConfig log4NetDefaultConfig)
        {
            // With RollingMode.Date the file rolls when the yyyyMMdd value changes. A
            // MaxSizeRollBackups of -1 keeps every backup, and PreserveLogFileNameExtension puts
            // the date stamp before the ".txt" extension rather than after it.
            var appender = new RollingFileAppender
            {
                File = Path.Combine(log4NetDefaultConfig.LogFileRootPath, log4NetDefaultConfig.LogFileName),
                AppendToFile = true,
                Layout = NewPatternLayout(),
                MaxFileSize = 1024L * 1024L,
                MaxSizeRollBackups = -1,
                CountDirection = 1,
                DatePattern = "yyyyMMdd",
                PreserveLogFileNameExtension = true,
                RollingStyle = RollingFileAppender.RollingMode.Date
            };

            log4NetDefaultConfig.SetAppenderLevels(appender);

            appender.ActivateOptions();
            return appender;
        }

        private static PatternLayout NewPatternLayout()
        {
            // Each appender gets its own layout instance, and ActivateOptions parses the pattern
            // text before the layout is used.
            var patternLayout = new PatternLayout(LayoutPattern);
            patternLayout.ActivateOptions();
            return patternLayout;
        }

        private static AppenderSkeleton SetAppenderLevels(this Log4NetDefaultConfig log4NetDefaultConfig, AppenderSkeleton appender)
        {
            // A LevelMatchFilter accepts an exact match and stays neutral otherwise, so the
            // closing DenyAllFilter drops every unlisted level, including Fatal under
            // DefaultLevels. An empty array leaves only the deny filter, so the appender writes
            // nothing; a null array throws here.
            foreach (Level level in log4NetDefaultConfig.Levels)
                appender.AddFilter(new LevelMatchFilter { LevelToMatch = level });

            appender.AddFilter(new DenyAllFilter());

            return appender;
        }
    }
}
