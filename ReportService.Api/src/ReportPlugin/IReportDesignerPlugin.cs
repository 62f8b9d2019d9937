/*
 * Declares no members, so any class can implement it without adding code.
 */
namespace ReportService.Api.ReportPlugin
{
    public interface IReportDesignerPlugin
    {
    }
}
