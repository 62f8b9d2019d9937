/*
 * Sends one email over SMTP, either inline or on a background task, retrying failed SMTP sends
 * with growing waits. The public entry converts an EMailMessage with NewMailMessage and passes it
 * to the private retry loop, which creates a fresh SmtpClient per message from the SmtpServer
 * settings. A lock-guarded counter tracks background sends from just before they start until their
 * finally block runs, and AreEmailsBeingSent and EmailsBusyBeingSentCount expose it for queue
 * polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Mail;
using System.Threading;
using QuavoNia.Core.Logging;
using QuavoNia.Core.RunAsync;

namespace QuavoNia.Core.Email
{
    public static class SendEmailNotificationFunctions
    {
        public static bool AreEmailsBeingSent() => _emailsBeingSentCount > 0;
        
        /// <summary>
        /// When sendAsync is true, this returns at once, and failures reach only the log and the
        /// callbacks, whatever rethrowOnAbort says. When false, it blocks through every retry and
        /// throws when rethrowOnAbort is set.
        /// </summary>
        public static void SendEmailNotificationWithRetry(
            this EMailMessage emailMessage,
            SmtpServer smtpServer,
            bool sendAsync = true,
            Action<Exception> onException = null,
            Action<EMailMessage, SendEmailNotificationStatus> onAsyncComplete = null,
            bool rethrowOnAbort = true)
        {
            // In the synchronous branch, a failure inside NewMailMessage, such as an address
            // MailAddress rejects, happens before the retry loop and propagates even when
            // rethrowOnAbort is false.
            if (sendAsync)
            {
                // Counted before the send starts, so a poll never misses a send in progress.
                IncrementEmailsBeingSentCount();
                AsyncFunctions.RunAsync(new Action<CancellationToken>[]
                {
                    cancellationToken =>
                    {
                        try
                        {
                            // The inner call is forced to rethrow, so an aborted send lands in the
                            // catch below and is reported as Failed instead of falling through to
                            // Sent.
                            emailMessage
                                .NewMailMessage()
                                .SendEmailNotificationWithRetry(smtpServer, rethrowOnAbort: true);
                            onAsyncComplete?.Invoke(emailMessage, SendEmailNotificationStatus.Sent);
                        }
                        catch (Exception exception)
                        {
                            // An abort from the retry loop was already logged there, so it is
                            // logged twice.
                            exception.LogException();
                            onException?.Invoke(exception);
                            onAsyncComplete?.Invoke(emailMessage, SendEmailNotificationStatus.Failed);
                        }
                        finally
                        {
                            DecrementEmailsBeingSentCount();
                        }
                    }
                });
            }
            else
                emailMessage
                    .NewMailMessage()
                    .SendEmailNotificationWithRetry(smtpServer, rethrowOnAbort);
        }

        /// <summary>
        /// Only SmtpException is retried. The waits are 5, 10, 20, 30 and 60 s, giving at most 6
        /// attempts and 125 s of sleep. Any other exception aborts immediately. The message and
        /// the client are disposed on every path.
        /// </summary>
        private static void SendEmailNotificationWithRetry(this MailMessage mailMessage, SmtpServer smtpServer,
            bool rethrowOnAbort)
        {
            var smtpClient = NewSmtpClient(smtpServer);

            // Each index is the wait before the next attempt: after the third SmtpException
            // retryCount is 2, so the thread sleeps 20000 ms and retryCount becomes 3.
            var retryDelayMilliSeconds = new[] {5000, 10000, 20000, 30000, 60000};
            var retryCount = 0;

            try
            {
                while (true)
                    try
                    {
                        ("Sending email: " + mailMessage.Subject + ".").LogInfo();

                        smtpClient.Send(mailMessage);

                        ("Email: " + mailMessage.Subject + " sent.").LogInfo();

                        break;
                    }
                    catch (SmtpException smtpException)
                    {
                        smtpException.LogException();

                        // Checked before the delay array is indexed, so retryCount never goes past
                        // its last index; with a debugger attached it is true on the first
                        // failure, so no retry happens.
                        if (MaximumRetriesReached(retryCount, retryDelayMilliSeconds))
                        {
                            "Email sending aborted.".LogInfo();

                            if (rethrowOnAbort) throw;

                            break;
                        }

                        // Sleeping blocks the current thread; in the synchronous path that is the
                        // caller's thread for the whole backoff.
                        Thread.Sleep(retryDelayMilliSeconds[retryCount]);

                        retryCount++;

                        string.Format("Email send retry count : {0}", retryCount).LogInfo();
                    }
                    catch (Exception exception)
                    {
                        exception.LogException();

                        ("Fatal exception. Email sending aborted: " + mailMessage.Subject).LogInfo();

                        // With rethrowOnAbort false, both abort paths break out and the method
                        // returns normally, so the caller cannot tell a failed send from a
                        // successful one.
                        if (rethrowOnAbort) throw;

                        break;
                    }
            }
            finally
            {
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
        }

        private static SmtpClient NewSmtpClient(SmtpServer smtpServer)
        {
            return new SmtpClient
                {
                    Host = smtpServer.ServerName,
                    Port = smtpServer.ServerPort,
                    EnableSsl = smtpServer.UseSsl,
                    DeliveryMethod = SmtpDeliveryMethod.Network
                }
                .AddSmtpClientCredentials(smtpServer);
        }

        private static SmtpClient AddSmtpClientCredentials(this SmtpClient smtpClient, SmtpServer smtpServer)
        {
            // A blank user name leaves Credentials unset; a user name with an empty password still
            // gets a credential.
            if (!string.IsNullOrWhiteSpace(smtpServer.UserName))
                smtpClient.Credentials =
                    new NetworkCredential(smtpServer.UserName, smtpServer.UserPassword);

            return smtpClient;
        }

        private static bool MaximumRetriesReached(int retryCount,
            IReadOnlyCollection<int> retryDelayMilliSeconds) =>
            retryCount >= retryDelayMilliSeconds.Count || System.Diagnostics.Debugger.IsAttached;

        private static readonly object Lock = new object();

        /// <summary>
        /// Increment and decrement share this lock so concurrent background sends do not lose
        /// updates to the count.
        /// </summary>
        private static readonly System.Action DecrementEmailsBeingSentCount = () =>
        {
            lock (Lock)
                _emailsBeingSentCount--;
        };

        /// <summary>
        /// Reads the same counter as AreEmailsBeingSent, as a number rather than a flag.
        /// </summary>
        public static readonly Func<int> EmailsBusyBeingSentCount = () => _emailsBeingSentCount;

        private static readonly System.Action IncrementEmailsBeingSentCount = () =>
        {
            lock (Lock)
                _emailsBeingSentCount++;
        };

        private static int _emailsBeingSentCount;
    }
}
