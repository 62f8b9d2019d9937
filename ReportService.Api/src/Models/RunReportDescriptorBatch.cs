/*
 * Groups report descriptors in one list, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace ReportService.Api.Models
{
    public class RunReportDescriptorBatch
    {
        public List<RunReportDescriptor> ReportDescriptors { get; set; } = new List<RunReportDescriptor>();
    }
}
