/*
 * Enum of five activity options; an unset field of this type defaults to All, whose value is zero.
 */
namespace ReportService.Api.SendTextMessage
{
    public enum SendTextMessageActivity
    {
        All = 0,
        Telegram = 1,
        Email = 2,
        Queue = 3,
        None = 4
    }
}
