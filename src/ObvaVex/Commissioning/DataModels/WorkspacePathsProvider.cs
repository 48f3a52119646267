/*
 * Derives the folder and file paths of a product workspace from an application folder and the
 * product's identity. SetProductPath places the product under AppFolder as "oem-product" and
 * chooses a version folder inside it. SetVersionFolder instead points the version folder at a name
 * directly under AppFolder. Both then call InitFolders, which rebuilds every derived path from the
 * version folder. AppFolder should be set before either call, and the derived paths stay null
 * until one of them runs.
 */
using System;
using ObvaVex.Components.Entities;
using ObvaVex.Utils;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
	public class WorkspacePathsProvider : DisposableEntity
	{
		public const string FIRMWARE_FOLDER = "firmware";
		public const string CUSTOM_FOLDER = "custom";
		public const string CLONING_FOLDER = "cloning";
		public const string CONFIGURATIONS_FOLDER = "configurations";
		public const string PROFILES_FOLDER = "profiles";
		public const string DOCUMENTS_FOLDER = "docs";
		public const string REPORTS_FOLDER = "reports";
		public const string MEMORY_LAYOUT_FOLDER = "mem_layout";
		public const string LOCALIZATION_FOLDER = "localizations";

		public const string UI_FOLDER = "UI";
		public const string MULTISTATE_FOLDER = "multistate";
		public const string DATA_PRESENTATION_FOLDER = "data_presentation";

		public const string MOBILE_FOLDER = "mobile";
		public const string TABLET_FOLDER = "tablet";
		public const string DESKTOP_FOLDER = "desktop";

		public const string MANIFEST_NAME = "manifest.xml";

		public const string CERTIFICATE_NAME = "certificate.cer";

		public const string PACKAGE_INFO_EXTENSION = ".xml";
		public const string PACKAGE_LOCK_EXTENSION = ".lock";

		public const string APPLICATION_SETTINGS = "settings.ini";

		/// <summary>
		/// Static, so one value is shared by every instance.
		/// </summary>
		public static string AppName { get; set; } = "Applica"; 

		/// <summary>
		/// Built from the application data directory, independent of any instance's folders.
		/// </summary>
		public static string ApplicationSettingsPath => PathUtils.Combine(CommissioningConstants.ApplicationDataDir, APPLICATION_SETTINGS);

		public string AppFolder { get; set; }
		public string CloningFolder { get; private set; }
		public string ConfigurationsFolder { get; private set; }
		public string CustomFolder { get; private set; }
		/// <summary>
		/// AppFolder and CustomIconPath are the only instance paths with public setters, and
		/// InitFolders never changes them.
		/// </summary>
		public string CustomIconPath { get; set; }
		public string DocumentsFolder { get; private set; }
		public string FirmwareFolder { get; private set; }
		public string LocalizationsFolder { get; private set; }
		public string ManifestFilePath { get; private set; }
		public string CertificateFullPath { get; private set; }
		public string PackageInfoFilePath { get; private set; }
		public string PackageLockFilePath { get; private set; }
		public string MemoryLayoutFolder { get; private set; }
		/// <summary>
		/// The identity values are set only by SetProductPath; SetVersionFolder leaves them as they
		/// were.
		/// </summary>
		public string OemId { get; private set; }
		public string ReportsFolder { get; private set; }

		public string ProductId { get; private set; }
		public string MachineCode { get; private set; }
		public string ProductPath { get; private set; }
		public string ProfilesFolder { get; private set; }
		public string ProjectVersion { get; private set; }
		public string UIMobileFolder { get; private set; }
		public string UITabletFolder { get; private set; }
		public string UIDesktopFolder { get; private set; }
		public string MultistateFolder { get; private set; }
		public string DataPresentationFolder { get; private set; }
		public string VersionFolder { get; private set; }
		public string ExportsFolder { get; private set; }

		/// <summary>
		/// A new array is built on each read from the current values. The reports folder and the
		/// file paths are not listed, so CreateFolderStructure does not create them.
		/// </summary>
		public string[] Folders
		{
			get
			{
				return new string[] {
					FirmwareFolder,
					CustomFolder,
					CloningFolder,
					ConfigurationsFolder,
					ProfilesFolder,
					DocumentsFolder,
					MemoryLayoutFolder,
					LocalizationsFolder,
					UIMobileFolder,
					UITabletFolder,
					UIDesktopFolder,
					MultistateFolder,
					DataPresentationFolder,
					ExportsFolder
				};
			}
		}

		/// <summary>
		/// Returns false as soon as CreateSafe reports failure for a folder, without trying the
		/// rest. Folders already created stay in place.
		/// </summary>
		public bool CreateFolderStructure()
		{
			foreach(var folder in Folders)
			{
				if(!DirectoryUtils.CreateSafe(folder))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Guids are turned into text with their default ToString format.
		/// </summary>
		public void SetProductPath(Guid oemId, Guid productId, string projectVersion, string machineCode)
		{
			SetProductPath(oemId.ToString(), productId.ToString(), projectVersion, machineCode);
		}

		public void SetProductPath(string oemId, string productId, string projectVersion, string machineCode)
		{
			OemId = oemId;
			ProductId = productId;
			ProjectVersion = projectVersion;
			MachineCode = machineCode;
			ProductPath = PathUtils.Combine(AppFolder, GetProductFolderName(oemId, productId));

			// E.g. version "1.2" with machine code "M1" gives "M1_v1.2", and with a blank code
			// gives "v1.2". A null version uses the product folder itself.
			if(projectVersion == null)
				VersionFolder =  ProductPath;
			else
				VersionFolder = PathUtils.Combine(ProductPath, string.IsNullOrWhiteSpace(machineCode) ? "v" + projectVersion : $"{machineCode}_v{projectVersion}");

			// InitFolders must run after VersionFolder is set, since every derived path is built
			// from it.
			InitFolders();
		}

		public void SetVersionFolder(string folderName)
		{
			VersionFolder = PathUtils.Combine(AppFolder, folderName);
			InitFolders();
		}

		/// <summary>
		/// E.g. "A" and "B" give "A-B".
		/// </summary>
		public static string GetProductFolderName(string oemId, string productId)
		{
			return oemId + "-" + productId;
		}

		void InitFolders()
		{
			CloningFolder = PathUtils.Combine(VersionFolder, CLONING_FOLDER);
			ConfigurationsFolder = PathUtils.Combine(VersionFolder, CONFIGURATIONS_FOLDER);
			CustomFolder = PathUtils.Combine(VersionFolder, CUSTOM_FOLDER);
			DocumentsFolder = PathUtils.Combine(VersionFolder, DOCUMENTS_FOLDER);
			FirmwareFolder = PathUtils.Combine(VersionFolder, FIRMWARE_FOLDER);
			LocalizationsFolder = PathUtils.Combine(VersionFolder, LOCALIZATION_FOLDER);
			MemoryLayoutFolder = PathUtils.Combine(VersionFolder, MEMORY_LAYOUT_FOLDER);
			ProfilesFolder = PathUtils.Combine(VersionFolder, PROFILES_FOLDER);
			var ui = PathUtils.Combine(VersionFolder, UI_FOLDER);
			UIMobileFolder = PathUtils.Combine(ui, MOBILE_FOLDER);
			UITabletFolder = PathUtils.Combine(ui, TABLET_FOLDER);
			UIDesktopFolder = PathUtils.Combine(ui, DESKTOP_FOLDER);
			MultistateFolder = PathUtils.Combine(VersionFolder, MULTISTATE_FOLDER);
			DataPresentationFolder = PathUtils.Combine(VersionFolder, DATA_PRESENTATION_FOLDER);
			ManifestFilePath = PathUtils.Combine(VersionFolder, MANIFEST_NAME);
			CertificateFullPath = PathUtils.Combine(VersionFolder, CERTIFICATE_NAME);
			// The package info and lock files sit beside the version folder, not inside it:
			// ".../v1.2" gives ".../v1.2.xml" and ".../v1.2.lock".
			PackageInfoFilePath = VersionFolder + PACKAGE_INFO_EXTENSION;
			PackageLockFilePath = VersionFolder + PACKAGE_LOCK_EXTENSION;
			ReportsFolder = PathUtils.Combine(VersionFolder, REPORTS_FOLDER);
		}
	}
}
