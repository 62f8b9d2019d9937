using System;
using System.Collections.Generic;

namespace ReportService.Api.Models
{
    /// <summary>
    /// Reports whose saved files are sent together in one e-mail.
    /// </summary>
    public class RunReportDescriptorEmailBatch
    {
        public Guid BatchId { get; set; } = Guid.NewGuid();
        public List<RunReportDescriptor> ReportDescriptors { get; set; } = new List<RunReportDescriptor>();
        public EmailOutputDescriptor EmailOutputDescriptor { get; set; } = new EmailOutputDescriptor();
        public bool DeleteFilesAfterEmailed { get; set; }
    }
}
