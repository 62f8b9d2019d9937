/*
 * Plain settings read by the appender builders and the logging factory; a default instance has
 * null paths and null Levels.
 */
using log4net.Core;

namespace QuavoNia.Log4Net.Logging
{
    public struct Log4NetDefaultConfig
    {
        public string LogFileRootPath { get; set; }
        public string LogFileName { get; set; }
        public string LogName { get; set; }
        public bool AddFileAppender { get; set; }
        public bool AddConsoleAppender { get; set; }
        public Level[] Levels { get; set; }
    }
}
