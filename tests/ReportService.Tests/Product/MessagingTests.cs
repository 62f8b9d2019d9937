/*
 * Sends text messages through the descriptor's execute path, to Telegram and by e-mail, and checks
 * the completion events each send publishes along with what reached the Telegram log and the SMTP
 * sink. The constructor writes a fixed set of messaging options into the key-value store; other
 * test classes reuse the same method. Each test subscribes to completion events before executing
 * and filters them by sender, so no event published during execution is missed and other
 * descriptors' events are ignored.
 */
using System;
using System.Linq;
using QuavoNia.Core.DataAccess;
using ReportService.Api.Models;
using ReportService.Api.SendTextMessage;
using ReportService.ReportTools.SendTextMessage;
using Xunit;
using static ReportService.Tests.ProductFixtures;

namespace ReportService.Tests.Product
{
    /// <summary>
    /// Text messages to Telegram (the Bot API stand-in) and by e-mail (the SMTP sink).
    /// </summary>
    public class MessagingTests
    {
        public MessagingTests()
        {
            TestEnvironment.Start();
            UseTestMessagingOptions();
        }

        /// <summary>
        /// The options form chains of keys: list tests names config tests-config, whose JSON slugs
        /// select the bot token and channel keys ending in -tests. E-mail list tests holds one
        /// address plus #more, and #more holds a second address and the first again, so expansion
        /// must drop the duplicate, as the e-mail tests assert.
        /// </summary>
        internal static void UseTestMessagingOptions()
        {
            KeyValueFunctions.SetKeyValue("telegram-notification-distribution-list-tests", "tests-config");
            KeyValueFunctions.SetKeyValue("telegram-notification-config-tests-config", "{\"BotApiTokenSlug\":\"tests\",\"ChannelIdSlug\":\"tests\",\"MessageTextType\":\"PlainText\"}");
            KeyValueFunctions.SetKeyValue("telegram-bot-api-token-tests", "123456:test-token");
            KeyValueFunctions.SetKeyValue("telegram-channel-id-tests", "@tests_channel");
            KeyValueFunctions.SetKeyValue("smtp-server-name", "127.0.0.1");
            // Points SMTP at the local sink's port, without SSL.
            KeyValueFunctions.SetKeyValue("smtp-server-port", TestEnvironment.SmtpPort.ToString());
            KeyValueFunctions.SetKeyValue("smtp-use-ssl", "false");
            KeyValueFunctions.SetKeyValue("email-notification-default-from-name", "Report Service");
            KeyValueFunctions.SetKeyValue("email-notification-default-from-email-address", "reports@example.com");
            KeyValueFunctions.SetKeyValue("email-notification-distribution-list-tests", "first@example.com,#more");
            KeyValueFunctions.SetKeyValue("email-notification-distribution-list-more", "second@example.com,first@example.com");
        }

        /// <summary>
        /// Events are gathered into a list that grows as they are published; matching on sender
        /// keeps only this descriptor's events.
        /// </summary>
        private static System.Collections.Generic.List<SendTextMessageCompletedArgs> Published(TextMessageDescriptor descriptor) =>
            Collect(SendTextMessageCompletedObservable.GetObservable(), e => e.Sender == descriptor);

        [Fact]
        public void TelegramMessageIsSentToTheListsChannelOnceWithinTheThrottle()
        {
            var text = "Backup done " + Guid.NewGuid();
            // The descriptor asks for Html while the list's config says PlainText, and the log
            // line must show Html.
            var descriptor = new TextMessageDescriptor { SendToTelegramChannel = true, TelegramDistributionList = "#tests", Message = text, MessageTextType = TelegramMessageTextType.Html };
            // Same text and list, but a separate descriptor, sent straight after the first so that
            // it falls inside the throttle.
            var repeat = new TextMessageDescriptor { SendToTelegramChannel = true, TelegramDistributionList = "#tests", Message = text };
            var published = Published(descriptor);
            var repeatPublished = Published(repeat);

            descriptor.ExecuteTextMessageDescriptor();
            repeat.ExecuteTextMessageDescriptor();

            Assert.Equal(SendTextMessageOutcome.Success, published.Single(a => a.SendTextMessageActivity == SendTextMessageActivity.Telegram).SendTextMessageOutcome);
            // The throttled repeat publishes no event at all, not even a failure.
            Assert.Empty(repeatPublished);
            // Exactly one log line carries the text, the channel and the text type, which proves a
            // single send.
            Assert.Single(StandInLog("telegram.log").Split('\n'), line => line.Contains(text) && line.Contains("@tests_channel") && line.Contains("Html"));
        }

