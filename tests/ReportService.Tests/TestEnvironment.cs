using System;
using System.IO;
using QuavoNia.Core.AppSettings;
using QuavoNia.Core.Bootstrap;
using QuavoNia.Core.DataAccess;
using QuavoNia.Log4Net.Logging;
using ReportService.LocalDataAccess.DataAccess;

// Tests share the process-wide state of the product (caches, queues, observables, one database).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ReportService.Tests
{
    /// <summary>
    /// The host's part, done once per test run the way the programs do it: migration initializer,
    /// log4net to a file, connection string, SystemOptions. The SQL Server, SMTP and Telegram
    /// stand-ins are started by test.sh on the ports of App.config and SmtpPort.
    /// </summary>
    public static class TestEnvironment
    {
        public const int SmtpPort = 2526;
        public static readonly string LogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-logs");
        public static string LogFile => Path.Combine(LogFolder, "tests-log.txt");
        private static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            RadiusBootstrapFunctions.Bootstrap();
            LocalDbContextMigrationFunctions.RunMigration();
            Log4NetLoggingFactory.BindLog4Net(Log4NetLoggingFactory.DefaultConfig(LogFolder, "tests-log.txt", "LOG"));
            DataAccessConnectionFunctions.SetConnectionStringProvider(() => AppSettingsFunctions.GetConnectionString("LocalDbContext"));
            KeyValueFunctions.KeyValuesTableName = "SystemOptions";
            return true;
        });

        public static void Start() => _ = Started.Value;

        /// <summary>
        /// The log written so far (log4net keeps the file open for writing).
        /// </summary>
        public static string ReadLog()
        {
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// A 127.0.0.1 port nothing listens on just now.
        /// </summary>
        public static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Polls until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (condition()) return true;
                System.Threading.Thread.Sleep(100);
            }
            return condition();
        }
    }
}
