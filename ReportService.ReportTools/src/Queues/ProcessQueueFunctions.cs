/*
 * Passes a queue-draining delegate and the delay to RunAsyncForever. Each time the callback runs
 * it first validates the license; when the license is invalid it logs and drains nothing, so
 * queued items stay in place.
 */
using System.Threading;
using QuavoNia.Core.Logging;
using ReportService.LicenseManager;
using static ReportService.Utilities.Extensions.AsyncToolFunctions;

namespace ReportService.ReportTools.Queues
{
    public static class ProcessQueueFunctions
    {
        #region Public Methods
       
        public static void ProcessQueue(int queueProcessDelaySeconds, System.Func<CancellationToken, ContinueOption> action)
        {
            RunAsyncForever(queueProcessDelaySeconds, token =>
            {
                var result = LicenseManager.LicenseManager.ValidateLicenseFunctions.Validate("ReportService");
                if (!result.IsValid)
                {
                    LoggingFunctions.LogException("Application registration not valid.\r\n\r\n" + result.FailureMessage);
                    return;
                }
                
                // The loop body is empty because the delegate does all the work; any result other
                // than Continue ends this drain.
                while (action(token) == ContinueOption.Continue)
                {
                        
                }
            });
        }
        
        #endregion Public Methods
    }
}
