using System;
using System.Collections.Generic;

namespace ReportService.Api.Models
{
    /// <summary>
    /// One report run: which report, its parameters and where the output goes. Posted as JSON to
    /// the REST API and stored as JSON in RunReportConfiguration.Settings.
    /// </summary>
    public class RunReportDescriptor
    {
        public Guid RequestId { get; set; } = Guid.NewGuid();
        public string ReportSlug { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ReportSqlDataConnectionDescriptors.Id of the connection to run on; none keeps the
        /// connection saved in the layout.
        /// </summary>
        public int? ConnectionId { get; set; }
        public List<ReportParameter> ReportParameters { get; set; } = new List<ReportParameter>();
        public bool Print { get; set; }
        public PrintOutputDescriptor PrintOutput { get; set; } = new PrintOutputDescriptor();
        public bool Email { get; set; }
        public EmailOutputDescriptor EmailOutput { get; set; } = new EmailOutputDescriptor();
        public bool SaveToFile { get; set; }
        public SaveToFileOutputDescriptor SaveToFileOutput { get; set; } = new SaveToFileOutputDescriptor();
    }
}
