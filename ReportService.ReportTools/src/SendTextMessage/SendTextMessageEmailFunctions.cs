/*
 * Sends a text message as email. It builds a message from the descriptor's email output, with the
 * subject defaulting to Notification, and expands the To distribution lists into addresses. It
 * then sends with retry through the configured SMTP server and reports Email activity outcomes on
 * SendTextMessageCompletedObservable.
 */
using System.Linq;

using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Email;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;

using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Api.SendTextMessage;
using ReportService.ReportTools.Extensions;

namespace ReportService.ReportTools.SendTextMessage
{
	public static class SendTextMessageEmailFunctions
	{
		public static void SendTextMessageEmail(this TextMessageDescriptor descriptor)
		{
			var emailOutput = descriptor.EmailOutput;

			try
			{
				descriptor.EmailOutput.Subject.DefaultIfNull("Notification").CreateEMailMessageWithSubject()
#pragma warning disable 612
					.SetFromEmailAddressOrDefault(emailOutput.From)
#pragma warning restore 612
					.SetToEmailAddresses(
						emailOutput.To.ExplodeEmailDistributionLists().Select(a => new EmailAddress(a.DisplayName, a.EmailAddress)).ToArray())
					.SetBody(descriptor.Message)
					.SendEmailNotificationWithRetry(
						emailOutput.SmtpServer.GetSmtpServerSettings(),
						true,
						exception => SendTextMessageCompletedObservable.Publish(
							descriptor,
							SendTextMessageCompletedArgs.Failed(SendTextMessageActivity.Email, exception.GetExceptionMessages())),
						(message, status) =>
						{
							// Only Sent publishes here. A Failed status adds no notice, so failure
							// notices come only from the exception callback above and the catch
							// below.
							switch (status)
							{
								case SendEmailNotificationStatus.Sent:
									SendTextMessageCompletedObservable.Publish(
										descriptor,
										SendTextMessageCompletedArgs.Success(SendTextMessageActivity.Email));
									break;
								case SendEmailNotificationStatus.Failed:
									break;
								default:
									throw new System.ArgumentOutOfRangeException(nameof(status), status, null);
							}
						},
						true);
			}
			catch (System.Exception e)
			{
				// emailOutput is read before the try but only dereferenced inside it, so a missing
				// EmailOutput also ends here as a Failed notice.
				e.LogException();
				SendTextMessageCompletedObservable.Publish(
					descriptor,
					SendTextMessageCompletedArgs.Failed(SendTextMessageActivity.Email, e.GetExceptionMessages()));
			}
		}
	}
}
