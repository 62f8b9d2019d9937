/*
 * Register subscribes to two completion streams. Each report or text-message event that is not
 * Queue becomes an EventAuditEntry holding the request id, an EventType of the form
 * "Kind:Activity:Outcome" and a multi-line Log built for that activity. RecordEvent then saves the
 * entry through the local database context wrapper. The subscriptions returned are discarded, so
 * nothing here unsubscribes, and every call to Register adds another pair of subscribers.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReportService.Api.RunReport;
using ReportService.Api.SendTextMessage;
using ReportService.ReportTools.RunReport;
using ReportService.ReportTools.SendTextMessage;

namespace ReportService.ReportTools.Extensions
{
    /// <summary>
    /// Writes one audit row per report or text message activity event; queue events are filtered out
    /// before logging.
    /// </summary>
    public static class ExecutionAuditFunctions
    {
        public static void Register()
        {
            RunReportCompletedObservable.GetObservable()
                .Where(a => a.EventArgs.RunReportActivity != RunReportActivity.Queue)
                .Subscribe(p =>
                {
                    // The sender must be a RunReportDescriptor; any other sender makes this cast
                    // throw inside the subscriber.
                    var descriptor = (Api.Models.RunReportDescriptor)p.Sender;
                    RecordEvent(new LocalDataAccess.Models.EventAuditEntry
                    {
                        RequestId = descriptor.RequestId.ToString(),
                        EventType = $"Report:{p.EventArgs.RunReportActivity}:{p.EventArgs.RunReportOutcome}",
                        Log = CompileLogRunReport(p.EventArgs, descriptor)
                    });
                });

            SendTextMessageCompletedObservable.GetObservable()
                .Where(a => a.EventArgs.SendTextMessageActivity != SendTextMessageActivity.Queue)
                .Subscribe(p =>
                {
                    var descriptor = (Api.Models.TextMessageDescriptor) p.Sender;
                    RecordEvent(new LocalDataAccess.Models.EventAuditEntry
                    {
                        RequestId = descriptor.RequestId.ToString(),
                        EventType =
                            $"TextMessage:{p.EventArgs.SendTextMessageActivity}:{p.EventArgs.SendTextMessageOutcome}",
                        Log = CompileLogSendTextMessage(p.EventArgs, descriptor)
                    });
                });
        }

        /// <summary>
        /// Always starts with the message text. Telegram adds the distribution list, and Email adds
        /// the sender, the expanded recipients and the subject. None adds nothing more, and any
        /// activity not listed throws ArgumentOutOfRangeException, which reaches the subscriber.
        /// </summary>
        private static string CompileLogSendTextMessage(SendTextMessageCompletedArgs eventArgs, Api.Models.TextMessageDescriptor descriptor)
        {
            System.Text.StringBuilder log = new System.Text.StringBuilder();
            log.AppendLine($"Message: {descriptor.Message}");
            switch (eventArgs.SendTextMessageActivity)
            {
                case SendTextMessageActivity.Queue:
                case SendTextMessageActivity.None:
                    break;
                case SendTextMessageActivity.Telegram:
                    log.AppendLine($"Distribution list: {descriptor.TelegramDistributionList}");
                    break;
                case SendTextMessageActivity.Email:
                    log.AppendLine($"From: {descriptor.EmailOutput.From}");
                    // Distribution lists are expanded first, and each recipient is turned into its
                    // string form and joined with semicolons.
                    log.AppendLine($"To: {string.Join(";", descriptor.EmailOutput.To.ExplodeEmailDistributionLists().Select(a => $"{a}").ToArray())}");
                    log.AppendLine($"Subject: {descriptor.EmailOutput.Subject}");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return log.ToString();
        }

        /// <summary>
        /// Always logs the report slug and its parameters serialized to JSON with Newtonsoft. Print
        /// resolves the printer slug to a name, SendEmail adds the recipients and subject, and
        /// SaveToFile adds the file name and output format. An unlisted activity throws.
        /// </summary>
        private static string CompileLogRunReport(RunReportCompletedArgs eventArgs, Api.Models.RunReportDescriptor descriptor)
        {
            System.Text.StringBuilder log = new System.Text.StringBuilder();
            log.AppendLine($"Report: {descriptor.ReportSlug}");
            log.AppendLine($"Parameters: {Newtonsoft.Json.JsonConvert.SerializeObject(descriptor.ReportParameters)}");
            switch (eventArgs.RunReportActivity)
            {
                case RunReportActivity.Queue:
                case RunReportActivity.RunReport:
                    break;
                case RunReportActivity.Print:
                    log.AppendLine($"Printer: {descriptor.PrintOutput.PrinterSlug.GetPrinterName()}");
                    break;
                case RunReportActivity.SendEmail:
                    log.AppendLine($"To: {string.Join(";", descriptor.EmailOutput.To.ExplodeEmailDistributionLists().Select(a => $"{a}").ToArray())}");
                    log.AppendLine($"Subject: {descriptor.EmailOutput.Subject}");
                    break;
                case RunReportActivity.SaveToFile:
                    log.AppendLine($"File name: {descriptor.SaveToFileOutput.FileName}");
                    log.AppendLine($"Format: {descriptor.SaveToFileOutput.OutputFormat}");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return log.ToString();
        }

        /// <summary>
        /// Any result returned by WrapInLocalDbContextAsync is ignored, so the subscriber does not
        /// wait for the save, and a failure is not seen here.
        /// </summary>
        private static void RecordEvent(this LocalDataAccess.Models.EventAuditEntry eventAuditEntry)
        {
            LocalDataAccess.DataAccess.LocalDbContextFunctions.WrapInLocalDbContextAsync(
                (token, context) =>
                {
                    context.EventAuditEntries.Add(eventAuditEntry);
                    // Saves only the single entry added above, synchronously, inside the wrapped
                    // context.
                    context.SaveChanges();
                }, String.Empty);
        }
    }
}
