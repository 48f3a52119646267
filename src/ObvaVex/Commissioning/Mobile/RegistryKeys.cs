/*
 * Builds the names under which the app keeps per-product and per-tenant values in the settings
 * registry (IRegistryService / MobileSettingsService): the value's name followed by the parts that
 * tell the product or account apart, e.g. "ContentUpdateCheck_<oem>_<product>_<version>".
 */
namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// Defines the <see cref="RegistryKeys" />
    /// </summary>
    public static class RegistryKeys
    {
        /// <summary>
        /// Separator between the name and the parts of a key
        /// </summary>
        private const string SEPARATOR = "_";

        /// <summary>
        /// Gets the registry key of the value <paramref name="name"/> for the given product or account parts
        /// </summary>
        /// <param name="name">Name of the value</param>
        /// <param name="parts">Parts that tell the product or account apart (e.g. oem, product, version)</param>
        /// <returns>The key, e.g. "ContentUpdateCheck_oem_product_1.0"</returns>
        public static string GetProductKey(string name, params object[] parts)
        {
            return parts == null || parts.Length == 0 ? name : name + SEPARATOR + string.Join(SEPARATOR, parts);
        }
    }
}
