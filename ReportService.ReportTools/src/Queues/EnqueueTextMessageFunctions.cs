/*
 * Keeps a process-wide, in-memory queue of text message descriptors and drains it in the same way
 * as the report queue. EnqueueTextMessage adds to it from any thread, and ProcessQueue runs each
 * item through ExecuteTextMessageDescriptor on a background worker. Failures are logged per
 * message and do not stop the drain.
 */
using System;
using System.Collections.Concurrent;
using QuavoNia.Core.Logging;
using ReportService.Api.Models;
using ReportService.ReportTools.Extensions;
using ReportService.ReportTools.SendTextMessage;

namespace ReportService.ReportTools.Queues
{
    public static class EnqueueTextMessageFunctions
    {
        #region Private Variables
        
        private static readonly ConcurrentQueue<TextMessageDescriptor> TextMessageDescriptors =
            new ConcurrentQueue<TextMessageDescriptor>();
        
        #endregion Private Variables
        
        #region Public Methods
        
        public static void EnqueueTextMessage(this TextMessageDescriptor textMessageDescriptor)
        {
            // Null is rejected with a log entry rather than an exception, so the caller carries on
            // and the queue never holds null.
            if (textMessageDescriptor == null)
            {
                LoggingFunctions.LogException("textMessageDescriptor may not be null");
                return;
            }
            LoggingFunctions.LogInfo($"Text message {textMessageDescriptor.RequestId} enqueued.");
            TextMessageDescriptors.Enqueue(textMessageDescriptor);
        }

        public static void ProcessQueue(int queueProcessDelaySeconds)
        {
            ProcessQueueFunctions.ProcessQueue(queueProcessDelaySeconds, (token) =>
            {
                TextMessageDescriptor textMessageDescriptor = null;
                try
                {
                    // An empty queue ends this drain until the next run.
                    if (!TextMessageDescriptors.TryDequeue(out textMessageDescriptor))
                    {
                        return ContinueOption.Break;
                    }
                    textMessageDescriptor.LogInfo("Dequeued");
                    
                    textMessageDescriptor.ExecuteTextMessageDescriptor();
                    
                    textMessageDescriptor.LogInfo("SUCCESS");
                }
                catch (Exception e)
                {
                    // Caught so that one failing message does not end the drain; the per-message
                    // log points to the error log.
                    LoggingFunctions.LogException(e);
                    textMessageDescriptor?.LogInfo("FAILED. See error log.");
                }
                finally
                {
                    // After a successful dequeue, "COMPLETE" is logged whether the send succeeded
                    // or failed.
                    textMessageDescriptor?.LogInfo("COMPLETE");
                }
                return ContinueOption.Continue;
            });
        }
        
        #endregion Public Methods
    }
}
