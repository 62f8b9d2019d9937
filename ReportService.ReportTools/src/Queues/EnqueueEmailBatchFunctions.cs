/*
 * Runs a batch of reports in the background, waits until every report that saves to file has
 * reported its SaveToFile outcome, then emails the saved files as attachments and publishes the
 * batch result. EnqueueEmailBatch starts a task that calls RunReports and then either SendEmail or
 * a failure publish. RunReports keeps only descriptors with SaveToFile set, listens on
 * RunReportCompletedObservable for their request ids, hands them to the shared report queue in
 * EnqueueReportFunctions, and polls every 100 ms until each has answered. The reports only finish
 * once the worker started by EnqueueReportFunctions.ProcessQueue dequeues and runs them. Both the
 * success and failure paths end by publishing one event on EmailBatchCompletedObservable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using QuavoNia.Core.FileSystem;
using QuavoNia.Core.Logging;
using ReportService.Api.Models;
using ReportService.Api.RunReport;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.RunReport;

namespace ReportService.ReportTools.Queues
{
    public static class EnqueueEmailBatchFunctions
    {
        #region Public Methods

        /// <summary>
        /// Returns at once: the task is neither awaited nor kept, so callers learn the outcome only
        /// through EmailBatchCompletedObservable.
        /// </summary>
        public static void EnqueueEmailBatch(this RunReportDescriptorEmailBatch reportDescriptorEmailBatch)
        {
            Task.Run(() => 
            {
                LoggingFunctions.LogInfo($"START:Processing email batch: {reportDescriptorEmailBatch.BatchId}");
                // Tap runs only when RunReports succeeds and TapError only when it fails, so each
                // batch takes exactly one of the two paths.
                reportDescriptorEmailBatch.RunReports()
                    .Tap(runReportDescriptors => { reportDescriptorEmailBatch.SendEmail(runReportDescriptors); })
                    .TapError(error =>
                    {
                        // A failed batch is published too, so listeners learn the email was not sent.
                        var eventArgs = RunReportCompletedArgs.Failed(RunReportActivity.SendEmail, Guid.Empty);
                        // The error is the text from RunReports, either its fixed "Cannot send
                        // email" message or the collected exception messages.
                        eventArgs.ErrorMessage = error;
                        EmailBatchCompletedObservable.Publish(reportDescriptorEmailBatch, eventArgs);
                    });
                LoggingFunctions.LogInfo($"END:Processing email batch: {reportDescriptorEmailBatch.BatchId}");
            } );
        }
        
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Pairs a report with its failure message so the per-request errors can be logged together
        /// after the wait ends.
        /// </summary>
        private class FailedRunReportDescriptor
        {
            public FailedRunReportDescriptor(RunReportDescriptor runReportDescriptor, string errorMessage)
            {
                ErrorMessage = errorMessage;
                RunReportDescriptor = runReportDescriptor;
            }

            public string ErrorMessage { get; set; }
            public RunReportDescriptor RunReportDescriptor { get; set; }
        }
        
        /// <summary>
        /// Example: a batch of three descriptors where two have SaveToFile set starts reportCount
        /// at 2, enqueues those two, and returns once two SaveToFile events have arrived.
        /// Descriptors without SaveToFile are neither enqueued nor attached.
        /// </summary>
        private static Result<RunReportDescriptor[]> RunReports(this RunReportDescriptorEmailBatch reportDescriptorEmailBatch)
        {
            // Declared outside the try so the finally block can dispose it even when setup throws.
            IDisposable subscription = null; 
            try
            {
                var runReportDescriptors = reportDescriptorEmailBatch.ReportDescriptors.Where(a => a.SaveToFile).ToArray();
                var failedRunReportDescriptors = new List<FailedRunReportDescriptor>();

                var reportCount = runReportDescriptors.Length;
                // These ids restrict the subscription to this batch, so events from other batches
                // running at the same time are ignored.
                var requestIds = runReportDescriptors.Select(b => b.RequestId).ToArray();
                
                // The subscription must exist before enqueueing, or fast reports could publish
                // their SaveToFile event before it is heard.
                subscription = RunReportCompletedObservable.GetObservable()
                    .Where(a => requestIds.Contains(((RunReportDescriptor) a.Sender).RequestId) && a.EventArgs.RunReportActivity == RunReportActivity.SaveToFile)
                    .Subscribe(p =>
                    {
                        // Counts one down per SaveToFile event, success or failure; the wait below
                        // needs exactly one event per request id to finish.
                        reportCount--;
                        var sender = (RunReportDescriptor) p.Sender;
                        // The All check keeps at most one failure entry per request id.
                        if (p.EventArgs.RunReportOutcome == RunReportOutcome.Failed && failedRunReportDescriptors.All(a => a.RunReportDescriptor.RequestId != sender.RequestId))
                        {
                            failedRunReportDescriptors.Add(new FailedRunReportDescriptor(sender, p.EventArgs.ErrorMessage));
                        }
                    });
                
                // Enqueueing only hands the reports to the shared queue; this thread does not run
                // them, it waits below.
                EnqueueReportFunctions.EnqueueRunReportDescriptors(runReportDescriptors);

                while (reportCount > 0) Thread.Sleep(100);
                    
                // Reached once reportCount is zero. With no SaveToFile descriptors it starts at 0,
                // the wait is skipped and success is returned with an empty array, so SendEmail
                // runs with no attachments. One failed report fails the whole batch even if the
                // others succeeded.
                if (failedRunReportDescriptors.Count > 0)
                {
                    LoggingFunctions.LogException($"Can not send email: Batch Id:{reportDescriptorEmailBatch.BatchId}");

                    foreach (var failed in failedRunReportDescriptors)
                        LoggingFunctions.LogException($"RequestId:{failed.RunReportDescriptor.RequestId}: {failed.ErrorMessage}");
                    
                    // The returned message is generic; the per-request details go only to the log
                    // above.
                    return Result.Failure<RunReportDescriptor[]>("Cannot send email");
                }

                return Result.Success(runReportDescriptors);
            }
            catch (Exception e)
            {
                LoggingFunctions.LogException(e);
                // Turning the exception into a failure result lets EnqueueEmailBatch publish it
                // through TapError instead of losing it inside the task.
                return Result.Failure<RunReportDescriptor[]>(e.GetExceptionMessages());
            }
            finally
            {
                // Disposing ends the subscription, so the handler stops counting once this method
                // returns.
                subscription?.Dispose();
            }
        }
        
        private static void SendEmail(this RunReportDescriptorEmailBatch reportDescriptorEmailBatch, RunReportDescriptor[] runReportDescriptors)
        {
            try
            {
                // Each attachment gets the name GetFileName returns for the saved path, while
                // FileName keeps the full saved path and OutputFormat the saved format.
                var attachments = runReportDescriptors.Select(a => new EMailMessageFileAttachment
                {
                    AttachmentFileName = a.SaveToFileOutput.FileName.GetFileName(),
                    FileName = a.SaveToFileOutput.FileName,
                    OutputFormat = a.SaveToFileOutput.OutputFormat
                }).ToArray();
                
                var descriptor = reportDescriptorEmailBatch.EmailOutputDescriptor;
                // The batch's DeleteFilesAfterEmailed flag is handed on together with the
                // attachments.
                descriptor.SendEmail(attachments, reportDescriptorEmailBatch.DeleteFilesAfterEmailed);
                // Success is published only after SendEmail returned without throwing.
                EmailBatchCompletedObservable.Publish(
                    reportDescriptorEmailBatch,
                    RunReportCompletedArgs.Success(RunReportActivity.SendEmail, Guid.Empty)
                    );
            }
            catch (Exception e)
            {
                LoggingFunctions.LogException(e);
                // A failure in building or sending the email is reported on the same observable,
                // carrying the exception messages.
                var eventArgs = RunReportCompletedArgs.Failed(RunReportActivity.SendEmail, Guid.Empty);
                eventArgs.ErrorMessage = e.GetExceptionMessages();
                EmailBatchCompletedObservable.Publish(
                    reportDescriptorEmailBatch,
                    eventArgs
                );
            }
        }
        
        #endregion Private Methods
    }
}
