using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObvaVex.Components.Resources;

namespace ObvaVex.Components.ViewModels
{
    /// <summary>
    /// View model that shows the credits: the application with its version, and the components it is built on.
    /// </summary>
    public class CreditsViewModel : BaseDialogViewModel
    {
        #region Properties

        /// <summary>
        /// Gets the components the application is built on: name, version and copyright of each referenced library
        /// that is not part of the .NET platform.
        /// </summary>
        public IList<string> Components { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreditsViewModel"/> class.
        /// </summary>
        public CreditsViewModel()
        {
            Title = ComponentsStrings.Credits;
            Message = PlatformService.AssemblyName + " " + string.Format(ComponentsStrings.AppVersion, PlatformService.AssemblyVersion);

            Components = typeof(CreditsViewModel).Assembly.GetReferencedAssemblies()
                .Where(name => !IsPlatformAssembly(name.Name))
                .OrderBy(name => name.Name)
                .Select(Describe)
                .ToList();
        }

        #endregion

        #region Private methods

        private static bool IsPlatformAssembly(string name)
        {
            return name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Microsoft");
        }

        private static string Describe(AssemblyName name)
        {
            var copyright = Assembly.Load(name).GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            var text = name.Name + " " + string.Format(ComponentsStrings.AppVersion, name.Version);
            return string.IsNullOrEmpty(copyright) ? text : text + " - " + copyright;
        }

        #endregion
    }
}
