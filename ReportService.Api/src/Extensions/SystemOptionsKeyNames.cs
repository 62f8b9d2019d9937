/*
 * Builds option key strings by appending a slug or name to a fixed prefix. Apart from the Telegram
 * list name, the argument is inserted unchanged, so a null argument yields a key that ends in a
 * dash.
 */
namespace ReportService.Api.Extensions
{
    /// <summary>
    /// Names of the system options (SystemOptions.KeyName) that are built from a slug or list name.
    /// </summary>
    public static class SystemOptionsKeyNames
    {
        public const string SaveToFileDefaultRoot = "save-to-file-default-root";

        /// <summary>
        /// Takes no argument and always returns the same key.
        /// </summary>
        public static string DefaultPrinterName() => "printer-name-default";
        public static string PrinterName(string printerSlug) => $"printer-name-{printerSlug}";
        public static string ReportId(string reportSlug) => $"report-id-{reportSlug}";
        public static string EmailNotificationDistributionList(string listName) => $"email-notification-distribution-list-{listName}";
        /// <summary>
        /// Leading '#' characters are removed, so "#ops" and "ops" both give
        /// telegram-notification-distribution-list-ops; a null list name throws here.
        /// </summary>
        public static string TelegramNotificationDistributionList(string listName) => $"telegram-notification-distribution-list-{listName.TrimStart('#')}";
        public static string TelegramNotificationConfig(string configName) => $"telegram-notification-config-{configName}";
        public static string TelegramBotApiToken(string botApiTokenSlug) => $"telegram-bot-api-token-{botApiTokenSlug}";
        public static string TelegramChannelId(string channelIdSlug) => $"telegram-channel-id-{channelIdSlug}";
    }
}
