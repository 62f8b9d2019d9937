/*
 * Builds MailMessage objects from EMailMessage and sends them with retry to a tiny in-process SMTP
 * server. SmtpSink listens on a loopback port, speaks just enough SMTP for the client to finish a
 * session, and queues each session's transcript. SendAndWait starts the send and blocks until the
 * status callback sets an event or the timeout passes. The building tests check addresses,
 * alternate views and attachments without sending anything.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using QuavoNia.Core.Email;
using Xunit;

namespace ReportService.Tests.Library
{
    // E-mail building (EmailMessageFunctions, MailMessageBuilderFunctions) and sending with retry
    // through System.Net.Mail to a minimal SMTP listener run by the test.
    public class CoreEmailTests
    {
        public CoreEmailTests() => TestEnvironment.Start();

        // Accepts SMTP sessions on a free 127.0.0.1 port and records each session's transcript;
        // the first refuseFirst connections are turned away with 421.
        private sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system choose a free port, which Port reads back after
            /// Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Only the single accept loop reads and decrements this, one connection at a time.
            /// </summary>
            private int _refuseFirst;
            /// <summary>
            /// A blocking collection lets a test wait with TryTake for a session that finishes on
            /// the background thread.
            /// </summary>
            public readonly BlockingCollection<string> Sessions = new BlockingCollection<string>();
            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public SmtpSink(int refuseFirst = 0)
            {
                _refuseFirst = refuseFirst;
                _listener.Start();
                // Connections are served one after another on one pool thread; Stop in Dispose
                // makes AcceptTcpClient throw, which ends the loop.
                Task.Run(() =>
                {
                    try { while (true) using (var client = _listener.AcceptTcpClient()) Serve(client.GetStream()); }
                    catch (Exception) { /* stopped */ }
                });
            }

            private void Serve(Stream stream)
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                // Post-decrement: with refuseFirst 1 the first connection sees 1 > 0 and is
                // refused, the counter drops to 0, and the next connection is served. A refused
                // connection adds no transcript.
                if (_refuseFirst-- > 0) { writer.WriteLine("421 busy, try later"); return; }
                // The greeting has to come first, since the client waits for it before sending a
                // command.
                writer.WriteLine("220 lib-sink");
                var transcript = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    transcript.AppendLine(line);
                    // The command line is recorded first; after DATA the message lines up to the
                    // lone "." terminator are recorded too, which is how the headers reach the
                    // transcript.
                    if (line.StartsWith("DATA", StringComparison.OrdinalIgnoreCase))
                    {
                        writer.WriteLine("354 end with .");
                        while ((line = reader.ReadLine()) != null && line != ".") transcript.AppendLine(line);
                        writer.WriteLine("250 queued");
                    }
                    else if (line.StartsWith("QUIT", StringComparison.OrdinalIgnoreCase))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else writer.WriteLine("250 ok");
                }
                // Reached after QUIT or when the client closes the stream, so every served session
                // is queued.
                Sessions.Add(transcript.ToString());
            }

            public void Dispose() => _listener.Stop();
        }

        /// <summary>
        /// Sender with a display name, two recipients in one "; "-separated string with mixed case,
        /// and a body with a bare \n line break.
        /// </summary>
        private static EMailMessage NewNotification(string subject) =>
            subject.CreateEMailMessageWithSubject()
                .SetFromEmailAddress("Report Service", "reports@example.com")
                .SetToEmailAddresses("Alice@Example.com; bob@example.com")
                .SetBody("Line one\nLine two");

        /// <summary>
        /// The send completes through callbacks: the error callback keeps the last exception
        /// reported, and the status callback records the status and sets the event. On timeout the
        /// status stays null, so a hang shows up as a failed assert rather than a stuck test.
        /// </summary>
        private static (SendEmailNotificationStatus? Status, Exception Error) SendAndWait(EMailMessage message, int port, int seconds, string host = "127.0.0.1", bool rethrowOnAbort = true)
        {
            SendEmailNotificationStatus? status = null;
            Exception error = null;
            var done = new ManualResetEventSlim();
            message.SendEmailNotificationWithRetry(new SmtpServer(host, port), true,
                ex => error = ex,
                (_, s) => { status = s; done.Set(); }, rethrowOnAbort);
            // The bool result of Wait is ignored; a timeout is detected by the null status.
            done.Wait(TimeSpan.FromSeconds(seconds));
            return (status, error);
        }

        [Fact]
        public void SendWithRetry_DeliversTheMessage_AndReportsSent()
        {
            using (var sink = new SmtpSink())
            {
                var subject = "Sales report " + Guid.NewGuid().ToString("N");
                var (status, error) = SendAndWait(NewNotification(subject), sink.Port, 30);

                Assert.Null(error);
                Assert.Equal(SendEmailNotificationStatus.Sent, status);
                Assert.True(sink.Sessions.TryTake(out var session, 5000));
                // The Subject header is visible because the transcript includes the lines sent
                // after DATA.
                Assert.Contains("Subject: " + subject, session);
                // Both recipients must be sent RCPT TO; the comparison ignores case because the
                // input addresses were mixed-case.
                Assert.Contains("RCPT TO:<alice@example.com>", session, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("RCPT TO:<bob@example.com>", session, StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void SendWithRetry_ServerRefusesFirstAttempt_RetriesAndReportsSent()
        {
            using (var sink = new SmtpSink(refuseFirst: 1))
            {
                // The first retry waits 5 seconds.
                var (status, error) = SendAndWait(NewNotification("Retry " + Guid.NewGuid()), sink.Port, 40);

                Assert.Null(error);
                Assert.Equal(SendEmailNotificationStatus.Sent, status);
                // Exactly one session, because the refused first connection never records a
                // transcript.
                Assert.Equal(1, sink.Sessions.Count);
            }
        }

        [Fact]
        public void SendWithRetry_NothingListening_ReportsFailedAfterTheRetries()
        {
            // A port with no listener, so every connection attempt fails.
            var port = TestEnvironment.FreePort();

            // Five retries wait 5+10+20+30+60 seconds before the send is given up.
            var (status, error) = SendAndWait(NewNotification("Unsent " + Guid.NewGuid()), port, 200);

            Assert.Equal(SendEmailNotificationStatus.Failed, status);
            // The error callback's last exception is the SMTP failure of the final attempt.
            Assert.IsType<SmtpException>(error);
        }

        [Fact]
        public void SendWithRetry_FatalErrorWithoutRethrow_StillReportsFailed()
        {
            // A blank server name is a fatal error, given up at once.
            var (status, error) = SendAndWait(NewNotification("No host " + Guid.NewGuid()), 25, 30, host: " ", rethrowOnAbort: false);

            Assert.Equal(SendEmailNotificationStatus.Failed, status);
            Assert.IsType<InvalidOperationException>(error);
        }

        [Fact]
        public void NewMailMessage_MapsAddressesBodyViewsAndSkipsMissingFiles()
        {
            // An empty CC string yields no CC addresses, and the attachment points at a GUID-named
            // file that is never created.
            var mail = NewNotification("Weekly")
                .SetReplyToEmailAddress("Desk", "desk@example.com")
                .SetCcEmailAddresses("")
                .SetTextBody("plain text")
                .AddFileAttachment("Gone.pdf", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf"))
                .NewMailMessage();

            Assert.Equal("reports@example.com", mail.From.Address);
            Assert.Equal("Report Service", mail.From.DisplayName);
            // The mixed-case input addresses come out lower-cased and in their original order.
            Assert.Equal(new[] { "alice@example.com", "bob@example.com" }, mail.To.Select(a => a.Address));
            Assert.Empty(mail.CC);
            Assert.Equal("desk@example.com", mail.ReplyToList.Single().Address);
            // The missing file is skipped, not turned into an error.
            Assert.Empty(mail.Attachments);
            // The HTML view comes last, as the one mail clients prefer.
            Assert.Equal(new[] { "text/plain", "text/html" }, mail.AlternateViews.Select(v => v.ContentType.MediaType));
            // ToDictionary keyed on media type relies on there being one view per type.
            var views = mail.AlternateViews.ToDictionary(v => v.ContentType.MediaType, v => new StreamReader(v.ContentStream).ReadToEnd());
            // The \n in the body becomes <br/> in the HTML view, while SetTextBody supplies the
            // plain view on its own.
            Assert.Equal("Line one<br/>Line two", views["text/html"]);
            Assert.Equal("plain text", views["text/plain"]);
        }

        [Fact]
        public void NewMailMessage_StreamAttachment_KeepsItsRegisteredContentType()
        {
            // ContentTypeFunctions reads MIME types from the registry (under Mono an empty one),
            // so the test registers the extension when the machine does not know it.
            const string extension = ".libpdf";
            // Writing under HKEY_CLASSES_ROOT needs registry write access; the finally block
            // removes the key even when an assert fails.
            using (var key = Registry.ClassesRoot.CreateSubKey(extension))
                key.SetValue("Content Type", "application/pdf");
            try
            {
                var mail = NewNotification("Stream")
                    .AddAttachment(new EmailAttachment("Sales.pdf", "sales" + extension) { FileDataStream = new MemoryStream(new byte[] { 37, 80, 68, 70 }) })
                    .NewMailMessage();

                var attachment = mail.Attachments.Single();
                Assert.Equal("application/pdf", attachment.ContentType.MediaType);
                // The attachment takes its Name from the first constructor argument, not from the
                // file name.
                Assert.Equal("Sales.pdf", attachment.Name);
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(extension);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NewMailMessage_AttachmentWithUnregisteredExtension_StillBuilds(bool fromStream)
        {
            // GetTempFileName creates a real empty file for the file-path case; the stream case
            // does not use it, but finally deletes it in both cases.
            var file = Path.GetTempFileName();
            try
            {
                // Both cases use an extension nothing has registered, so no content type is found
                // and building must still succeed.
                var attachment = fromStream
                    ? new EmailAttachment("Data.unregistered", "data.unregistered") { FileDataStream = new MemoryStream(new byte[] { 1 }) }
                    : new EmailAttachment("Data.unregistered", file);
                var mail = NewNotification("Unknown type").AddAttachment(attachment).NewMailMessage();
                Assert.Equal("Data.unregistered", mail.Attachments.Single().Name);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
