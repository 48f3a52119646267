namespace ObvaVex.Utils
{
    /// <summary>
    /// Security features enabled by a signed feature file. Stand-in: the format of the signed
    /// files is not known here, so no file enables a feature and every check stays refused.
    /// </summary>
    public static class SecurityEnableFeatures
    {
        /// <summary>
        /// A feature and its value
        /// </summary>
        public class Feature
        {
            public bool Enabled { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// Gets the named feature of the feature file in the security path
        /// </summary>
        public static Feature GetFeature(string name, string fileName, string securityPath)
        {
            return new Feature { Enabled = false, Value = string.Empty };
        }
    }
}
