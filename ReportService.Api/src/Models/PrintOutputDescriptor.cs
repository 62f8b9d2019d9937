namespace ReportService.Api.Models
{
    public class PrintOutputDescriptor
    {
        /// <summary>
        /// Looked up in system options; blank or unknown prints to the default printer.
        /// </summary>
        public string PrinterSlug { get; set; }
        public short NumberOfCopies { get; set; } = 1;
    }
}
