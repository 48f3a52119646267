/*
 * Declares a per-product license store. Init takes the product name and optionally a public key
 * and storage folder. The store then writes license request files, takes license packages, and
 * answers validity, expiry and feature-permission queries.
 */
using Newtonsoft.Json;

namespace ObvaVex.Licensing
{
    public interface ILicenseStorageManager
    {
        bool Initialized { get; }
        string ProductName { get; }

        void Init(string productName, string rsaPublicKey = null, string storageDirPath = null);
        void GenerateLicenseRequestDescriptor(LicenseUser user, string path);
        void ProcessLicensePackage(string licensePackagePath);
        void Refresh();
        License GetLicense();
        License[] AnyLicenseExpiring(int withinDays);
        bool AnyLicenseValid();
        LicenseFeature.FeaturePermissionAccess FeaturePermission(string featureName);
    }
   
}
