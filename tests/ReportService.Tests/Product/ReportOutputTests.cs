/*
 * Runs report descriptors and e-mail batches through their execute and queue paths, then checks
 * each output: saved files, print log lines, e-mails in the SMTP sink and the completion events
 * published. Messaging options come from MessagingTests, so the e-mail lists and SMTP settings
 * match. Single descriptors execute directly, while batches go through the report queue, which
 * RunBatch works until the batch finishes.
 */
using System;
using System.IO;
using System.Linq;
using QuavoNia.Core.DataAccess;
using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Queues;
using ReportService.ReportTools.RunReport;
using Xunit;
using static ReportService.Tests.ProductFixtures;

namespace ReportService.Tests.Product
{
    /// <summary>
    /// A report run's outputs: file, printer, e-mail and the e-mail batch.
    /// </summary>
    public class ReportOutputTests
    {
        public ReportOutputTests()
        {
            TestEnvironment.Start();
            MessagingTests.UseTestMessagingOptions();
        }

        private static System.Collections.Generic.List<RunReportCompletedArgs> Published(RunReportDescriptor descriptor) =>
            Collect(RunReportCompletedObservable.GetObservable(), e => e.Sender == descriptor);

        [Fact]
        public void RelativeFileNameIsSavedUnderTheRootWithTheFormatsExtensionAndMadeUnique()
        {
            var root = NewTempFolder();
            KeyValueFunctions.SetKeyValue("save-to-file-default-root", root);
            // A relative name with no extension: it is placed under the save-to-file-default-root
            // folder and given the Xlsx extension.
            var descriptor = NewSaveToFileDescriptor(StoreReportLayout("Rooted"), "out/rooted", FileOutputFormat.Xlsx);

            descriptor.ExecuteRunReportDescriptor();
            // The second run targets the same name, so its file is made unique with a (1) suffix
            // instead of overwriting the first.
            descriptor.ExecuteRunReportDescriptor();

            Assert.True(File.Exists(Path.Combine(root, "out", "rooted.xlsx")));
            Assert.True(File.Exists(Path.Combine(root, "out", "rooted (1).xlsx")));
        }

        [Fact]
        public void PrintRaisesStartPrintForTheSlugsPrinter()
        {
            KeyValueFunctions.SetKeyValue("printer-name-office", "Office");
            // Slug office resolves through printer-name-office to the printer name Office that the
            // log line shows.
            var descriptor = new RunReportDescriptor { ReportSlug = StoreReportLayout("Printed").ToString(), Print = true, PrintOutput = { PrinterSlug = "office", NumberOfCopies = 2 } };
            var published = Published(descriptor);

            descriptor.ExecuteRunReportDescriptor();

            Assert.Equal(RunReportOutcome.Success, published.Single(a => a.RunReportActivity == RunReportActivity.Print).RunReportOutcome);
            // The log line starts with the request id, followed by the report slug.
            Assert.Contains($"{descriptor.RequestId}:Report {descriptor.ReportSlug}: Sent to printer: Office", TestEnvironment.ReadLog());
        }

        /// <summary>
        /// A non-numeric slug is looked up through a report-id key and fails there. A numeric slug
        /// is used as the layout id and fails when no layout has that id.
        /// </summary>
        [Theory]
        [InlineData("no-such-report", "Cannot find report ID for report slug 'no-such-report'. Add report-id-no-such-report key")]
        [InlineData("987654321", "Report (ID:987654321) layout not found.")]
        public void UnknownReportSlugFailsTheRunWithTheCodesMessage(string slug, string expected)
        {
            var descriptor = new RunReportDescriptor { ReportSlug = slug };
            var published = Published(descriptor);
            string failure = null;

            // The onFailure callback receives the failure message, while the completion event
            // reports Failed.
            descriptor.ExecuteRunReportDescriptor(onFailure: message => failure = message);

            Assert.StartsWith(expected, failure);
            Assert.Equal(RunReportOutcome.Failed, published.Single().RunReportOutcome);
        }

