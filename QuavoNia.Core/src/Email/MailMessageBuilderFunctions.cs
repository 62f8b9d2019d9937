using System.Net.Mail;
using System.Net.Mime;
using QuavoNia.Core.Lists;

namespace QuavoNia.Core.Email
{
    public static class MailMessageBuilderFunctions
    {
        /// <summary>
        /// Builds a new MailMessage from the EMailMessage. The send path disposes it, and that also
        /// releases its attachment streams. The body is empty rather than null, which Mono's
        /// SmtpClient cannot send with attachments.
        /// </summary>
        public static MailMessage NewMailMessage(this EMailMessage emailMessage) =>
            new MailMessage { Body = string.Empty }
                .AddFromAddressDetails(emailMessage)
                .AddReplyToAddressDetails(emailMessage)
                .AddToEMailAddresses(emailMessage)
                .AddCcEMailAddresses(emailMessage)
                .AddAttachments(emailMessage)
                .AddSubject(emailMessage)
                .AddBody(emailMessage);

        private static MailMessage AddFromAddressDetails(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            var fromAddress =
                new MailAddress(emailMessage.FromEmailAddress.EMailAddress, emailMessage.FromEmailAddress.Name);

            mailMessage.From = fromAddress;

            return mailMessage;
        }

        private static MailMessage AddReplyToAddressDetails(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            // Reply-to is optional. When it is null, ReplyToList stays empty.
            if (emailMessage.ReplyToEmailAddress == null)
                return mailMessage;

            var replyToAddress = new MailAddress(emailMessage.ReplyToEmailAddress.EMailAddress,
                emailMessage.ReplyToEmailAddress.Name);

            mailMessage.ReplyToList.Add(replyToAddress);

            return mailMessage;
        }

        private static MailMessage AddCcEMailAddresses(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            // Both are trimmed before parsing, so stray spaces do not end up in the header. The
            // address must be non-null; a null name means none.
            foreach (var ccEMailAddress in emailMessage.CcAddresses)
                mailMessage.CC.Add(new MailAddress(ccEMailAddress.EMailAddress.Trim(), ccEMailAddress.Name?.Trim()));

            return mailMessage;
        }

        private static MailMessage AddToEMailAddresses(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            foreach (var toEmailAddress in emailMessage.ToAddresses)
                mailMessage.To.Add(new MailAddress(toEmailAddress.EMailAddress.Trim(), toEmailAddress.Name?.Trim()));

            return mailMessage;
        }

        /// <summary>
        /// Attachments whose file no longer exists are skipped, so the message is still sent
        /// without them.
        /// </summary>
        private static MailMessage AddAttachments(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            emailMessage.Attachments.Iter<EmailAttachment>(emailAttachment =>
            {
                // Stream-backed attachments bypass the file check, because FileName is then only
                // used to pick the content type.
                if (emailAttachment.HasFileDataStream || System.IO.File.Exists(emailAttachment.FileName))
                    mailMessage.Attachments.Add(emailAttachment.CreateNewAttachment());
            });

            return mailMessage;
        }

        private static Attachment CreateNewAttachment(this EmailAttachment emailAttachment)
        {
            // The content type always comes from FileName, even for streams; an unknown one is sent
            // as application/octet-stream. FileDescription becomes the name the recipient sees.
            var contentType = ContentTypeFunctions.GetContentType(emailAttachment.FileName) ?? MediaTypeNames.Application.Octet;
            
            return emailAttachment.HasFileDataStream
                ? new Attachment(emailAttachment.FileDataStream, new ContentType(contentType)) {Name = emailAttachment.FileDescription}
                : new Attachment(emailAttachment.FileName, contentType) {Name = emailAttachment.FileDescription};
        }

        private static MailMessage AddSubject(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            mailMessage.Subject = emailMessage.Subject;

            return mailMessage;
        }

        /// <summary>
        /// The body is carried only in alternate views, and Body is never set. If both texts are
        /// blank, the message has no body part. The HTML view comes last, as the one mail clients
        /// prefer.
        /// </summary>
        private static MailMessage AddBody(this MailMessage mailMessage, EMailMessage emailMessage)
        {
            mailMessage
                .AddPlainTextBody(emailMessage)
                .AddHtmlBody(emailMessage);

            return mailMessage;
        }

        private static MailMessage AddHtmlBody(this MailMessage mailMessage, EMailMessage emailMessage)
            => mailMessage.AddAlternateView(BodyAsHtml(emailMessage), MediaTypeNames.Text.Html);

        private static MailMessage AddPlainTextBody(this MailMessage mailMessage, EMailMessage emailMessage)
            => mailMessage.AddAlternateView(emailMessage.TextBody, MediaTypeNames.Text.Plain);

            private static MailMessage AddAlternateView(this MailMessage mailMessage, string body, string contentType)
            {
                // A blank body adds no view, so a text-only or HTML-only message has a single
                // part.
                if (!string.IsNullOrWhiteSpace(body))
                    mailMessage.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(body, new ContentType(contentType)));

                return mailMessage;
            }

            /// <summary>
            /// Environment.NewLine is replaced first, so on Windows "a\r\nb" becomes
            /// "a&lt;br/&gt;b" rather than "a&lt;br/&gt;&lt;br/&gt;b". A lone "\r" or "\n" still
            /// becomes one break.
            /// </summary>
            private static string BodyAsHtml(EMailMessage emailMessage)
                => !string.IsNullOrWhiteSpace(emailMessage.Body)
                    ? emailMessage.Body
                        .Replace(System.Environment.NewLine, "<br/>")
                        .Replace("\r", "<br/>")
                        .Replace("\n", "<br/>")
                    : emailMessage.Body;
    }
}
