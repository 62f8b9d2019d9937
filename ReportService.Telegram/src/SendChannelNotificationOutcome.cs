/*
 * Tells the callback whether a channel send succeeded or failed.
 */
namespace ReportService.Telegram
{
    public enum SendChannelNotificationOutcome
    {
        Success,
        Failed
    }
}
