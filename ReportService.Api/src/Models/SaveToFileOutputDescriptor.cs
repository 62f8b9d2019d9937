namespace ReportService.Api.Models
{
    public class SaveToFileOutputDescriptor
    {
        /// <summary>
        /// May hold {param:name} and {param:timestamp} tokens; a relative name is placed under the
        /// save-to-file root of system options, and the format's extension is added when missing.
        /// </summary>
        public string FileName { get; set; }
        public FileOutputFormat OutputFormat { get; set; }
    }
}
