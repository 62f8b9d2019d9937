/*
 * Validates the license file kept for an application, and creates an unsigned one on first use.
 * ValidateLicense first makes sure the file exists, then reads its JSON certificate and checks it
 * in this order: both parts are present, the company Id signature decrypts to the company Id on
 * this machine, the stored client key matches the local container's public key, and an RSA
 * signature over the customer JSON verifies against an embedded public key. Any exception along
 * the way becomes an invalid result rather than being thrown.
 */
using Newtonsoft.Json;
using QuavoNia.Core.Strings;
using System;
using System.IO;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography;

namespace ReportService.LicenseManager.LicenseManager
{
    /// <summary>
    /// The customer details are kept as a JSON string, not an object, so the signature checks the
    /// exact text that was signed; re-serializing them could change the bytes and fail
    /// verification.
    /// </summary>
    public struct LicenseCertificate
    {
        public string CertificateSignature { get; set; }
        public string CustomerDetails { get; set; }
    }

    public static class LicenseCertificateFileFunctions
    {
        public static LicenseValidationResult ValidateLicense(this ApplicationDescriptor applicationDescriptor)
        {
            try
            {
                // A freshly created file has an empty signature, so on first run this step
                // succeeds but the later check reports the file as unsigned.
                applicationDescriptor.EnsureLicenseCertificateFileExists();

                CustomerDetails customerDetails = DeserializeLicenseCertificate(GetLicenseFileName(applicationDescriptor.ApplicationFolderName))
                    .DeserializeLicenseCertificate(applicationDescriptor);

                if (!customerDetails.SignatureValid)
                {
                    return new LicenseValidationResult
                    {
                        CustomerDetails = customerDetails,
                        FailureMessage = customerDetails.SignatureInvalidReason,
                        IsValid = false,
                    };
                }

                return new LicenseValidationResult
                {
                    CustomerDetails = customerDetails,
                    IsValid = true,
                };
            }
            catch (Exception ex)
            {
                // Errors from file access, JSON parsing or key handling end up here, with
                // CustomerDetails left at its default.
                return new LicenseValidationResult
                {
                    Exception = ex,
                    FailureMessage = ex.Message,
                    IsValid = false
                };
            }
        }

        private static void EnsureLicenseCertificateFileExists(this ApplicationDescriptor applicationDescriptor)
        {
            GetLicenseFileName(applicationDescriptor.ApplicationFolderName)
                .EnsureLicenseCertificateFileExists(applicationDescriptor);
        }

        private static void EnsureLicenseCertificateFileExists(this string licenseCertificateFileName,
            ApplicationDescriptor applicationDescriptor)
        {
            // An existing file is never overwritten, so a signed file placed here is kept as it
            // is.
            if (File.Exists(licenseCertificateFileName))
            {
                return;
            }

            LicenseCertificate certificate = CompileCustomerDetails(applicationDescriptor)
                .CompileLicenseCertificate();

            File.WriteAllText(licenseCertificateFileName, SerializeCertificate(certificate));
        }

        private static CustomerDetails CompileCustomerDetails(ApplicationDescriptor applicationDescriptor)
        {
            // ClientKey ties the file to this key container's public key; ExpiryDate and both
            // counts stay at their defaults.
            CustomerDetails customerDetails = new CustomerDetails
            {
                ClientKey = applicationDescriptor.GetPublicCertificateKeysXml(),
                CompanyId = Guid.NewGuid().ToString(),
                CompanyName = string.Empty,
                Features = applicationDescriptor.ApplicationFeatures,
            };

            // The company Id is protected with machine-scoped data protection, so only this
            // machine can later turn CompanyIdSignature back into the Id.
            customerDetails.CompanyIdSignature = customerDetails.CompanyId.EncryptLocal();

            return customerDetails;
        }

        /// <summary>
        /// SignatureValid and SignatureInvalidReason are left out of the JSON by their attributes,
        /// and the empty CertificateSignature marks the certificate as unsigned.
        /// </summary>
        private static LicenseCertificate CompileLicenseCertificate(this CustomerDetails customerDetails)
        {
            LicenseCertificate certificate = new LicenseCertificate
            {
                CertificateSignature = string.Empty,
                CustomerDetails = JsonConvert.SerializeObject(customerDetails),
            };

            return certificate;
        }