        [Fact]
        public void EmailedReportIsAttachedInItsFormatAndSentToTheExpandedList()
        {
            // E-mail is on, and the file output only sets the format, which decides the
            // attachment's extension.
            var descriptor = new RunReportDescriptor
            {
                ReportSlug = StoreReportLayout("Emailed").ToString(),
                Email = true,
                EmailOutput = { AttachmentFileName = "emailed-" + Guid.NewGuid().ToString("N"), To = { new EmailAddressDescriptor { EmailAddress = "#tests" } } },
                SaveToFileOutput = { OutputFormat = FileOutputFormat.Pdf }
            };
            var published = Published(descriptor);

            descriptor.ExecuteRunReportDescriptor();

            // The mail is found by the attachment name plus .pdf. With no subject given, the
            // default subject Report is used.
            var mail = SmtpSinkMessage(descriptor.EmailOutput.AttachmentFileName + ".pdf");
            Assert.Contains("Subject: Report", mail);
            Assert.Contains("To: first@example.com, second@example.com", mail);
            Assert.Contains(published, a => a.RunReportActivity == RunReportActivity.SendEmail && a.RunReportOutcome == RunReportOutcome.Success);
        }

        [Fact]
        public void EmailBatchSendsOneEmailWithEverySavedReport()
        {
            var folder = NewTempFolder();
            var layoutId = StoreReportLayout("Batched");
            // The third descriptor has no file output, yet the batch still succeeds, and the mail
            // carries the two saved files.
            var batch = new RunReportDescriptorEmailBatch
            {
                ReportDescriptors =
                {
                    NewSaveToFileDescriptor(layoutId, Path.Combine(folder, "first.csv")),
                    NewSaveToFileDescriptor(layoutId, Path.Combine(folder, "second.txt"), FileOutputFormat.Text),
                    new RunReportDescriptor { ReportSlug = layoutId.ToString() }
                },
                EmailOutputDescriptor = { Subject = "Batch " + batch_marker, To = { new EmailAddressDescriptor { EmailAddress = "ops@example.com" } } },
                DeleteFilesAfterEmailed = true
            };

            var completed = RunBatch(batch);

            Assert.Equal(RunReportOutcome.Success, completed.RunReportOutcome);
            var mail = SmtpSinkMessage("Batch " + batch_marker);
            Assert.Contains("first.csv", mail);
            Assert.Contains("second.txt", mail);
            // DeleteFilesAfterEmailed removes the saved files after sending, possibly after
            // completion is published, hence the wait.
            Assert.True(TestEnvironment.WaitFor(() => !File.Exists(Path.Combine(folder, "first.csv"))));
        }

        [Fact]
        public void EmailBatchIsCancelledWhenAReportFailsToSave()
        {
            var batch = new RunReportDescriptorEmailBatch
            {
                ReportDescriptors = { NewSaveToFileDescriptor(StoreReportLayout("Unsaved"), "/proc/no-such-folder/unsaved.csv") },
                EmailOutputDescriptor = { To = { new EmailAddressDescriptor { EmailAddress = "ops@example.com" } } }
            };

            // The save failure cancels the batch, which is published as Failed with a fixed
            // message and logged with the batch id.
            var completed = RunBatch(batch);
            Assert.Equal((RunReportOutcome.Failed, "Cannot send email"), (completed.RunReportOutcome, completed.ErrorMessage));
            Assert.Contains($"Can not send email: Batch Id:{batch.BatchId}", TestEnvironment.ReadLog());
        }

        /// <summary>
        /// One marker per test run, placed in the subject so the SMTP sink lookup finds this
        /// batch's mail.
        /// </summary>
        private static readonly string batch_marker = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Enqueues the batch and works the report queue until the batch publishes its completion
        /// (null when it publishes none).
        /// </summary>
        private static RunReportCompletedArgs RunBatch(RunReportDescriptorEmailBatch batch)
        {
            // Subscribing before enqueueing is required, or a completion published during the
            // first queue pass would be missed.
            var completed = Collect(EmailBatchCompletedObservable.GetObservable(), e => e.Sender == batch);
            batch.EnqueueEmailBatch();
            TestEnvironment.WaitFor(() =>
            {
                // Each poll works the queue once. The loop also stops on the batch's END log line,
                // for a batch that ends without publishing.
                ProcessReportQueue();
                return completed.Count > 0 || TestEnvironment.ReadLog().Contains($"END:Processing email batch: {batch.BatchId}");
            });
            // A short extra wait, for a completion published just after the END line.
            TestEnvironment.WaitFor(() => completed.Count > 0, 5);
            return completed.FirstOrDefault();
        }
    }
}
