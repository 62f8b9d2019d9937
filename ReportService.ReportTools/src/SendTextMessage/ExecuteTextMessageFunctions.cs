/*
 * Runs a text-message request. After a null check it sends the message to each expanded Telegram
 * destination and then by email, as the descriptor's flags select, logging START and END around
 * the work. Per-destination Telegram outcomes arrive through the OnCompleted callback and are
 * published on SendTextMessageCompletedObservable. An exception anywhere publishes a single Failed
 * notice with activity None.
 */
using System;
using System.Linq;

using QuavoNia.Core.Logging;

using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Api.SendTextMessage;
using ReportService.ReportTools.Extensions;
using ReportService.Telegram;

namespace ReportService.ReportTools.SendTextMessage
{
	public static class ExecuteTextMessageFunctions
	{
		public static void ExecuteTextMessageDescriptor(this TextMessageDescriptor descriptor, Action<string> onFailure = null)
		{
			// The null case is the only one reported through onFailure; all later outcomes go out
			// as completion notices.
			if (descriptor is null)
			{
				LoggingFunctions.LogException("Text message descriptor may not be null.");
				onFailure?.Invoke("Text message descriptor may not be null.");
				return;
			}

			LoggingFunctions.LogInfo($"{descriptor.RequestId}:START:Send text message");

			try
			{
				if (descriptor.SendToTelegramChannel)
				{
					// The Select is lazy, so MessageTextType is stamped onto each destination only
					// as the foreach reaches it.
					var destinations = descriptor.TelegramDistributionList.ExplodeDistributionListConfiguration().Where(a => a is not null)
						.Select(
							a =>
							{
								a.MessageTextType = descriptor.MessageTextType;

								return a;
							});

					foreach (var destination in destinations)
					{
						destination.SendChannelNotification(descriptor.Message, OnCompleted(descriptor));
					}

					LoggingFunctions.LogInfo($"{descriptor.RequestId}:TELEGRAM:Message sent");
				}

				// The two channels are independent flags, but an exception while sending to
				// Telegram skips the email step.
				if (descriptor.SendEmail)
				{
					descriptor.SendTextMessageEmail();

					LoggingFunctions.LogInfo($"{descriptor.RequestId}:EMAIL:Message sent");
				}
			}
			catch (Exception e)
			{
				e.LogException();
				SendTextMessageCompletedObservable.Publish(
					descriptor,
					SendTextMessageCompletedArgs.Failed(SendTextMessageActivity.None, e.GetExceptionMessages()));
			}
			finally
			{
				// END is logged after failures as well.
				LoggingFunctions.LogInfo($"{descriptor.RequestId}:END:Send text message");
			}
		}

		private static Action<SendChannelNotificationArgs> OnCompleted(TextMessageDescriptor descriptor) =>
			args =>
			{
				switch (args.Outcome)
				{
					case SendChannelNotificationOutcome.Success:
						SendTextMessageCompletedObservable.Publish(
							descriptor,
							SendTextMessageCompletedArgs.Success(SendTextMessageActivity.Telegram));
						break;
					case SendChannelNotificationOutcome.Failed:
						SendTextMessageCompletedObservable.Publish(
							descriptor,
							SendTextMessageCompletedArgs.Failed(
								SendTextMessageActivity.Telegram,
								args.Exception.GetExceptionMessages()));
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			};
	}
}
