/*
 * Two-state outcome enum; an unset field of this type defaults to Success, whose value is zero.
 */
namespace ReportService.Api.SendTextMessage
{
    public enum SendTextMessageOutcome
    {
        Success = 0,
        Failed = 1
    }
}
