/*
 * Keeps a process-wide list of trusted signature strings, read once from the "Signatures" feature
 * file under a security path and then reused. IsTrustedPC checks a signature against that list.
 */
namespace ObvaVex.Utils
{
    using System.Collections.Generic;

    public static class TrustedSignatures
    {
        private static List<string> signatures;

        public static string PCFingerPrint
        {
            get { return HardwareId.GetHashedFingerPrint(); }
        }

        public static List<string> GetAvailableSignatures(string securityPath)
        {
            // After the first load, later securityPath values are ignored, and a disabled feature
            // leaves an empty list cached for good.
            if (signatures != null)
            {
                return signatures;
            }

            signatures = new List<string>();
            var feature = SecurityEnableFeatures.GetFeature("Signatures", "Signatures.sen", securityPath);
            if (feature.Enabled)
            {
                // Parts are not trimmed and matching is case-sensitive: "a, b" stores "a" and "
                // b", so "b" is not trusted.
                var items = feature.Value.Split(',');
                foreach (string item in items)
                {
                    if (!signatures.Contains(item))
                    {
                        signatures.Add(item);
                    }
                }
            }

            return signatures;
        }

        public static bool IsTrustedPC(string manufacturerSignature, string securityPath)
        {
            if (signatures == null)
            {
                signatures = GetAvailableSignatures(securityPath);
            }

            return signatures.Contains(manufacturerSignature);
        }
    }
}
