/*
 * Models an outgoing e-mail and builds it with fluent extension methods: each setter changes the
 * given EMailMessage and returns that same instance so calls can chain. The address and attachment
 * lists are created in the constructor and only appended to, so they are never null. Both string
 * overloads of the To and Cc setters split their input on commas and semicolons through
 * ToEmailAddresses.
 */
using System.Linq;
using System.IO;
using System.Collections.Generic;
using QuavoNia.Core.Strings;

namespace QuavoNia.Core.Email
{
    public class EmailAddress
    {
        public string EMailAddress { get; set; }
        public string Name { get; set; }

        public EmailAddress(string name, string emailAddress)
        {
            Name = name;
            EMailAddress = emailAddress;
        }

        /// <summary>
        /// Both parts are string.Empty, not null; EmptyArray returns a new zero-length array on
        /// each call.
        /// </summary>
        public static EmailAddress Empty() => new EmailAddress(string.Empty, string.Empty);
        public static EmailAddress[] EmptyArray() => new EmailAddress[] { };
    }

    public class EmailAttachment
    {
        public string FileDescription { get; set; }
        public string FileName { get; set; }
        public Stream FileDataStream { get; set; }

        /// <summary>
        /// False when the stream is null or has zero length; Stream.Length throws
        /// NotSupportedException on a stream that cannot seek.
        /// </summary>
        public bool HasFileDataStream => FileDataStream?.Length > 0;

        public EmailAttachment()
        {
        }

        /// <summary>
        /// Leaves FileDataStream null, so HasFileDataStream is false for attachments made this way,
        /// as in AddFileAttachment.
        /// </summary>
        public EmailAttachment(string fileDescription, string fileName)
        {
            FileDescription = fileDescription;
            FileName = fileName;
        }
    }

    public class EMailMessage
    {
        /// <summary>
        /// Only the constructor assigns these lists, so callers add to them rather than replace
        /// them.
        /// </summary>
        public List<EmailAttachment> Attachments { get; private set; }
        public string Body { get; set; }
        public List<EmailAddress> CcAddresses { get; private set; }
        public EmailAddress FromEmailAddress { get; set; }
        public EmailAddress ReplyToEmailAddress { get; set; }
        public string Subject { get; set; }
        public string TextBody { get; set; }
        public List<EmailAddress> ToAddresses { get; private set; }

        public EMailMessage()
        {
            Attachments = new List<EmailAttachment>();
            CcAddresses = new List<EmailAddress>();
            ToAddresses = new List<EmailAddress>();
        }
    }

    public static class EmailMessageFunctions
    {
        /// <summary>
        /// Extension on the subject string, e.g. "Report".CreateEMailMessageWithSubject() yields a
        /// new message whose Subject is "Report".
        /// </summary>
        public static EMailMessage CreateEMailMessageWithSubject(this string subject) => CreateEMailMessage().SetSubject(subject);
        public static EMailMessage CreateEMailMessage() => new EMailMessage();

        public static EMailMessage SetFromEmailAddress(this EMailMessage emailMessage, string fromName, string fromEmailAddress)
        {
            emailMessage.FromEmailAddress = new EmailAddress(fromName, fromEmailAddress);
            return emailMessage;
        }

        public static EMailMessage SetReplyToEmailAddress(this EMailMessage emailMessage, string replyToName, string replyToEmailAddress)
        {
            emailMessage.ReplyToEmailAddress = new EmailAddress(replyToName, replyToEmailAddress);
            return emailMessage;
        }

        /// <summary>
        /// Appends to ToAddresses rather than replacing it, so two calls accumulate recipients; a
        /// null or empty array throws, whereas the Cc setters ignore it.
        /// </summary>
        public static EMailMessage SetToEmailAddresses(this EMailMessage emailMessage, EmailAddress[] toEmailAddresses)
        {
            if (toEmailAddresses == null || toEmailAddresses.Length == 0) throw new System.Exception("To email address is empty.");

            emailMessage.ToAddresses.AddRange(toEmailAddresses);
            return emailMessage;
        }

        /// <summary>
        /// Only null or whitespace throws; a string such as ",;" passes the check but parses to no
        /// addresses, so nothing is added.
        /// </summary>
        public static EMailMessage SetToEmailAddresses(this EMailMessage emailMessage, string toEmailAddresses)
        {
            if (string.IsNullOrWhiteSpace(toEmailAddresses)) throw new System.Exception("To email address is empty.");

            emailMessage.ToAddresses.AddRange(ToEmailAddresses(toEmailAddresses));
            return emailMessage;
        }

        /// <summary>
        /// Null or empty input returns the message unchanged; otherwise the addresses are appended.
        /// </summary>
        public static EMailMessage SetCcEmailAddresses(this EMailMessage emailMessage, EmailAddress[] ccEmailAddresses)
        {
            if (ccEmailAddresses is null || ccEmailAddresses.Length == 0) return emailMessage;

            emailMessage.CcAddresses.AddRange(ccEmailAddresses);
            return emailMessage;
        }

        public static EMailMessage SetCcEmailAddresses(this EMailMessage emailMessage, string ccEmailAddresses)
        {
            if (string.IsNullOrWhiteSpace(ccEmailAddresses)) return emailMessage;

            emailMessage.CcAddresses.AddRange(ToEmailAddresses(ccEmailAddresses));
            return emailMessage;
        }

        public static EmailAddress[] ToEmailAddresses(this string emailAddresses)
        {
            // comma separated email address string to EmailAddress list
            return emailAddresses?.Split(new[] { ',', ';' })
                .Where(emailAddress => !emailAddress.IsNullOrWhiteSpace())
                .Select(emailAddress => new EmailAddress(string.Empty, emailAddress.ToLower()))
                .ToArray() ?? new EmailAddress[] { };
        }

        /// <summary>
        /// string.Format runs first and throws FormatException when a placeholder has no matching
        /// argument.
        /// </summary>
        public static EMailMessage SetSubject(this EMailMessage emailMessage, string format, params object[] args) => SetSubject(emailMessage, string.Format(format, args));

        public static EMailMessage SetSubject(this EMailMessage emailMessage, string subject)
        {
            emailMessage.Subject = subject;
            return emailMessage;
        }

        public static EMailMessage SetBody(this EMailMessage emailMessage, string body)
        {
            emailMessage.Body = body;
            return emailMessage;
        }

        public static EMailMessage SetTextBody(this EMailMessage emailMessage, string body)
        {
            emailMessage.TextBody = body;
            return emailMessage;
        }

        public static EMailMessage AddAttachment(this EMailMessage emailMessage, EmailAttachment emailAttachment)
        {
            if (emailAttachment is null) return emailMessage;

            emailMessage.Attachments.Add(emailAttachment);
            return emailMessage;
        }

        /// <summary>
        /// A null or empty array is ignored, but null elements inside the array are added as they
        /// are, whereas AddAttachment skips a null attachment.
        /// </summary>
        public static EMailMessage AddAttachments(this EMailMessage emailMessage, EmailAttachment[] emailAttachments)
        {
            if (emailAttachments is null || emailAttachments.Length == 0) return emailMessage;

            emailMessage.Attachments.AddRange(emailAttachments);
            return emailMessage;
        }

        public static EMailMessage AddFileAttachment(this EMailMessage emailMessage, string fileDescription, string fileName)
        {
            emailMessage.Attachments.Add(new EmailAttachment(fileDescription, fileName));
            return emailMessage;
        }
    }
}
