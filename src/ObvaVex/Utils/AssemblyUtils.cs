using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Assembly utils: embedded resources by file name
    /// </summary>
    public static class AssemblyUtils
    {
        /// <summary>
        /// Gets the full name of the manifest resource whose name ends with <paramref name="resourceName"/>
        /// </summary>
        /// <returns>The resource name; otherwise, <c>null</c></returns>
        public static string GetResourcePath(Assembly assembly, string resourceName)
        {
            return assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name == resourceName || name.EndsWith("." + resourceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Loads an embedded XML resource
        /// </summary>
        /// <returns>The document; otherwise, <c>null</c> when the resource is missing</returns>
        public static XDocument GetEmbeddedXml(Assembly assembly, string resourceName)
        {
            var path = GetResourcePath(assembly, resourceName);
            if (path == null)
                return null;
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
