/*
 * Describes an application for licensing: ApplicationName later names the key container,
 * ApplicationFolderName names the license folder, and ApplicationFeatures holds the features
 * written into a newly created license file.
 */
namespace ReportService.LicenseManager.LicenseManager
{
    public struct ApplicationDescriptor
    {
        public string ApplicationFeatures { get; set; }
        public string ApplicationFolderName { get; set; }
        public string ApplicationName { get; set; }
    }

    public static class ApplicationDescriptorFunctions
    {
        public static ApplicationDescriptor GetApplicationDescriptor(string applicationName, string applicationFolderName)
        {
            ApplicationDescriptor result = new ApplicationDescriptor()
            {
                ApplicationFolderName = applicationFolderName,
                ApplicationName = applicationName,
            };

            return result;
        }

        /// <summary>
        /// The descriptor is a struct passed by value, so the change only reaches the caller
        /// through the returned copy, which is why calls are chained.
        /// </summary>
        public static ApplicationDescriptor SetFeatures(this ApplicationDescriptor applicationDescriptor,
            string applicationFeatures)
        {
            applicationDescriptor.ApplicationFeatures = applicationFeatures;
            return applicationDescriptor;
        }

    }
}
