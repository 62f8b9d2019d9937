/*
 * Queues a Telegram text message by building a descriptor with the system API key from the
 * key-value store. The descriptor is then submitted to the report service API at the configured
 * base address.
 */
using QuavoNia.Core.DataAccess;

using ReportService.Api.Extensions;
using ReportService.Api.Models;

namespace ReportService.ReportTools.SendTextMessage
{
	public static class TelegramFunctions
	{
		public static void SendTelegramMessage(this string telegramDistributionList, string message)
		{
			TextMessageDescriptor descriptor = SubmitTextMessageFunctions
				.NewTextMessageDescriptor(KeyValueFunctions.GetKeyValueAsString("system-api-key"));
			descriptor.TelegramDistributionList = telegramDistributionList;
			descriptor.Message = message;

			SubmitTextMessageFunctions.SubmitTextMessage(
				descriptor,
				KeyValueFunctions.GetKeyValueAsString("report-service-api-base-address"));
		}
	}
}
