/*
 * Sends a message to a Telegram channel through one shared bot client, waits for the send to
 * finish, and reports the result to an optional callback. A throttle runs first and drops a repeat
 * of the same text to the same channel within a configured number of minutes. A dropped message
 * returns without calling the callback. The token and channel id come from key-value lookups, and
 * the API base address comes from app settings.
 */
using System;
using System.Collections.Generic;
using QuavoNia.Core.AppSettings;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Strings;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace ReportService.Telegram
{
    public static class TelegramBotFunctions
    {
        /// <summary>
        /// Built on the first send that passes the throttle, using that descriptor's token slug,
        /// and then reused for every later send whatever its descriptor.
        /// </summary>
        private static TelegramBotClient _bot;
        /// <summary>
        /// Maps a hash of the channel slug and message text to the time that pair was last let
        /// through.
        /// </summary>
        private static readonly Dictionary<int, DateTime> NotificationThrottle = new Dictionary<int, DateTime>();

        public static void SendChannelNotification(this TelegramChannelMessageDescriptor descriptor, string message,
            Action<SendChannelNotificationArgs> onCompleted = null
        )
        {
            if (!MaySendMessage(descriptor, message)) return;
            if (_bot == null)
                _bot = new TelegramBotClient(new TelegramBotClientOptions(
                    KeyValueFunctions.GetKeyValueAsString(
                        SystemOptionsKeyNames.TelegramBotApiToken(descriptor.BotApiTokenSlug)
                    ), AppSettingsFunctions.AppSetting("telegram-bot-api-base-address").DefaultIfNull(null)
                ));

            var task = _bot.SendMessage(
                chatId: KeyValueFunctions.GetKeyValueAsString(
                    SystemOptionsKeyNames.TelegramChannelId(descriptor.ChannelIdSlug)
                ),
                text: message,
                parseMode: descriptor.MessageTextType.GetParseMode()
            );
            // Blocks until the send ends. The wait is on a continuation, so a faulted send does not
            // throw here and reaches the Failed branch below.
            task.ContinueWith(_ => { }).Wait();

            // A faulted send gives the callback the task's exception and is not rethrown, so the
            // caller sees failure only through the callback.
            if (task.IsFaulted)
            {
                onCompleted?.Invoke(SendChannelNotificationArgsFunctions.Failed(descriptor, message, task.Exception));
                return;
            }

            if (onCompleted == null) return;
            onCompleted?.Invoke(SendChannelNotificationArgsFunctions.Success(descriptor, message));
        }

        /// <summary>
        /// Chooses the parse mode sent with the message; an unlisted text type throws here, after
        /// the throttle has already recorded the message.
        /// </summary>
        private static ParseMode GetParseMode(this TelegramMessageTextType descriptorMessageTextType)
        {
            switch (descriptorMessageTextType)
            {
                case TelegramMessageTextType.PlainText:
                    return ParseMode.None;
                case TelegramMessageTextType.Html:
                    return ParseMode.Html;
                case TelegramMessageTextType.MarkdownV2:
                    return ParseMode.Markdown;
                default:
                    throw new ArgumentOutOfRangeException(nameof(descriptorMessageTextType), descriptorMessageTextType, null);
            }
        }

        /// <summary>
        /// The time is stored before the send, so a failed send also starts the window. It is reset
        /// only when a repeat is let through. With a setting of 10: a send at minute 0, a repeat at
        /// minute 5 gives 5 &gt; 10 false and is dropped, and one at minute 11 passes and resets
        /// the time.
        /// </summary>
        private static bool MaySendMessage(TelegramChannelMessageDescriptor descriptor,
            string message
        )
        {
            var hashCode = (descriptor.ChannelIdSlug + "-" + message).GetHashCode();
            if (!NotificationThrottle.ContainsKey(hashCode))
            {
                NotificationThrottle.Add(hashCode, DateTime.Now);
                return true;
            }

            var duplicateNotificationThrottle =
                AppSettingsFunctions.AppSettingAsInt("telegram-duplicate-notification-throttle-minutes");
            var lastNotification = NotificationThrottle[hashCode];
            var maySend = (DateTime.Now - lastNotification).TotalMinutes > duplicateNotificationThrottle;
            if (maySend) NotificationThrottle[hashCode] = DateTime.Now;

            return maySend;
        }
    }
}
