/*
 * Holds the licensed customer data that is serialized as JSON inside a license certificate, plus
 * two fields that are filled in during validation.
 */
using Newtonsoft.Json;
using System;

namespace ReportService.LicenseManager.LicenseManager
{
    public struct CustomerDetails
    {
        public string ClientKey { get; set; }
        public string CompanyId { get; set; }
        public string CompanyIdSignature { get; set; }
        public string CompanyName { get; set; }
        public string Features { get; set; }
        public int MaxDatabaseCount { get; set; }
        public int MaxUserCount { get; set; }
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// These two fields are excluded from JSON, so they are never stored in the file or covered
        /// by its signature; they are set again on each load.
        /// </summary>
        [JsonIgnore]
        public bool SignatureValid { get; set; }
        [JsonIgnore]
        public string SignatureInvalidReason { get; set; }

        /// <summary>
        /// Leaves both counts at zero, ExpiryDate at its default and CompanyIdSignature null.
        /// </summary>
        public static CustomerDetails NullCustomerDetails(string signatureInvalidReason = "")
        {
            return new CustomerDetails
            {
                ClientKey = string.Empty,
                CompanyId = string.Empty,
                CompanyName = string.Empty,
                Features = string.Empty,
                SignatureValid = false,
                SignatureInvalidReason = signatureInvalidReason,
            };
        }
    }
}
