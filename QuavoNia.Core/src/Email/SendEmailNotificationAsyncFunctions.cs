/*
 * Holds email messages in a process-wide concurrent queue and drains it on a background loop that
 * hands each message to SendEmailNotificationWithRetry with its default asynchronous send, so the
 * loop does not wait for each SMTP exchange. Callers enqueue with
 * QueueEmailNotificationForDelivery and start the loop with StartEmailQueueProcessing; the status
 * methods add the in-flight count kept by SendEmailNotificationFunctions to the queue size.
 */
using System.Collections.Concurrent;

namespace QuavoNia.Core.Email
{
    using RunAsync;
    using Lists;
    using Tools;

    public static class SendEmailNotificationAsyncFunctions
    {
        private static readonly ConcurrentQueue<EMailMessage> EmailQueue = new ConcurrentQueue<EMailMessage>();

        private static bool _emailQueueProcessingStarted;

        public static int EmailQueueMessageCount() => EmailQueue.Count;

        public static bool HasMessagesInQueue() => !EmailQueue.IsEmpty;

        public static bool HasMessagesInQueueOrBeingSent() =>
            HasMessagesInQueue() || SendEmailNotificationFunctions.AreEmailsBeingSent();

        public static void QueueEmailNotificationForDelivery(this EMailMessage emailMessage) =>
            EmailQueue.Enqueue(emailMessage);

        public static System.Threading.CancellationToken StartEmailQueueProcessing(this SmtpServer smtpServer)
            => AsyncFunctions.RunAsync(new System.Action<System.Threading.CancellationToken>[]
            {
                cancellationToken => cancellationToken.RunProcessEmailQueueLoop(smtpServer)
            });

        private static void RunProcessEmailQueueLoop(this System.Threading.CancellationToken cancellationToken,
            SmtpServer smtpServer)
        {
            // Only the first loop runs; later starts return here at once, so their token stops
            // nothing, and the flag is never reset, so a cancelled loop is not restarted.
            if (_emailQueueProcessingStarted)
                return;
            _emailQueueProcessingStarted = true;
            
            cancellationToken
                .LoopUntilCancellationRequest("ProcessEmailQueue", null,
                    () => EmailQueue.FlushConcurrentQueue(emailMessage =>
                        emailMessage.SendEmailNotificationWithRetry(smtpServer)));
        }
    }
}
