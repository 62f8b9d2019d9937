using System.Collections.Generic;

namespace ReportService.Api.Models
{
    /// <summary>
    /// An e-mail whose body is supplied by the sender (a text message); no From means the
    /// system-option defaults, no SmtpServer name means the system-option server.
    /// </summary>
    public class BodyOnlyEmailOutputDescriptor
    {
        public EmailAddressDescriptor From { get; set; }
        public List<EmailAddressDescriptor> To { get; set; } = new List<EmailAddressDescriptor>();
        public string Subject { get; set; }
        public SmtpServerDescriptor SmtpServer { get; set; } = new SmtpServerDescriptor();
    }
}
