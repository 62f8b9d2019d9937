/*
 * Polls the TextMessageQueueEntries table forever at the given delay and, after a successful
 * license check, drains every entry. Each entry becomes a TextMessageDescriptor carrying its
 * message, the "system-api-key" option as API key and its request ID. Email and Telegram are
 * switched on only when the entry's list for that channel is non-blank, and the descriptor is then
 * passed to EnqueueTextMessage. Unlike report entries, nothing is merged with a stored
 * configuration.
 */
using System.Linq;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.LocalDataAccess.Models;
using ReportService.ReportTools.Extensions;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using ReportService.Utilities.Extensions;
using ReportService.LicenseManager;

namespace ReportService.ReportTools.Queues
{
    public static class TextMessageQueueTableFunctions
    {
        public static void MonitorQueue(int queueProcessDelaySeconds)
        {
            AsyncToolFunctions.RunAsyncForever(queueProcessDelaySeconds,
                token =>
                {
                    // The license is checked on every poll, so an invalid registration leaves
                    // queued messages in the table.
                    var result = LicenseManager.LicenseManager.ValidateLicenseFunctions.Validate("ReportService");
                    if (!result.IsValid)
                    {
                        LoggingFunctions.LogException("Application registration not valid.\r\n\r\n" + result.FailureMessage);
                    }
                    else
                    LocalDbContextFunctions.WrapInLocalDbContext(context =>
                    {
                        if (!context.TextMessageQueueEntries.Any()) return;
                        // ToArray takes a snapshot so removals inside the loop do not alter the
                        // sequence being enumerated.
                        var entries = context.TextMessageQueueEntries.ToArray();
                        try
                        {
                            foreach (var entry in entries)
                            {
                                // Removed before it is handed on, so an entry that throws is not
                                // run again on every poll.
                                context.TextMessageQueueEntries.Remove(entry);
                                EnqueueEntry(entry);
                            }
                        }
                        finally
                        {
                            // One SaveChanges per poll commits the removals so far, also when an
                            // entry throws, so earlier entries are not run again.
                            context.SaveChanges();
                        }
                    });
                });
        }

        static void EnqueueEntry(TextMessageQueueEntry entry)
        {
            var descriptor = new TextMessageDescriptor
            {
                ApiKey = KeyValueFunctions.GetKeyValueAsString("system-api-key"),
                Message = entry.Message
            };
            // A null RequestId on the entry keeps the descriptor's default.
            descriptor.RequestId = entry.RequestId ?? descriptor.RequestId;
            descriptor
                .ConfigureEmail(entry)
                .ConfigureTelegram(entry)
                .EnqueueTextMessage();
        }

        static TextMessageDescriptor ConfigureTelegram(this TextMessageDescriptor descriptor, TextMessageQueueEntry entry)
        {
            // The list is copied even when blank; only the flag depends on it.
            descriptor.SendToTelegramChannel = !entry.TelegramDistributionList.IsNullOrWhiteSpace();
            descriptor.TelegramDistributionList = entry.TelegramDistributionList;
            return descriptor;
        }

        static TextMessageDescriptor ConfigureEmail(this TextMessageDescriptor descriptor, TextMessageQueueEntry entry)
        {
            descriptor.SendEmail = !entry.EmailDistributionList.IsNullOrWhiteSpace();
            if (!descriptor.SendEmail) return descriptor;
            // Recipients get an empty display name. Subject is taken as given, even if blank, and
            // no body is set here.
            var emailOutput = new BodyOnlyEmailOutputDescriptor
            {
                Subject = entry.EmailSubject,
                To = entry.EmailDistributionList.ExplodeEmailDistributionList("")
            };

            descriptor.EmailOutput = emailOutput;
            return descriptor;
        }
    }
}
