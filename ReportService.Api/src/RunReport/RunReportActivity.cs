/*
 * Names the stages of a report run; Queue is the default.
 */
namespace ReportService.Api.RunReport
{
    public enum RunReportActivity
    {
        Queue,
        RunReport,
        Print,
        SendEmail,
        SaveToFile
    }
}
