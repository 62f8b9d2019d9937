/*
 * Entry point for license checks. Validate builds the descriptor for the report service
 * application and runs file validation. It then checks that the requested feature is listed in the
 * license and that the license has not expired. Each step returns a struct copy, and an already
 * invalid result passes through the later steps unchanged, so the first failure message is the one
 * reported.
 */
using Newtonsoft.Json;
using QuavoNia.Core.Dates;
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ReportService.LicenseManager.LicenseManager
{
    public static class ValidateLicenseFunctions
    {
        public const string ReportCli = "ReportCli";
        public const string ReportDesigner = "ReportDesigner";
        public const string ReportService = "ReportService";
        public const string ReportServiceWeb = "ReportService.Web";

        public static LicenseValidationResult Validate(string feature)
        {
            // This list is written only into a newly created license file; the features that count
            // come from the signed file.
            string features = ReportCli + "|" + ReportDesigner + "|" + ReportService + "|" + ReportServiceWeb;

            return ApplicationDescriptorFunctions
                .GetApplicationDescriptor("Evreza Report Service", "EvrezaReportService")
                .SetFeatures(features)
                .ValidateLicense()
                .CheckFeatureIsRegistered(feature)
                .CheckExpiryDateNotReached()
                ;
        }

        private static LicenseValidationResult CheckFeatureIsRegistered(this LicenseValidationResult validationResult, string feature)
        {
            // While a debugger is attached, the feature check is skipped and the result is
            // returned as it is.
            if (Debugger.IsAttached)
            {
                return validationResult;
            }

            if (!validationResult.IsValid)
            {
                return validationResult;
            }

            // Example: licensed features "ReportCli|ReportService" and the feature
            // "ReportDesigner" give no exact, case-sensitive match, so the result becomes invalid.
            var validFeatures = validationResult.CustomerDetails.Features.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            bool isFeatureRegistered = validFeatures.Any(a => a == feature);

            if (isFeatureRegistered)
            {
                return validationResult;
            }
            else
            {
                validationResult.IsValid = false;
                validationResult.FailureMessage = $"Feature {feature} is not included in your license.";

                return validationResult;
            }
        }

        private static LicenseValidationResult CheckExpiryDateNotReached(this LicenseValidationResult validationResult)
        {
            if (Debugger.IsAttached)
            {
                return validationResult;
            }

            if (!validationResult.IsValid)
            {
                return validationResult;
            }

            // The comparison is inclusive: a license whose ExpiryDate equals today's date still
            // passes, and it fails from the next day on.
            var result = validationResult.CustomerDetails.ExpiryDate >= ClockFunctions.TodayLocal() ? validationResult :
                new LicenseValidationResult
                {
                    CustomerDetails = validationResult.CustomerDetails,
                    Exception = validationResult.Exception,
                    IsValid = false,
                    FailureMessage = $"Your license expired on {validationResult.CustomerDetails.ExpiryDate:yyyy-MM-dd}."
                };

            return result;

        }

    }
}
