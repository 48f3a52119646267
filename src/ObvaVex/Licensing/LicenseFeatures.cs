/*
 * Holds license feature names as string constants, one per feature.
 */
namespace ObvaVex.Licensing
{
    public static class LicenseFeatures
    {
        public const string StoneTestFeature = "Stone Test Feature";

    }
}
