namespace ReportService.Api.ReportPlugin
{
    /// <summary>
    /// A service plug-in: an exported class with a parameterless constructor in a library named by
    /// a plug-in-library-on-* system option.
    /// </summary>
    public interface IReportServicePlugin
    {
        void Initialise(IServicePluginContext context);
    }
}
