/*
 * Builds and sends report emails. A recipient whose address starts with "#" is treated as a named
 * distribution list: its members are read from a system option, split into addresses, expanded
 * again if they are lists themselves, and deduplicated by address. SendEmail sets the subject and
 * body, applies a from address that falls back to system-option defaults, expands the recipients
 * and adds attachments with cleaned names. It then hands the message and SMTP settings to a
 * retrying sender, with a callback that deletes the attachment files unless deleteFileAfterSend is
 * false.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoNia.Core.Email;
using QuavoNia.Core.FileSystem;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.LocalDataAccess.DataAccess;
using ReportService.ReportTools.RunReport;
using ReportService.Tools.Extensions;
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Strings;

namespace ReportService.ReportTools.Extensions
{
	public static class EmailUtilityFunctions
	{

		/// <summary>
		/// Every address split out of the list gets the same display name.
		/// </summary>
		public static List<EmailAddressDescriptor> ExplodeEmailDistributionList(this string distributionList, string displayName) => distributionList.ExplodeDistributionList().Select(a=>new EmailAddressDescriptor{DisplayName = displayName, EmailAddress = a}).ToList();
		
		public static List<EmailAddressDescriptor> ExplodeEmailDistributionLists(this List<EmailAddressDescriptor> emailAddressDescriptors)
		{
			var result = new List<EmailAddressDescriptor>();
			foreach (var emailAddressDescriptor in emailAddressDescriptors)
			{
				// This lower-cased, left-trimmed copy is used only for the "#" test and the list
				// name, so the options key is built from the lower-case name while a plain
				// recipient is added unchanged.
				var emailAddress = emailAddressDescriptor.EmailAddress.EmptyIfNull().TrimStart().ToLower();
				if (!IsDistributionList(emailAddress))
				{
					result.Add(emailAddressDescriptor);
					continue;
				}
				
				// Example: "#Sales" becomes "#sales", the list name "sales" selects the options
				// key, and a display name of "#sales" is turned by GetDisplayName into the list
				// name with FirstLetterToUpper applied plus " list".
				var explodedEmailAddresses = ExplodeEmailDistributionList(KeyValueFunctions.GetKeyValueAsString( SystemOptionsKeyNames.EmailNotificationDistributionList(GetDistributionListName(emailAddress))), GetDisplayName(emailAddressDescriptor.DisplayName));
				// Members that are themselves "#" entries are expanded by this recursive call
				// before being added.
				result.AddRange(ExplodeEmailDistributionLists(explodedEmailAddresses));
			}
			
			// Deduplication also runs at every level of recursion.
			return result.RemoveDuplicateEmailAddresses();
		}

		/// <summary>
		/// GroupBy keeps groups in order of first appearance, so the first descriptor for each
		/// exact address string wins. The default string comparer is case-sensitive, so addresses
		/// differing only in case are both kept.
		/// </summary>
		public static List<EmailAddressDescriptor> RemoveDuplicateEmailAddresses(this List<EmailAddressDescriptor> list) => list.GroupBy(a=>a.EmailAddress).Select(a=>a.FirstOrDefault()).ToList();

		static string GetDisplayName(string displayName) => IsDistributionList(displayName) ? GetDistributionListName(displayName).FirstLetterToUpper() + " list" : displayName;

		static bool IsDistributionList(string emailAddress) => emailAddress.EmptyIfNull().StartsWith("#");
		static string GetDistributionListName(string emailAddress)
		{
			// The text after the leading "#" gets a "#=" prefix, and the value half of
			// GetKeyValuePair, trimmed, is used as the list name.
			emailAddress = "#" + "=" + emailAddress.Substring(1);
			var (_, listName) = emailAddress.GetKeyValuePair();
			return listName.Trim();
		}

		public static SmtpServer GetSmtpServerSettings(this SmtpServerDescriptor smtpServer)
		{
			// A non-blank ServerName means the descriptor's own server, port, credentials and
			// UseSsl are used as given.
			if (!smtpServer.ServerName.IsNullOrWhiteSpace()) return new SmtpServer(smtpServer.ServerName, smtpServer.ServerPort, smtpServer.UserName, smtpServer.UserPassword) {UseSsl = smtpServer.UseSsl};
			// The "smtp-server-name" option is checked only to fail with a clear message before
			// DefaultSmtpServerSettings is used.
			if (KeyValueFunctions.GetKeyValueAsString("smtp-server-name").IsNullOrWhiteSpace()) throw new System.Exception("No SMTP Server settings found in System Options.");
			return SmtpServerFunctions.DefaultSmtpServerSettings();
		}

		public static EMailMessage SetFromEmailAddressOrDefault(this EMailMessage emailMessage, EmailAddressDescriptor from)
		{
			// When a from descriptor is passed, its blank fields are filled in place, so the
			// caller's object is changed.
			var fromEmailAddress = from ?? new EmailAddressDescriptor();
			if (fromEmailAddress.DisplayName.IsNullOrWhiteSpace())
				fromEmailAddress.DisplayName = KeyValueFunctions
					.GetKeyValueAsString("email-notification-default-from-name");
			if (fromEmailAddress.EmailAddress.IsNullOrWhiteSpace())
				fromEmailAddress.EmailAddress =
					KeyValueFunctions.GetKeyValueAsString("email-notification-default-from-email-address");
				
			// A blank display name is allowed, but a blank address after the default lookup is an
			// error.
			if (fromEmailAddress.EmailAddress.IsNullOrWhiteSpace()) throw new System.Exception("No from email address provided by the request and no default from email address defined in system options (email-notification-default-from-email-address).");
			return EmailMessageFunctions.SetFromEmailAddress(emailMessage, fromEmailAddress.DisplayName, fromEmailAddress.EmailAddress);
		}

		public static EMailMessage AddFileAttachments(this EMailMessage emailMessage, EMailMessageFileAttachment[] fileAttachments)
		{
			foreach (var fileAttachment in fileAttachments)
			{
				// A null name becomes "Report". The extension is then matched to OutputFormat and
				// invalid file-name characters are removed; FileName is passed on unchanged.
				var attachmentFileName = fileAttachment.AttachmentFileName.DefaultIfNull("Report").EnsureCorrectExtension(fileAttachment.OutputFormat).RemoveInvalidCharsFromFileName();
				emailMessage = EmailMessageFunctions.AddFileAttachment(emailMessage, attachmentFileName, fileAttachment.FileName);
			}
			return emailMessage;
		}

		public static void SendEmail(this EmailOutputDescriptor emailOutput, EMailMessageFileAttachment[] attachments, bool deleteFileAfterSend = true)
		{
			var emailMessage = EmailMessageFunctions.CreateEMailMessageWithSubject(emailOutput.Subject.DefaultIfNull("Report"));
			emailMessage = EmailMessageFunctions.SetBody(emailMessage, emailOutput.HtmlBody);
			emailMessage = emailMessage.SetFromEmailAddressOrDefault(emailOutput.From);
			var toEmailAddresses = ExplodeEmailDistributionLists(emailOutput.To)
				.Select(a => new EmailAddress(a.DisplayName, a.EmailAddress))
				.ToArray();
			emailMessage = EmailMessageFunctions.SetToEmailAddresses(emailMessage, toEmailAddresses);
			emailMessage = emailMessage.AddFileAttachments(attachments);

			SendEmailNotificationFunctions.SendEmailNotificationWithRetry(emailMessage, emailOutput.SmtpServer.GetSmtpServerSettings(), true, null,
				(message, status) =>
				{
					// The callback runs for each attachment on the message and deletes the file at
					// its FileName.
					if (!deleteFileAfterSend) return;
					foreach (var attachment in message.Attachments)
					{
						FileFunctions.DeleteFile(attachment.FileName);
					}
				}, true);
		}
	}

	/// <summary>
	/// Describes one attachment. AttachmentFileName is cleaned up in AddFileAttachments before use,
	/// while FileName is passed as given and is the path the send callback deletes.
	/// </summary>
	public struct EMailMessageFileAttachment
	{
		public string AttachmentFileName { get; set; }
		public string FileName { get; set; }
		public FileOutputFormat OutputFormat { get; set; }
	}
}
