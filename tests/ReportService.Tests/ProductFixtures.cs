/*
 * Lets the integration tests set up and drive the product. It writes report layouts and run
 * configurations to the local database and returns their ids, starts the product's executables
 * under mono with the tests' config, and reads the logs that processes started by test.sh write.
 * The id from StoreReportLayout becomes the ReportSlug of NewSaveToFileDescriptor, and that
 * descriptor can then be stored with StoreConfiguration or put on ReportQueue. ReportQueue and
 * TextMessageQueue reach the product's private static queues by reflection, so ProcessReportQueue
 * and ClearReportQueue work on the same queue the product fills.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using DevExpress.XtraReports.UI;
using Newtonsoft.Json;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.ReportTools.Layout;
using ReportService.ReportTools.Queues;

namespace ReportService.Tests
{
    /// <summary>
    /// Builds what the product's jobs work on: stored layouts and configurations, the programs as
    /// processes, and the stand-ins' output.
    /// </summary>
    public static class ProductFixtures
    {
        public static string BinFolder => AppDomain.CurrentDomain.BaseDirectory;

        public static string NewTempFolder()
        {
            // In the "N" format the Guid is 32 hex digits with no hyphens, so every call gets a
            // new folder name. This method does not remove the folder.
            var folder = Path.Combine(Path.GetTempPath(), "report-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A report layout with a Region parameter (default "North"), stored as the designer does.
        /// </summary>
        public static int StoreReportLayout(string reportName)
        {
            var report = new XtraReport { Name = reportName };
            report.Parameters.Add(new Parameter { Name = "Region", Value = "North" });
            var layout = new ReportDesignLayout { ReportName = reportName };
            // StoreLayout gets the report before the row is added, so whatever it puts on the
            // layout is saved with the row.
            ReportDesignLayoutFunctions.StoreLayout(layout, report);
            LocalDbContextFunctions.WrapInLocalDbContext(context =>
            {
                context.ReportDesignLayouts.Add(layout);
                context.SaveChanges();
            });
            // Id is read after SaveChanges, once the database has assigned it.
            return layout.Id;
        }

        /// <summary>
        /// Stores the descriptor as a RunReportConfiguration, its Settings as JSON.
        /// </summary>
        public static int StoreConfiguration(RunReportDescriptor descriptor)
        {
            var configuration = new RunReportConfiguration
            {
                Description = descriptor.Description,
                RequestId = descriptor.RequestId.ToString(),
                Settings = JsonConvert.SerializeObject(descriptor)
            };
            LocalDbContextFunctions.WrapInLocalDbContext(context =>
            {
                context.RunReportConfigurations.Add(configuration);
                context.SaveChanges();
            });
            return configuration.Id;
        }

        /// <summary>
        /// ReportSlug is the layout id as text, so layout 7 gives slug "7". The output format is
        /// Csv unless one is given.
        /// </summary>
        public static RunReportDescriptor NewSaveToFileDescriptor(int layoutId, string fileName, FileOutputFormat format = FileOutputFormat.Csv) =>
            new RunReportDescriptor
            {
                ReportSlug = layoutId.ToString(),
                Description = "Sales by region",
                SaveToFile = true,
                SaveToFileOutput = new SaveToFileOutputDescriptor { FileName = fileName, OutputFormat = format }
            };

        /// <summary>
        /// Runs a program of the product with the tests' settings (its config is the tests' own)
        /// and returns its exit code and output.
        /// </summary>
        public static (int ExitCode, string Output) RunProgram(string exeName, string arguments, int timeoutSeconds = 120)
        {
            // The program reads its app config from "<exe>.config" beside it. The tests' config is
            // copied over that file before every run, overwriting any earlier copy in the shared
            // bin folder.
            File.Copy(Path.Combine(BinFolder, "ReportService.Tests.dll.config"), Path.Combine(BinFolder, exeName + ".config"), true);
            var startInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(BinFolder, exeName)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = BinFolder
            };
            using (var process = Process.Start(startInfo))
            {
                // Closing stdin gives the program end-of-input at once, so a program that reads
                // the console does not wait for input.
                process.StandardInput.Close();
                // Both streams are drained at the same time and before the wait. Reading them one
                // after the other could stall once the unread pipe's buffer fills.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                // The timeout is given in seconds, so the default 120 waits 120000 ms. A program
                // still running after that is killed.
                if (!process.WaitForExit(timeoutSeconds * 1000)) process.Kill();
                // Standard output comes first, then standard error, joined with no separator.
                return (process.ExitCode, output.Result + error.Result);
            }
        }

        public static string PostJson(string address, object body)
        {
            using (var client = new HttpClient())
            {
                var response = client.PostAsync(address, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
                // Status code and body are returned as one string, for example "200 {...}". Error
                // status codes come back in this string and are not thrown.
                return $"{(int)response.StatusCode} {response.Content.ReadAsStringAsync().Result}";
            }
        }

        /// <summary>
        /// What a stand-in started by test.sh has written so far (smtp.log, telegram.log).
        /// </summary>
        public static string StandInLog(string name)
        {
            var path = Path.Combine(Environment.GetEnvironmentVariable("STANDIN_LOGS") ?? "", name);
            // FileShare.ReadWrite lets the log be opened while the process started by test.sh
            // still has it open for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Does one pass of the report queue's per-item work, as EnqueueReportFunctions.ProcessQueue
        /// does once the licence is valid.
        /// </summary>
        public static void ProcessReportQueue()
        {
            // Runs on the calling thread until the queue is empty. Anything enqueued while the
            // loop runs is also run.
            while (ReportQueue.TryDequeue(out var descriptor))
                ReportTools.RunReport.ExecuteReportFunctions.ExecuteRunReportDescriptor(descriptor);
        }

        public static void ClearReportQueue()
        {
            while (ReportQueue.TryDequeue(out _)) { }
        }

        /// <summary>
        /// Every access reads the private static field ReportDescriptors of EnqueueReportFunctions
        /// by reflection, so it returns the product's own queue instance. If that field is renamed,
        /// this fails at run time.
        /// </summary>
        public static ConcurrentQueue<RunReportDescriptor> ReportQueue =>
            (ConcurrentQueue<RunReportDescriptor>)typeof(EnqueueReportFunctions)
                .GetField("ReportDescriptors", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public static ConcurrentQueue<TextMessageDescriptor> TextMessageQueue =>
            (ConcurrentQueue<TextMessageDescriptor>)typeof(EnqueueTextMessageFunctions)
                .GetField("TextMessageDescriptors", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Collects the events the filter accepts, from now on.
        /// </summary>
        public static System.Collections.Generic.List<T> Collect<T>(IObservable<System.Reactive.EventPattern<T>> observable, Func<System.Reactive.EventPattern<T>, bool> filter)
        {
            var events = new System.Collections.Generic.List<T>();
            // Events can arrive on other threads, so each add locks the list. Callers that read
            // the list while events still arrive should lock it as well.
            observable.Subscribe(e => { if (filter(e)) lock (events) events.Add(e.EventArgs); });
            return events;
        }

        /// <summary>
        /// The message the SMTP sink received that contains the marker.
        /// </summary>
        public static string SmtpSinkMessage(string marker)
        {
            string mail = null;
            // Polls the log until some message contains the marker. The log is split on the sink's
            // separator and the last matching part is kept, so a repeated marker gives the newest
            // message.
            TestEnvironment.WaitFor(() => (mail = StandInLog("smtp.log").Split(new[] { "---------- MESSAGE FOLLOWS ----------" }, StringSplitOptions.None)
                .LastOrDefault(a => a.Contains(marker))) != null);
            // If waiting ends with no match, mail is still null and this assertion fails the test.
            Xunit.Assert.NotNull(mail);
            return mail;
        }

        /// <summary>
        /// Only non-public static methods are searched, and only by name, so the method must not be
        /// overloaded. Instance methods cannot be reached this way.
        /// </summary>
        public static object InvokePrivate(Type type, string method, params object[] arguments) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments);
    }
}
