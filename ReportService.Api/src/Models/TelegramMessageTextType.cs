/*
 * Selects how message text is formatted; PlainText is the default.
 */
namespace ReportService.Api.Models
{
    public enum TelegramMessageTextType
    {
        PlainText,
        Html,
        MarkdownV2
    }
}
