using System;
using ReportService.Api.Models;

namespace ReportService.Api.Extensions
{
    /// <summary>
    /// Hands report work to the service's queues; the service sets these at start-up.
    /// </summary>
    public static class SubmitReportFunctions
    {
        public static Action<RunReportDescriptor> EnqueueReport;
        public static Action<RunReportDescriptorBatch> EnqueueReportBatch;
        public static Action<RunReportDescriptorEmailBatch> EnqueueReportEmailBatch;
    }
}
