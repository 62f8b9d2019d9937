/*
 * Carries the outcome of a license check: the customer details, a failure message and any caught
 * exception.
 */
using System;

namespace ReportService.LicenseManager.LicenseManager
{
    public struct LicenseValidationResult
    {
        public CustomerDetails CustomerDetails { get; set; }
        public Exception Exception { get; set; }
        public string FailureMessage { get; set; }
        public bool IsValid { get; set; }
    }
}