        public static string GetLicenseFileName(string applicationFolderName)
        {
            // Example: a folder name X gives
            // <CommonApplicationData>\X\LicenseManager\license-certificate.dat.
            return Path.Combine(GetLicenseFolderName(applicationFolderName), "license-certificate.dat");
        }

        private static string GetLicenseFolderName(string applicationFolderName)
        {
            string licenseFolderName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            licenseFolderName = Path.Combine(licenseFolderName, applicationFolderName, "LicenseManager");
            if (!Directory.Exists(licenseFolderName))
            {
                Directory.CreateDirectory(licenseFolderName);
            }
            return licenseFolderName;
        }

        private static LicenseCertificate DeserializeLicenseCertificate(string licenseCertificateFileName)
        {
            return JsonConvert.DeserializeObject<LicenseCertificate>(File.ReadAllText(licenseCertificateFileName));
        }

        /// <summary>
        /// The first failing check decides the reason. Only the client-key and final signature
        /// failures keep the deserialized details; the earlier failures return empty details with a
        /// reason.
        /// </summary>
        private static CustomerDetails DeserializeLicenseCertificate(this LicenseCertificate certificate,
            ApplicationDescriptor applicationDescriptor)
        {
            if (certificate.CustomerDetails.IsNullOrWhiteSpace())
            {
                return CustomerDetails.NullCustomerDetails("Customer details missing from license file. Contact Evreza.");
            }

            if (certificate.CertificateSignature.IsNullOrWhiteSpace())
            {
                return CustomerDetails.NullCustomerDetails("License file has not been signed. Contact Evreza.");
            }

            CustomerDetails customerDetails = certificate.DeserializeCustomerDetails();

            // Fails when the file was made on another machine, because the Id was protected with
            // that machine's scope, and also fails when the two values differ.
            if (!customerDetails.IsCompanyIdSignatureValid())
            {
                return CustomerDetails.NullCustomerDetails("License file company Id signature invalid. Contact Evreza.");
            }

            // Fails if the local key container now holds a different key than when the file was
            // created, for example after the key was removed and regenerated.
            if (!customerDetails.ClientKey.Equals(applicationDescriptor.GetPublicCertificateKeysXml()))
            {
                customerDetails.SignatureValid = false;
                customerDetails.SignatureInvalidReason = "Local public certificate key invalid. Contact Evreza.";

                return customerDetails;
            }

            customerDetails.SignatureValid = certificate.IsSignatureValid();

            if (!customerDetails.SignatureValid)
            {
                customerDetails.SignatureInvalidReason = "License file signature invalid. Contact Evreza.";
            }
            return customerDetails;
        }

        private static CustomerDetails DeserializeCustomerDetails(this LicenseCertificate certificate)
        {
            CustomerDetails customerDetails =
                JsonConvert.DeserializeObject<CustomerDetails>(certificate.CustomerDetails);

            return customerDetails;
        }

        /// <summary>
        /// Bad base64 or a failed unprotect throws, and the catch turns either into false.
        /// </summary>
        private static bool IsCompanyIdSignatureValid(this CustomerDetails customerDetails)
        {
            try
            {
                return customerDetails.CompanyId.Equals(customerDetails.CompanyIdSignature.FromBase64().DecryptLocal());
            }
            catch
            {
                return false;
            }
        }

        private static bool IsSignatureValid(this LicenseCertificate certificate)
        {
            // The signature is checked with this fixed public key, not with the local container
            // key.
            RSACryptoServiceProvider rsa = LicenseManagerKeysFunctions.GetCertificateKeysFromXml(
                    "<RSAKeyValue><Modulus>sNVGZEbuPce+BpJAFBxIlG9O3R8vRJGU1GFNB0MEDcc7p6pJXTPjtUFIkVCfhNjeMZize+8o9dThHCOaVU7DWgzqS6EAHNGJZA7kBTvs1SOQgEsRZStjcZLVTrrq7f/ILHvo7kZ0AG1nDm7MWx1Qnz/180L8ksGUBCUcXCNFBV0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>"
                );

            // The signature covers the UTF-16 bytes of the stored CustomerDetails string, hashed
            // with SHA-256.
            return !certificate.CertificateSignature.IsNullOrWhiteSpace() &&
                   LicenseSigningFunctions.VerifySignatureUsingKey(rsa, certificate.CustomerDetails, certificate.CertificateSignature);
        }

        private static string SerializeCertificate(LicenseCertificate certificate)
        {
            return JsonConvert.SerializeObject(certificate);
        }
    }
}
