/*
 * Extensions for report runs. LogInfo and LogError return the descriptor so calls can be chained,
 * and they prefix messages with the request id and report slug. WithReport swaps the report held
 * in a run context. GetPrinterName maps a printer slug to a configured printer name.
 */
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Logging;
using QuavoNia.Core.Strings;
using ReportService.Api.Extensions;
using ReportService.Api.Models;
using ReportService.ReportTools.RunReport;

namespace ReportService.ReportTools.Extensions
{
    public static class RunReportUtilityFunctions
    {
        public static RunReportDescriptor LogInfo(this RunReportDescriptor descriptor, string message)
        {
            LoggingFunctions.LogInfo(descriptor.GetLogMessage(message));
            return descriptor;
        }

        public static RunReportDescriptor LogError(this RunReportDescriptor descriptor, string message)
        {
            LoggingFunctions.LogException(descriptor.GetLogMessage(message));
            return descriptor;
        }

        /// <summary>
        /// Example: request id 42, slug "invoice" and message "done" give "42:Report invoice:
        /// done".
        /// </summary>
        private static string GetLogMessage(
            this RunReportDescriptor descriptor, string message) => 
            $"{descriptor.RequestId}:Report {descriptor.ReportSlug}: {message}";

        /// <summary>
        /// RunReportContext is a struct passed by value, so only the returned copy holds the new
        /// report; callers must use the return value.
        /// </summary>
        public static RunReportContext WithReport(
            this RunReportContext context, System.Func<DevExpress.XtraReports.UI.XtraReport, DevExpress.XtraReports.UI.XtraReport> func)
        {
            context.Report = func(context.Report);
            return context;
        }

        /// <summary>
        /// Reads the per-slug printer key if it exists. If it is missing or blank, falls back to
        /// the default printer key, and returns an empty string if both give nothing.
        /// </summary>
        public static string GetPrinterName(this string printerSlug)
        {
            string printerName = string.Empty;
            string keyName = SystemOptionsKeyNames.PrinterName(printerSlug);
            if (KeyValueFunctions.GetKeyNameExists(keyName)) printerName = KeyValueFunctions.GetKeyValueAsString(keyName);
            if (printerName.IsNullOrWhiteSpace()) printerName = KeyValueFunctions.GetKeyValueAsString(SystemOptionsKeyNames.DefaultPrinterName());
            return printerName.EmptyIfNull();
        }
    }
}
