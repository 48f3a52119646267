/*
 * Holds one decoded license: its product, the CPU and hardware ids it is tied to, its validity
 * dates, its mode, and named features with access levels. FromBinary fills an instance from a
 * fixed byte layout. MergeLicense folds another license for the same product into this one by
 * widening the mode, the dates and feature access. ShouldEnableFeature answers feature checks,
 * gated by IsGenuine and IsExpired, which a new instance sets to true and false.
 */
namespace ObvaVex.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class License
    {
        public enum LicenseMode : int
        {
            Disabled = 0,
            Trial,
            Activated
        }
        
        public string ProductName { get; internal set; }

        public string UniqueCpuId { get; internal set; }

        public string UniqueHardwareId { get; internal set; }

        public DateTime StartDate { get; internal set; }

        public DateTime EndDate { get; internal set; }

        public LicenseMode Mode { get; internal set; }

        public byte[] Data { get; internal set; }

        /// <summary>
        /// True if all signatures are verified.
        /// </summary>
        public bool IsGenuine { get; internal set; }

        public bool IsExpired { get; internal set; }

        public bool UserChangeTime { get; internal set; } = false;

        private readonly List<LicenseFeature> features = new List<LicenseFeature>();
        
        public LicenseFeature this[int index]
        {
            get
            {
                return features[index];
            }
        }

        public IEnumerable<LicenseFeature> Features { get { return features; } }

        public License()
        {
            IsGenuine = true;
            IsExpired = false;
        }

        /// <summary>
        /// Reads with no header or version: a mode byte, three length-prefixed strings, two dates
        /// and an Int32 feature count. Each feature then has a discarded Int32, a name and an
        /// access byte. Data and the flags keep their constructor values.
        /// </summary>
        internal static License FromBinary(byte[] binaryFile)
        {
            License license = new License();

            using (BinaryReader reader = new BinaryReader(new MemoryStream(binaryFile)))
            {
                byte mode = reader.ReadByte();
                // Only byte 0 maps to Trial, and any other byte yields Activated, so Disabled
                // never comes from here.
                license.Mode = mode == (byte)0 ? LicenseMode.Trial : LicenseMode.Activated;
                license.ProductName = reader.ReadString();
                license.UniqueCpuId = reader.ReadString();
                license.UniqueHardwareId = reader.ReadString();
                license.StartDate = ReadDateTime(reader);
                license.EndDate = ReadDateTime(reader);

                int featuresCount = reader.ReadInt32();
                for (int i = 0; i < featuresCount; i++)
                {
                    //guid of feature
                    reader.ReadInt32();
                    string featureName = reader.ReadString();
                    LicenseFeature.FeaturePermissionAccess access = (LicenseFeature.FeaturePermissionAccess)reader.ReadByte();
                    LicenseFeature licenseFeature = new LicenseFeature(featureName, access);
                    license.features.Add(licenseFeature);
                }
            }

            return license;
        }

        private static DateTime ReadDateTime(BinaryReader input)
        {
            long ticks = input.ReadInt64();
            DateTimeKind kind = (DateTimeKind)input.ReadByte();

            return new DateTime(ticks, kind);
        }

        /// <summary>
        /// Takes the numerically largest value, from NoAccess 0 up to AllAccess 3, so ReadOnly with
        /// ReadWrite gives ReadWrite rather than their union. An empty array makes Max throw
        /// InvalidOperationException.
        /// </summary>
        public static LicenseFeature.FeaturePermissionAccess GetMorePermissiveAccess(LicenseFeature.FeaturePermissionAccess[] featuresPermissionAccess)
        {
            return featuresPermissionAccess.Max();
        }

        /// <summary>
        /// Returns false and changes nothing when the product names differ. Otherwise it merges
        /// features and then keeps the higher mode, so Trial merged with Activated gives Activated.
        /// </summary>
        internal bool MergeLicense(License licenceToMerge)
        {
            if (licenceToMerge.ProductName != ProductName)
            {
                return false;
            }

            MergeLicenseFeatures(licenceToMerge);

            Mode = (LicenseMode)Math.Max((int)Mode, (int)licenceToMerge.Mode);
            // Keeps the earlier start and, on the next line, the later end: days 10 to 40 merged
            // with days 30 to 90 give 10 to 90.
            StartDate = StartDate < licenceToMerge.StartDate ? StartDate : licenceToMerge.StartDate;
            EndDate = EndDate > licenceToMerge.EndDate ? EndDate : licenceToMerge.EndDate;

            return true;
        }

        /// <summary>
        /// Existing features keep their order and object identity, and their Access is raised in
        /// place when the other license has a feature of the same name. Features that only the
        /// other license has are appended as the same objects, so both licenses then share them.
        /// Names match case-sensitively here, unlike in ShouldEnableFeature.
        /// </summary>
        internal void MergeLicenseFeatures(License licenceToMerge)
        {
            List<LicenseFeature> featuresToSave = new List<LicenseFeature>();

            foreach (var feature in features)
            {
                LicenseFeature featuretoSave = feature;

                LicenseFeature mergedFeature = licenceToMerge.Features.Where(item => item.Name == feature.Name).FirstOrDefault();
                if (mergedFeature != null)
                {
                    featuretoSave.Access = GetMorePermissiveAccess(new LicenseFeature.FeaturePermissionAccess[] { feature.Access, mergedFeature.Access });                    
                }
                featuresToSave.Add(featuretoSave);
            }

            foreach (var feature in licenceToMerge.Features)
            {
                // Compares against the list as it was before merging, so a new name repeated in
                // the other license is appended once for each repeat.
                if (features.Where(item => item.Name == feature.Name).Count() == 0)
                {
                    featuresToSave.Add(feature);
                }
            }

            features.Clear();
            features.AddRange(featuresToSave);
        }

        /// <summary>
        /// Verifies if the received feature is enabled based then License
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns>True if you can enable the feature</returns>
        public bool ShouldEnableFeature(string featureName, bool defaultValue = false)
        {
            // When these checks pass, the first feature whose name matches ignoring case decides,
            // and only AllAccess enables it. A feature held as ReadOnly or ReadWrite returns false
            // even when defaultValue is true.
            if (!IsGenuine || IsExpired)
            {
                return defaultValue;
            }
            foreach (var item in Features)
            {
                if (item.Name.Equals(featureName, StringComparison.OrdinalIgnoreCase))
                {
                    //when license is trial or disable data is allways empty, but this feature is existent
                    //return true for feature is enable
                    return item.Access == LicenseFeature.FeaturePermissionAccess.AllAccess;
                }
            }
            return defaultValue;
        }
    }
}
