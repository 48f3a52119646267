/*
 * Pairs a feature name with a flag-style access level. The name is fixed after construction, while
 * Access stays writable inside the assembly so that license merging can raise it.
 */
namespace ObvaVex.Licensing
{
    using System;

    public class LicenseFeature
    {
        internal LicenseFeature(string name, FeaturePermissionAccess access)
        {
            Name = name;
            Access = access;
        }

        public string Name { get; private set; }

        public FeaturePermissionAccess Access { get; internal set; }

        /// <summary>
        /// Enumeration for each of the possible permission state for license feature
        /// </summary>
        [Serializable]
        [Flags]
        public enum FeaturePermissionAccess : int
        {
            NoAccess  = 0x0000,
            ReadOnly  = 0x0001,
            ReadWrite = 0x0002,
            /// <summary>
            /// Equals 3, the union of both flags.
            /// </summary>
            AllAccess = ReadOnly | ReadWrite,
        };
    }
}
