/*
 * Turns a distribution-list string into the channel descriptors its entries point to, reading each
 * descriptor from stored JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuavoNia.Core.DataAccess;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.Tools.Extensions;

namespace ReportService.Telegram
{
    public static class TelegramUtilityFunctions
    {
        public static TelegramChannelMessageDescriptor[] ExplodeDistributionListConfiguration(this string distributionList)
        {
            return distributionList.ExplodeDistributionList().ExplodeDistributionListConfiguration();
        }

        private static TelegramChannelMessageDescriptor[] ExplodeDistributionListConfiguration(
            this List<string> distributionList
        )
        {
            // Each entry needs two lookups: its distribution-list key holds a config name, and
            // that config's key holds the descriptor JSON. The result keeps entry order, one
            // descriptor per entry.
            return distributionList.Select(entry =>
                KeyValueFunctions.GetKeyValueAsString(
                    SystemOptionsKeyNames.TelegramNotificationConfig(
                        KeyValueFunctions.GetKeyValueAsString(
                            SystemOptionsKeyNames.TelegramNotificationDistributionList(entry))))).Select(
                JsonConvert.DeserializeObject<TelegramChannelMessageDescriptor>).ToArray();
        }
    }
}
