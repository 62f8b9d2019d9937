/*
 * Chainable logging extensions for text-message descriptors that prefix each message with the
 * request id.
 */
using QuavoNia.Core.Logging;
using ReportService.Api.Models;

namespace ReportService.ReportTools.Extensions
{
    public static class SendTextMessageUtilityFunctions
    {
        public static TextMessageDescriptor LogInfo(this TextMessageDescriptor descriptor, string message)
        {
            LoggingFunctions.LogInfo(descriptor.GetLogMessage(message));
            return descriptor;
        }

        public static TextMessageDescriptor LogError(this TextMessageDescriptor descriptor, string message)
        {
            LoggingFunctions.LogException(descriptor.GetLogMessage(message));
            return descriptor;
        }

        /// <summary>
        /// Example: request id 42 and message "sent" give "TextMessage:42: sent".
        /// </summary>
        private static string GetLogMessage(
            this TextMessageDescriptor descriptor, string message) => 
            $"TextMessage:{descriptor.RequestId}: {message}";
    }
}
