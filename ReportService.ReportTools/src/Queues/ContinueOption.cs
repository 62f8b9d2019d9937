/*
 * Two-valued choice; Continue is the enum's default value 0.
 */
namespace ReportService.ReportTools.Queues
{
    public enum ContinueOption
    {
        Continue,
        Break
    }
}
