/*
 * Success is value 0, so an outcome that is never set reads as Success.
 */
namespace ReportService.Api.RunReport
{
    public enum RunReportOutcome
    {
        Success,
        Failed
    }
}
