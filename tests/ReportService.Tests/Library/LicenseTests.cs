/*
 * Runs licence validation the way the service does, against the real certificate file, and checks
 * that each refusal gives its own message. Every test deletes the file first, so Validate writes a
 * fresh unsigned certificate. The certificate is a JSON object whose CustomerDetails is itself a
 * JSON string, so edits parse and re-serialise that string. The constructor captures the file
 * before the test and Dispose puts it back afterwards.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ReportService.LicenseManager.LicenseManager;
using Xunit;

namespace ReportService.Tests.Library
{
    // 008 licence validation as ReportService calls it. No key is made and nothing is signed: the
    // certificate written on first run and tampered copies of it must all be refused. The file
    // found before each test is put back afterwards.
    public class LicenseTests : IDisposable
    {
        private static readonly string CertificateFile = LicenseCertificateFileFunctions.GetLicenseFileName("EvrezaReportService");
        /// <summary>
        /// Read when the instance is built, before any test deletes the file; null means there was
        /// no file to restore.
        /// </summary>
        private readonly string _original = File.Exists(CertificateFile) ? File.ReadAllText(CertificateFile) : null;

        public void Dispose()
        {
            // Runs after every test, restoring the earlier contents or removing the certificate
            // the test created.
            if (_original != null) File.WriteAllText(CertificateFile, _original);
            else File.Delete(CertificateFile);
        }

        private static LicenseValidationResult ValidateFreshCertificate()
        {
            // Without the file, Validate writes a new certificate and validates that one.
            File.Delete(CertificateFile);
            return ValidateLicenseFunctions.Validate(ValidateLicenseFunctions.ReportService);
        }

        [Fact]
        public void Validate_FirstRun_WritesAnUnsignedCertificate_AndRefusesIt()
        {
            var result = ValidateFreshCertificate();

            Assert.False(result.IsValid);
            Assert.Equal("License file has not been signed. Contact Evreza.", result.FailureMessage);
            var certificate = JObject.Parse(File.ReadAllText(CertificateFile));
            Assert.Equal("", (string)certificate["CertificateSignature"]);
            // CustomerDetails is a JSON string inside the certificate, so it needs a second parse.
            var details = JObject.Parse((string)certificate["CustomerDetails"]);
            Assert.Equal("ReportCli|ReportDesigner|ReportService|ReportService.Web", (string)details["Features"]);
            Assert.False(string.IsNullOrEmpty((string)details["CompanyIdSignature"]));

            // A second run keeps the file and refuses it again.
            var written = File.ReadAllText(CertificateFile);
            // The second run must give the same refusal and leave the file unchanged.
            Assert.Equal(result.FailureMessage, ValidateLicenseFunctions.Validate(ValidateLicenseFunctions.ReportService).FailureMessage);
            Assert.Equal(written, File.ReadAllText(CertificateFile));
        }

        [Theory]
        [InlineData("ExpiryDate", "2099-12-31T00:00:00", "License file signature invalid. Contact Evreza.")]
        [InlineData("CompanyName", "Tampered Ltd", "License file signature invalid. Contact Evreza.")]
        [InlineData("CompanyId", "00000000-0000-0000-0000-000000000001", "License file company Id signature invalid. Contact Evreza.")]
        [InlineData("ClientKey", "<RSAKeyValue><Modulus>AQAB</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", "Local public certificate key invalid. Contact Evreza.")]
        [InlineData(null, null, "Customer details missing from license file. Contact Evreza.")]
        public void Validate_TamperedCertificate_IsRefused(string field, string value, string expectedMessage)
        {
            ValidateFreshCertificate();
            var certificate = JObject.Parse(File.ReadAllText(CertificateFile));
            var details = JObject.Parse((string)certificate["CustomerDetails"]);
            // A null field blanks CustomerDetails entirely, which triggers the missing-details
            // message. Otherwise one field is changed and the details are written back in compact
            // form.
            if (field != null) details[field] = value;
            certificate["CustomerDetails"] = field == null ? "" : details.ToString(Newtonsoft.Json.Formatting.None);
            // A made-up signature, so the checks past "not signed" are reached.
            certificate["CertificateSignature"] = Convert.ToBase64String(new byte[128]);
            File.WriteAllText(CertificateFile, certificate.ToString());

            var result = ValidateLicenseFunctions.Validate(ValidateLicenseFunctions.ReportService);

            Assert.False(result.IsValid);
            // A changed expiry date or name breaks the certificate signature, a changed company Id
            // breaks its own signature, and a replaced ClientKey is caught by the key check.
            Assert.Equal(expectedMessage, result.FailureMessage);
        }
    }
}
