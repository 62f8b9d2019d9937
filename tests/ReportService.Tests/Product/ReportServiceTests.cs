/*
 * Tests the parts of the service host: the licence check at start-up, the REST routes that queue
 * reports, batches and text messages, and the report queue's processing. It also covers turning
 * database queue entries into queued work, the audit rows written for published completion events,
 * and loading plug-in libraries named in the key-value options. Route tests host the API
 * in-process with OWIN, while queue-entry tests call the private EnqueueEntry and ConfigureEmail
 * methods by reflection. Completion events are published straight to the observables, so audit and
 * plug-in handling are checked without running reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Owin.Hosting;
using QuavoNia.Core.DataAccess;
using ReportService.Api.Models;
using ReportService.Api.ReportPlugin;
using ReportService.Api.RunReport;
using ReportService.Api.SendTextMessage;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.ReportPlugin;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.Queues;
using ReportService.ReportTools.RunReport;
using ReportService.ReportTools.SendTextMessage;
using ReportService.Tools.ReportPlugin;
using Xunit;
using static ReportService.Tests.ProductFixtures;

namespace ReportService.Tests.Product
{
    public class ReportServiceTests
    {
        /// <summary>
        /// A fixed port for the in-process host, different from the one ReportCliTests uses, so the
        /// two hosts do not clash.
        /// </summary>
        private const string Address = "http://127.0.0.1:9312/";
        /// <summary>
        /// Audit registration must happen only once per process, however many tests ask for it;
        /// Lazy runs it on the first read of Value.
        /// </summary>
        private static readonly Lazy<bool> AuditRegistered = new Lazy<bool>(() => { ExecutionAuditFunctions.Register(); return true; });

        public ReportServiceTests() => TestEnvironment.Start();

        [Fact]
        public void StartRefusesTheUnsignedLicenceAndStops()
        {
            // Started without a signed licence, the service prints its banner, rejects the
            // registration and never reaches listening.
            var (_, output) = RunProgram("ReportService.exe", "");

            Assert.Contains("Evreza Reporting Service REST API v", output);
            Assert.Contains("Application registration not valid.", output);
            Assert.DoesNotContain("Listening on", output);
        }

        [Fact]
        public void RoutesQueueThePostedWork()
        {
            var report = new RunReportDescriptor { ReportSlug = "route-run" };
            var batch = new RunReportDescriptorBatch { ReportDescriptors = { new RunReportDescriptor { ReportSlug = "route-batch" } } };
            var emailBatch = new RunReportDescriptorEmailBatch();
            var message = new TextMessageDescriptor { Message = "route " + Guid.NewGuid() };

            using (WebApp.Start<Startup>(Address))
            {
                // Each queuing route answers 200 with a JSON message and the request id it queued;
                // the batch routes list one id per descriptor.
                Assert.Equal($"200 {{\"Message\":\"Report queued.\",\"Id\":\"{report.RequestId}\"}}", PostJson(Address + "api/Report/Run", report));
                Assert.Equal($"200 {{\"Message\":\"Report batch queued.\",\"Ids\":[\"{batch.ReportDescriptors[0].RequestId}\"]}}", PostJson(Address + "api/Report/RunBatch", batch));
                // An e-mail batch with no descriptors is accepted, with an empty id list.
                Assert.Equal("200 {\"Message\":\"Report batch queued.\",\"Ids\":[]}", PostJson(Address + "api/Report/RunEmailBatch", emailBatch));
                Assert.Equal($"200 {{\"Message\":\"Text message queued.\",\"Id\":\"{message.RequestId}\"}}", PostJson(Address + "api/TextMessage/PostMessage", message));
                // An unknown route answers 404.
                Assert.StartsWith("404", PostJson(Address + "api/Nothing/Here", message));
            }

            Assert.Contains(ReportQueue, a => a.RequestId == report.RequestId);
            Assert.Contains(ReportQueue, a => a.RequestId == batch.ReportDescriptors[0].RequestId);
            Assert.Contains(TextMessageQueue, a => a.RequestId == message.RequestId);
            // Removes what this test queued, since these slugs name no report and later queue
            // processing would try to run them.
            ClearReportQueue();
        }

        [Fact]
        public void QueuedReportIsRunByTheQueuesWork()
        {
            var file = Path.Combine(NewTempFolder(), "queued.txt");
            // Queued, not executed: the file appears only once ProcessReportQueue works the entry.
            NewSaveToFileDescriptor(StoreReportLayout("Queued"), file, FileOutputFormat.Text).EnqueueReport();

            ProcessReportQueue();

            Assert.Contains("Report: Queued", File.ReadAllText(file));
        }

        [Fact]
        public void RunReportQueueEntryRunsItsConfigurationWithTheEntryMerged()
        {
            var folder = NewTempFolder();
            var descriptor = NewSaveToFileDescriptor(StoreReportLayout("Merged"), Path.Combine(folder, "{param:Region}-{param:Year}"));
            descriptor.ReportParameters.Add(new ReportParameter("Region", "North"));
            // Parameters are pipe-separated name=value pairs. Here region matches Region despite
            // the case and overrides the configured North, so with Year 2026 the pattern gives
            // South-2026.csv.
            var entry = new RunReportQueueEntry
            {
                ReportConfigurationId = StoreConfiguration(descriptor),
                RequestId = Guid.NewGuid(),
                Parameters = "region=South|Year=2026"
            };
            // The run takes the entry's request id, which is how its completion event is picked
            // out.
            var published = Collect(RunReportCompletedObservable.GetObservable(), e => ((RunReportDescriptor)e.Sender).RequestId == entry.RequestId);

            // EnqueueEntry is private, so it is reached by reflection. The report has already run
            // when it returns, since the file is read straight after.
            InvokePrivate(typeof(RunReportQueueTableFunctions), "EnqueueEntry", entry);

            Assert.Contains("Region,South", File.ReadAllText(Path.Combine(folder, "South-2026.csv")));
            Assert.Contains(published, e => e.RunReportActivity == RunReportActivity.RunReport && e.RunReportOutcome == RunReportOutcome.Success);
        }

        [Fact]
        public void QueueEntryEmailListSwitchesEmailOnAndOverridesSubjectAndMessage()
        {
            var descriptor = new RunReportDescriptor { EmailOutput = new EmailOutputDescriptor { Subject = "Configured", HtmlBody = "Configured body", To = { new EmailAddressDescriptor { EmailAddress = "a@example.com" } } } };
            // A whitespace-only message counts as none, so the configured body stays, while the
            // subject is replaced.
            var entry = new RunReportQueueEntry { EmailDistributionList = "b@example.com,a@example.com", EmailSubject = "From the queue", EmailMessage = " " };

            InvokePrivate(typeof(RunReportQueueTableFunctions), "ConfigureEmail", descriptor, entry);

            // A distribution list on the entry switches e-mail on, although the descriptor never
            // set it.
            Assert.True(descriptor.Email);
            // The list is merged with the configured recipient without repeating it, giving the
            // two addresses in the asserted order.
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, descriptor.EmailOutput.To.Select(a => a.EmailAddress));
            Assert.Equal("From the queue", descriptor.EmailOutput.Subject);
            Assert.Equal("Configured body", descriptor.EmailOutput.HtmlBody);
        }

        [Fact]
        public void TextMessageQueueEntryBecomesAQueuedTextMessage()
        {
            KeyValueFunctions.SetKeyValue("system-api-key", "test-api-key");
            var entry = new TextMessageQueueEntry
            {
                RequestId = Guid.NewGuid(),
                Message = "From the table",
                TelegramDistributionList = "#default",
                EmailDistributionList = "ops@example.com",
                EmailSubject = "Table"
            };

            InvokePrivate(typeof(TextMessageQueueTableFunctions), "EnqueueEntry", entry);

            var queued = TextMessageQueue.Single(a => a.RequestId == entry.RequestId);
            Assert.True(queued.SendToTelegramChannel && queued.SendEmail);
            Assert.Equal("#default", queued.TelegramDistributionList);
            Assert.Equal("ops@example.com", queued.EmailOutput.To.Single().EmailAddress);
            Assert.Equal("Table", queued.EmailOutput.Subject);
            Assert.Equal("test-api-key", queued.ApiKey);
        }

        [Fact]
        public void EachPublishedActivityWritesOneAuditRow()
        {
            // Reading Value registers the audit handlers, once, before anything is published.
            _ = AuditRegistered.Value;
            KeyValueFunctions.SetKeyValue("printer-name-office", "Office");
            var report = new RunReportDescriptor
            {
                ReportSlug = "audited",
                PrintOutput = new PrintOutputDescriptor { PrinterSlug = "office" },
                EmailOutput = new EmailOutputDescriptor { Subject = "Audit", To = { new EmailAddressDescriptor { DisplayName = "Ops", EmailAddress = "ops@example.com" } } },
                SaveToFileOutput = new SaveToFileOutputDescriptor { FileName = "audit.pdf" }
            };
            var message = new TextMessageDescriptor { Message = "Audit me", TelegramDistributionList = "#default", EmailOutput = { Subject = "Note", To = { new EmailAddressDescriptor { EmailAddress = "ops@example.com" } } } };

            // Five report activities are published as successes and three text activities as
            // failures.
            foreach (var activity in new[] { RunReportActivity.Queue, RunReportActivity.RunReport, RunReportActivity.Print, RunReportActivity.SendEmail, RunReportActivity.SaveToFile })
                RunReportCompletedObservable.Publish(report, RunReportCompletedArgs.Success(activity, report.RequestId));
            foreach (var activity in new[] { SendTextMessageActivity.None, SendTextMessageActivity.Telegram, SendTextMessageActivity.Email })
                SendTextMessageCompletedObservable.Publish(message, SendTextMessageCompletedArgs.Failed(activity, "failed"));

            List<EventAuditEntry> rows = null;
            // Eight events yield seven rows, because the event types asserted below cover every
            // activity except Queue. The lambda reassigns rows on each poll, so the local function
            // reads the last fetch.
            Assert.True(TestEnvironment.WaitFor(() => (rows = AuditRows(report.RequestId, message.RequestId)).Count == 7));
            string Log(string eventType) => rows.Single(a => a.EventType == eventType).Log;
            // Event types are Report or TextMessage, then the activity, then the outcome, joined
            // by colons.
            Assert.Contains("Report: audited", Log("Report:RunReport:Success"));
            // The log resolves the printer slug to its name through printer-name-office.
            Assert.Contains("Printer: Office", Log("Report:Print:Success"));
            // Recipients are written as the display name followed by the address in angle
            // brackets.
            Assert.Contains("To: Ops <ops@example.com>", Log("Report:SendEmail:Success"));
            Assert.Contains("File name: audit.pdf", Log("Report:SaveToFile:Success"));
            Assert.Contains("Message: Audit me", Log("TextMessage:None:Failed"));
            Assert.Contains("Distribution list: #default", Log("TextMessage:Telegram:Failed"));
            Assert.Contains("Subject: Note", Log("TextMessage:Email:Failed"));
        }

        [Fact]
        public void PluginLibraryNamedInSystemOptionsIsLoadedAndReceivesCompletionEvents()
        {
            // A key beginning plug-in-library-on- names a library file. Here that file is this
            // test assembly, which holds both plug-in classes below.
            KeyValueFunctions.SetKeyValue("plug-in-library-on-tests", typeof(RecordingPlugin).Assembly.Location);
            var plugins = PluginLoaderFunctions.LoadServicePlugins();

            // Registration calls each plug-in's Initialise. FailingPlugin throws and is logged,
            // and RecordingPlugin is still subscribed.
            ServicePluginRegistrationFunctions.RegisterPlugins(plugins);
            var report = new RunReportDescriptor();
            RunReportCompletedObservable.Publish(report, RunReportCompletedArgs.Success(RunReportActivity.RunReport, report.RequestId));

            Assert.Contains(plugins, a => a is FailingPlugin);
            // Senders is static and shared by every load, so the check looks for this report
            // rather than counting entries.
            Assert.Contains(report, RecordingPlugin.Senders);
            Assert.Contains("Plug-in failed to start", TestEnvironment.ReadLog());
        }

        private static List<EventAuditEntry> AuditRows(params Guid[] requestIds)
        {
            // Request ids are stored as strings, so the Guids are converted before the query
            // filters on them.
            var ids = requestIds.Select(a => a.ToString()).ToArray();
            return LocalDbContextFunctions.WrapInLocalDbContext(context => context.EventAuditEntries.Where(a => ids.Contains(a.RequestId)).ToList());
        }
    }

    /// <summary>
    /// Plug-ins are third-party libraries; the tests' own assembly serves as one.
    /// </summary>
    public class RecordingPlugin : IReportServicePlugin
    {
        /// <summary>
        /// Static, so the test can read it without the instance the loader created; it collects
        /// senders from every registration in the process.
        /// </summary>
        public static readonly List<object> Senders = new List<object>();

        /// <summary>
        /// Subscribes to report completions and records each event's sender.
        /// </summary>
        public void Initialise(IServicePluginContext context) =>
            context.ReportCompletedObservable.Subscribe(e => Senders.Add(e.Sender));
    }

    public class FailingPlugin : IReportServicePlugin
    {
        /// <summary>
        /// Throws from Initialise, to exercise how registration handles a plug-in that fails at
        /// start-up.
        /// </summary>
        public void Initialise(IServicePluginContext context) => throw new InvalidOperationException("Plug-in failed to start");
    }
}
