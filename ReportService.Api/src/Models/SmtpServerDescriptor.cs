/*
 * Holds the settings for reaching an SMTP server; ServerPort is 0 and UseSsl is false until set.
 */
namespace ReportService.Api.Models
{
    public class SmtpServerDescriptor
    {
        public string ServerName { get; set; }
        public int ServerPort { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public bool UseSsl { get; set; }
    }
}
