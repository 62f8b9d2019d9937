using System;
using QuavoNia.Core.Logging;
using Xunit;

namespace ReportService.Tests.Library
{
    // 002 log4net binding: the logging functions of QuavoNia.Core write through log4net to the
    // file TestEnvironment binds, with the level in the line.
    public class LoggingTests
    {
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
                default: new InvalidOperationException("failed").LogException(marker); break;
            }

            Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(marker), 10));
            var line = Array.Find(TestEnvironment.ReadLog().Split('\n'), l => l.Contains(marker));
            Assert.StartsWith($"[{level,-5}]", line);
        }
    }
}
