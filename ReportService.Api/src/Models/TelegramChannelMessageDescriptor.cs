namespace ReportService.Api.Models
{
    /// <summary>
    /// A Telegram notification configuration, stored as JSON in system options: the slugs name
    /// the system options that hold the bot token and the channel id.
    /// </summary>
    public class TelegramChannelMessageDescriptor
    {
        public string BotApiTokenSlug { get; set; }
        public string ChannelIdSlug { get; set; }
        public TelegramMessageTextType MessageTextType { get; set; }
    }
}
