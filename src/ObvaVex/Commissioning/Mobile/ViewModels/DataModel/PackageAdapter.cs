/*
 * List adapters for installed packages. PackageAdapter represents one package and lazily loads its
 * ProductManifest from PathProvider, trying the manifest file first and the package info file
 * second. ManifestPackageAdapter groups several PackageAdapter entries, loads its manifest from
 * the first entry's paths, and reports an update when any entry has one. Both cache the manifest
 * once it loads as non-null, and a null result is tried again on the next access.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public class PackageAdapter : BaseViewModel
    {
        private ProductManifest manifest;
        protected ProductManifest Manifest
        {
            get => manifest ?? (manifest = ProductManifest.Load(PathProvider?.ManifestFilePath) ?? ProductManifest.Load(PathProvider?.PackageInfoFilePath));
        }

        public bool IsConnected { get; set; }

        public string OemID { get; set; }

        public string ProjectGuid { get; set; }

        public string Version { get; set; }

        public string MachineCode { get; set; }

        public string Revision => Manifest?.PackageRevision;

        public bool UpdateAvailable { get; set; }

        public string Title => Manifest?.PackageMeaningufulName ?? "-----";

        /// <summary>
        /// The string is built even without a manifest, so a missing machine code gives e.g. "
        /// (1.2)".
        /// </summary>
        public string SubTitle => Manifest?.MachineCode + " (" + Version + ")";

        public string RevisionMessage
        {
            get
            {
                // Prefixes a non-blank revision with "r.", so "12" becomes "r.12". Otherwise the
                // result is empty.
                if (!string.IsNullOrWhiteSpace(Revision))
                {
                    return "r." + Revision;
                }

                return string.Empty;
            }
        }
        public Func<PackageAdapter, Dictionary<string, Action<PackageAdapter>>> GetMenuActions { get; set; }

        public WorkspacePathsProvider PathProvider { get; set; }
    }

    public class ManifestPackageAdapter
    {
        private ProductManifest manifest;
        protected ProductManifest Manifest
        {
            // Only the first adapter's paths are used, and with an empty list the manifest stays
            // null.
            get => manifest ?? (manifest = PackageAdapterList?.Count > 0 ?
                ProductManifest.Load(PackageAdapterList?[0].PathProvider.ManifestFilePath) ??
                ProductManifest.Load(PackageAdapterList?[0].PathProvider.PackageInfoFilePath) : null);
        }

        public bool IsConnected { get; set; }

        public bool IsUpdateAvailable => PackageAdapterList.Any(package => package.UpdateAvailable);

        public string OemID { get; set; }

        public string ProjectGuid { get; set; }

        public string Version { get; set; }

        public string MachineCode { get; set; }

        /// <summary>
        /// Returns null while the first package's lock file exists, and the manifest revision
        /// otherwise.
        /// </summary>
        public string Revision => File.Exists(PackageAdapterList?.FirstOrDefault()?.PathProvider.PackageLockFilePath) ? null : Manifest?.PackageRevision;

        public string Title => Manifest?.PackageMeaningufulName ?? "-----";

        /// <summary>
        /// Falls back to the first package's machine code and version when the manifest or Version
        /// is missing.
        /// </summary>
        public string SubTitle => (Manifest?.MachineCode ?? PackageAdapterList.FirstOrDefault()?.MachineCode) + " (" + (Version ?? PackageAdapterList.FirstOrDefault()?.Version) + ")";

        public string RevisionMessage
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Revision))
                {
                    return "r." + (Revision ?? PackageAdapterList.FirstOrDefault().Revision);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Any package with an update gives the update icon. Otherwise a known revision gives
        /// success, and the error icon is shown when neither holds. For example, no update plus an
        /// existing lock file gives the error icon.
        /// </summary>
        public string Icon => Revision != null || IsUpdateAvailable ? IsUpdateAvailable ? "ic_state_update.png" :  "ic_state_success.png" : "ic_state_error.png";

        public Func<ManifestPackageAdapter, Dictionary<string, Action<ManifestPackageAdapter>>> GetMenuActions { get; set; }

        public List<PackageAdapter> PackageAdapterList { get; set; } = new List<PackageAdapter>();
    }
}
