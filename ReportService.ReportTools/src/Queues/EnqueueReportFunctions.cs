/*
 * Keeps a process-wide, in-memory queue of report descriptors. The enqueue methods add to it from
 * any thread, and ProcessQueue drains it on a background worker that runs each descriptor through
 * ExecuteRunReportDescriptor. RegisterProviders points the enqueue hooks on SubmitReportFunctions
 * at these methods and at EnqueueEmailBatch, so it has to run before those hooks are used. Email
 * batches add their reports to this same queue and wait for the worker to run them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using QuavoNia.Core.Logging;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.RunReport;

namespace ReportService.ReportTools.Queues
{
    public static class EnqueueReportFunctions
    {
        #region Private Variables
        
        /// <summary>
        /// A ConcurrentQueue lets callers enqueue while the worker dequeues on another thread,
        /// without locks. Items live only in memory for the life of the process.
        /// </summary>
        private static readonly ConcurrentQueue<RunReportDescriptor> ReportDescriptors =
            new ConcurrentQueue<RunReportDescriptor>();
        
        #endregion Private Variables
        
        #region Public Methods

        public static void EnqueueReportBatch(this RunReportDescriptorBatch descriptorBatch)
        {
            EnqueueRunReportDescriptors(descriptorBatch.ReportDescriptors);
        }

        /// <summary>
        /// Enqueues in enumeration order and writes one log line per descriptor.
        /// </summary>
        public static void EnqueueRunReportDescriptors(this IEnumerable<RunReportDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
                EnqueueReport(descriptor);
        }
        
        public static void EnqueueReport(this RunReportDescriptor descriptor)
        {
            LoggingFunctions.LogInfo($"Report {descriptor.RequestId}:Report ID:{descriptor.ReportSlug} enqueued.");
            ReportDescriptors.Enqueue(descriptor);
        }
        
        /// <summary>
        /// Each call to the delegate takes one descriptor. An empty queue returns Break and ends
        /// the current drain; a failing report is logged and the loop moves on to the next one.
        /// </summary>
        public static void ProcessQueue(int queueProcessDelaySeconds)
        {
            ProcessQueueFunctions.ProcessQueue(queueProcessDelaySeconds, (token) =>
            {
                RunReportDescriptor report = null;
                try
                {
                    if (!ReportDescriptors.TryDequeue(out report))
                    {
                        return ContinueOption.Break;
                    }
                    report.LogInfo("Dequeued");
                    
                    report.ExecuteRunReportDescriptor();
                    
                    report.LogInfo("SUCCESS");
                }
                catch (Exception e)
                {
                    // Swallowing the exception keeps one bad report from stopping the drain;
                    // "SUCCESS" is skipped for that report.
                    LoggingFunctions.LogException(e);
                }
                finally
                {
                    // The finally block also runs after the Break return, when report is still
                    // null; the null check skips the log there.
                    report?.LogInfo("COMPLETE");
                }
                return ContinueOption.Continue;
            });
        }
        
        /// <summary>
        /// Overwrites whatever was registered before, so the last call wins.
        /// </summary>
        public static void RegisterProviders()
        {
            SubmitReportFunctions.EnqueueReport = EnqueueReport;
            SubmitReportFunctions.EnqueueReportBatch = EnqueueReportBatch;
            SubmitReportFunctions.EnqueueReportEmailBatch = EnqueueEmailBatchFunctions.EnqueueEmailBatch;
        }

        #endregion Public Methods
    }
}
