/*
 * Checks that the core logging extension methods write through log4net into the log file
 * TestEnvironment sets up, with each line starting with its level in brackets. It also checks that
 * creating logger contexts for two classes adds appenders to the root logger only once. Markers
 * are Guid-based so lines from other tests cannot match.
 */
using System;
using System.IO;
using QuavoNia.Log4Net.Logging;
using QuavoNia.Core.Logging;
using Xunit;

namespace ReportService.Tests.Library
{
    // 002 log4net binding: the logging functions of QuavoNia.Core write through log4net to the
    // file TestEnvironment binds, with the level in the line.
    public class LoggingTests
    {
        /// <summary>
        /// Runs before each test, so the log4net binding is configured before any logging call.
        /// </summary>
        public LoggingTests() => TestEnvironment.Start();

        [Theory]
        [InlineData("INFO")]
        [InlineData("WARN")]
        [InlineData("DEBUG")]
        [InlineData("ERROR")]
        public void LogFunctions_ReachTheLogFile_WithTheirLevel(string level)
        {
            var marker = "lib-log-" + Guid.NewGuid().ToString("N");
            switch (level)
            {
                case "INFO": marker.LogInfo(); break;
                case "WARN": marker.LogWarn(); break;
                case "DEBUG": marker.LogDebug(); break;
                // The ERROR case logs an exception, with the marker as the logged message and
                // "failed" as the exception text.
                default: new InvalidOperationException("failed").LogException(marker); break;
            }

            Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(marker), 10));
            var line = Array.Find(TestEnvironment.ReadLog().Split('\n'), l => l.Contains(marker));
            // The level is padded to five characters, so INFO and WARN appear as "[INFO ]" and
            // "[WARN ]".
            Assert.StartsWith($"[{level,-5}]", line);
        }

        [Fact]
        public void NewLoggerContext_ForTwoClasses_AddsItsConsoleAndFileAppendersOnce()
        {
            "lib-log-appenders".LogDebug(); // the tests' own binding is configured first
            var root = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root;
            var folder = Path.Combine(Path.GetTempPath(), "lib-log-" + Guid.NewGuid().ToString("N"));
            // Counted after the tests' own binding has added its appenders, so only those from the
            // two calls below are measured.
            var appenders = root.Appenders.Count;

            Log4NetLoggingFactory.NewLoggerContext(folder, "contexts-log.txt", "First");
            Log4NetLoggingFactory.NewLoggerContext(folder, "contexts-log.txt", "Second");

            // Two contexts with the same folder and file add two appenders in total, a console and
            // a file appender, not two of each.
            Assert.Equal(appenders + 2, root.Appenders.Count);
        }
    }
}
