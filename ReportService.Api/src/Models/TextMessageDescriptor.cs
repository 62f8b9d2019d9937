/*
 * Describes one text message and whether it goes to Telegram, email or both.
 */
using System;

namespace ReportService.Api.Models
{
    public class TextMessageDescriptor
    {
        /// <summary>
        /// Every new instance gets a fresh Guid until something overwrites it.
        /// </summary>
        public Guid RequestId { get; set; } = Guid.NewGuid();
        public string ApiKey { get; set; }
        public string Message { get; set; }
        public TelegramMessageTextType MessageTextType { get; set; }
        public bool SendToTelegramChannel { get; set; }
        public string TelegramDistributionList { get; set; }
        public bool SendEmail { get; set; }
        /// <summary>
        /// Starts non-null, so its fields can be set directly.
        /// </summary>
        public BodyOnlyEmailOutputDescriptor EmailOutput { get; set; } = new BodyOnlyEmailOutputDescriptor();
    }
}
