/*
 * Gets RSA keys from a key container named after the application. The container's full key pair
 * serves as the private key, and its public half is exported as XML. Because that XML is stored in
 * the license file, the container's key must stay the same for validation to pass.
 */
using System.Security.Cryptography;

namespace ReportService.LicenseManager.LicenseManager
{
    internal static class LicenseManagerKeysFunctions
    {
        public static RSACryptoServiceProvider GetPrivateCertificateKeys(this ApplicationDescriptor applicationDescriptor)
        {
            return applicationDescriptor.GetCertificateKeys();
        }

        /// <summary>
        /// Copies only the public parameters into a new provider, so the result cannot sign.
        /// </summary>
        public static RSACryptoServiceProvider GetPublicCertificateKeys(this ApplicationDescriptor applicationDescriptor)
        {
            string certificateXml = applicationDescriptor.GetCertificateKeys().ToXmlString(false);
            RSACryptoServiceProvider result = new RSACryptoServiceProvider(1024);
            result.FromXmlString(certificateXml);
            return result;
        }

        public static RSACryptoServiceProvider GetCertificateKeysFromXml(this string xml)
        {
            RSACryptoServiceProvider result = new RSACryptoServiceProvider(1024);
            result.FromXmlString(xml);
            return result;
        }

        public static string GetPublicCertificateKeysXml(this ApplicationDescriptor applicationDescriptor)
        {
            return applicationDescriptor.GetPrivateCertificateKeys().ToXmlString(false);
        }

        public static string GetPrivateCertificateKeysXml(this ApplicationDescriptor applicationDescriptor)
        {
            return applicationDescriptor.GetPrivateCertificateKeys().ToXmlString(true);
        }

        /// <summary>
        /// With a named container, the provider loads the stored key or, if none exists, creates a
        /// 1024-bit key and keeps it. No machine-store flag is set, so the container belongs to the
        /// current user.
        /// </summary>
        public static RSACryptoServiceProvider GetCertificateKeys(this ApplicationDescriptor applicationDescriptor) =>
            new RSACryptoServiceProvider(1024, applicationDescriptor.GetContainer());

        /// <summary>
        /// Deletes the stored key. The next GetCertificateKeys call creates a new key, whose public
        /// XML no longer matches the ClientKey in an existing license file.
        /// </summary>
        public static void RemoveCertificateKeys(this ApplicationDescriptor applicationDescriptor)
        {
            RSACryptoServiceProvider certificateKeys = applicationDescriptor.GetCertificateKeys();

            certificateKeys.PersistKeyInCsp = false;
            certificateKeys.Clear();
        }

        private static CspParameters GetContainer(this ApplicationDescriptor applicationDescriptor)
        {
            CspParameters cspParameters = new CspParameters()
            {
                KeyContainerName = applicationDescriptor.ApplicationName,
            };
            return cspParameters;
        }

    }
}