        [Fact]
        public void UnknownEntryOfATelegramListIsSkippedAndTheKnownOnesStillSent()
        {
            var text = "Partly known " + Guid.NewGuid();
            // The unknown list comes first, so skipping it must not end the loop before the known
            // list is reached.
            var descriptor = new TextMessageDescriptor { SendToTelegramChannel = true, TelegramDistributionList = "#nosuchlist,#tests", Message = text };
            var published = Published(descriptor);

            descriptor.ExecuteTextMessageDescriptor();

            // Single shows that the skipped entry publishes no failure of its own.
            Assert.Equal(SendTextMessageOutcome.Success, published.Single().SendTextMessageOutcome);
            Assert.Contains(text, StandInLog("telegram.log"));
        }

        [Fact]
        public void TelegramSendThatTheApiRefusesIsPublishedAsATelegramFailure()
        {
            // A list of its own reuses the tests bot token with a separate channel, which keeps
            // this failing send apart from the other tests' sends.
            KeyValueFunctions.SetKeyValue("telegram-notification-distribution-list-refused", "refused-config");
            KeyValueFunctions.SetKeyValue("telegram-notification-config-refused-config", "{\"BotApiTokenSlug\":\"tests\",\"ChannelIdSlug\":\"refused\",\"MessageTextType\":\"PlainText\"}");
            KeyValueFunctions.SetKeyValue("telegram-channel-id-refused", "@refused_channel");
            // The Bot API refuses a message without text.
            var descriptor = new TextMessageDescriptor { SendToTelegramChannel = true, TelegramDistributionList = "#refused", Message = "" };
            var published = Published(descriptor);

            descriptor.ExecuteTextMessageDescriptor();

            var failed = published.Single();
            Assert.Equal((SendTextMessageActivity.Telegram, SendTextMessageOutcome.Failed), (failed.SendTextMessageActivity, failed.SendTextMessageOutcome));
            // The API's refusal text is carried into the event's error message.
            Assert.Contains("message text is empty", failed.ErrorMessage);
        }

        [Fact]
        public void EmailedTextMessageReachesTheExpandedListWithTheDefaultSubject()
        {
            var text = "Disk almost full " + Guid.NewGuid().ToString("N");
            // A list named without a display name, as a request may send it.
            var descriptor = new TextMessageDescriptor { SendEmail = true, Message = text, EmailOutput = { To = { new EmailAddressDescriptor { DisplayName = null, EmailAddress = "#tests" } } } };
            var published = Published(descriptor);

            descriptor.ExecuteTextMessageDescriptor();

            // E-mail completion may be published after execute returns, so the test waits before
            // reading the list.
            Assert.True(TestEnvironment.WaitFor(() => published.Count > 0));
            Assert.Equal(SendTextMessageOutcome.Success, published.Single().SendTextMessageOutcome);
            var mail = SmtpSinkMessage(text);
            Assert.Contains("Subject: Notification", mail);
            Assert.Contains("From: \"Report Service\" <reports@example.com>", mail);
            // The list expands to both addresses, with the repeated first address dropped.
            Assert.Contains("To: first@example.com, second@example.com", mail);
        }

        [Theory]
        [InlineData("smtp-server-name", "No SMTP Server settings found in System Options.")]
        [InlineData("email-notification-default-from-email-address", "No from email address provided by the request and no default from email address defined in system options")]
        public void EmailWithoutItsSettingFailsWithTheCodesMessage(string missingOption, string message)
        {
            var descriptor = new TextMessageDescriptor { SendEmail = true, Message = "x", EmailOutput = { To = { new EmailAddressDescriptor { EmailAddress = "a@example.com" } } } };
            var published = Published(descriptor);
            // Blanking the option after subscribing leaves the rest of the configuration intact,
            // so only one setting is missing.
            KeyValueFunctions.SetKeyValue(missingOption, "");
            try
            {
                descriptor.ExecuteTextMessageDescriptor();
            }
            finally
            {
                // Restores the options even when execute throws, because the key-value store
                // outlives this test.
                UseTestMessagingOptions();
            }

            Assert.Equal(SendTextMessageOutcome.Failed, published.Single().SendTextMessageOutcome);
            Assert.Contains(message, published.Single().ErrorMessage);
        }
    }
}
