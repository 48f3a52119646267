/*
 * Supplies a permissive license manager that stores nothing. It reports not initialized and no
 * expiring licenses, yet says a valid license exists and grants every feature AllAccess. Loading,
 * refreshing and request generation do nothing.
 */
namespace ObvaVex.Services
{
    using ObvaVex.Licensing;

    public class DefaultLicenseStorageManager : ILicenseStorageManager
    {
        public bool Initialized => false;

        public string ProductName => string.Empty;

        public License[] AnyLicenseExpiring(int withinDays)
        {
            return new License[0];
        }

        /// <summary>
        /// Verifies if the a enabled license or a trial license is present
        /// </summary>
        public bool AnyLicenseValid()
        {
            return true;
        }

        public LicenseFeature.FeaturePermissionAccess FeaturePermission(string featureName) => LicenseFeature.FeaturePermissionAccess.AllAccess;

        public void GenerateLicenseRequestDescriptor(LicenseUser user, string path)
        {
        }

        /// <summary>
        /// The returned license has no features, so its ShouldEnableFeature returns defaultValue
        /// for any name, unlike FeaturePermission above.
        /// </summary>
        public License GetLicense()
        {
            return new License()
            {
                IsGenuine = true
            };
        }

        public void Init(string productName, string rsaPublicKey = null, string storageDirPath = null)
        {
        }

        public void ProcessLicensePackage(string licensePackagePath)
        {
        }

        public void Refresh()
        {
        }
    }
}
