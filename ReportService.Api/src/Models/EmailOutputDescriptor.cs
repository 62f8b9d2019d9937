/*
 * Extends the body-only email output with an HTML body and an attachment file name.
 */
namespace ReportService.Api.Models
{
    public class EmailOutputDescriptor : BodyOnlyEmailOutputDescriptor
    {
        public string HtmlBody { get; set; }
        public string AttachmentFileName { get; set; }
    }
}
