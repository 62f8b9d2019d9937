using Newtonsoft.Json;
using ReportService.Api.Models;

namespace ReportService.Api.Extensions
{
    public static class RunReportDescriptorFunctions
    {
        /// <summary>
        /// Reads a descriptor stored as JSON, as in RunReportConfiguration.Settings.
        /// </summary>
        public static RunReportDescriptor Deserialize(this string json) => JsonConvert.DeserializeObject<RunReportDescriptor>(json);

        /// <summary>
        /// Zero, which matches no stored connection, when the descriptor names none.
        /// </summary>
        public static int ConnectionIdOrDefault(this RunReportDescriptor descriptor) => descriptor.ConnectionId ?? 0;
    }
}
