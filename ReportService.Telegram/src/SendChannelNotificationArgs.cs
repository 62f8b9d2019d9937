/*
 * Carries the result of one channel send to the optional callback of SendChannelNotification: the
 * descriptor and message text, the outcome, and on failure the exception. The two factory methods
 * fill these fields, and Exception stays null for a success.
 */
using System;
using ReportService.Api.Models;

namespace ReportService.Telegram
{
    public struct SendChannelNotificationArgs
    {
        public TelegramChannelMessageDescriptor Descriptor { get; set; }
        public Exception Exception { get; set; }
        public string Message { get; set; }
        public SendChannelNotificationOutcome Outcome { get; set; }
    }

    public static class SendChannelNotificationArgsFunctions
    {
        public static SendChannelNotificationArgs Success(
            TelegramChannelMessageDescriptor descriptor,
            string message) =>
            new SendChannelNotificationArgs
                { Descriptor = descriptor, Message = message, Outcome = SendChannelNotificationOutcome.Success };

        /// <summary>
        /// Used when the send task faults; the exception passed in is that task's aggregate
        /// exception.
        /// </summary>
        public static SendChannelNotificationArgs Failed(
            TelegramChannelMessageDescriptor descriptor,
            string message, Exception exception) =>
            new SendChannelNotificationArgs
            {
                Descriptor = descriptor,
                Exception = exception,
                Message = message,
                Outcome = SendChannelNotificationOutcome.Failed
            };
    }
}
