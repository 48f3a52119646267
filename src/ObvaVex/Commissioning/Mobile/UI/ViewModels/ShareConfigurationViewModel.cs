/*
 * Lists the saved configurations found on the device and exports a chosen one. Reading
 * ConfigurationsGroup for the first time scans two levels of folders under the personal directory,
 * builds a workspace path provider for each, and loads every configuration file in each provider's
 * configurations folder. ExecuteShare asks the user how to export through a popup, then passes the
 * chosen ExportType and the file path to SendConfiguration. That method saves a copy under the
 * application data folder, attaches the file to a mail, or hands it to the platform share dialog.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	public class ShareConfigurationViewModel : BaseMobileNavigableViewModel
	{
		private List<ShareConfig> configurationsGroup;
		/// <summary>
		/// Built once on first read and cached, so configurations added or deleted afterwards are
		/// not listed until a new view model is created.
		/// </summary>
		public List<ShareConfig> ConfigurationsGroup => configurationsGroup ?? (configurationsGroup = GetDevicesList());

		public ShareConfigurationViewModel() : base()
		{
			PageTitle = ApplicaStrings.Configurations;
		}

		public async Task ExecuteShare(string configuartionName, string configurationPath)
		{
			// A blank name or path returns before any popup is shown.
			if (string.IsNullOrWhiteSpace(configuartionName) || string.IsNullOrWhiteSpace(configurationPath))
				return;
			var result = await IoC.Instance.Resolve<IPopupService>().ShowExport(new ExportRequest());
			// A null result means the export popup was dismissed, so nothing is sent.
			if (result == null)
			{
				return;
			}

			await TaskUtils.DoAction(() => SendConfiguration(result.Value.Item2, configurationPath));
		}

		public static string GetDefaultMails()
		{
			string result;
			// The result is the raw registry string; SendConfiguration splits it on commas.
			IoC.Instance.Resolve<IRegistryService>().TryGetValue("LogExportDefaultMail", out result, string.Empty);
			return result;
		}

		private List<WorkspacePathsProvider> GetDevicePaths()
		{
			List<WorkspacePathsProvider> directories = new List<WorkspacePathsProvider>();

			// Scanned layout is personal dir / first-level folder / second-level folder, and each
			// second-level folder becomes one provider.
			string pp = PathUtils.Combine(MobileWorkspace.PersonalPaths.AppFolder, "/", CommissioningConstants.PersonalDir);
			foreach (string commonDirectory in Directory.GetDirectories(pp))
			{
				foreach (string versionDirectory in Directory.GetDirectories(commonDirectory))
				{
					// For example, folders "DevA" and "1.2" give the version folder "DevA/1.2".
					string versionFolder = Path.GetFileName(commonDirectory) + "/" + Path.GetFileName(versionDirectory);
					WorkspacePathsProvider provider = new WorkspacePathsProvider
					{
						AppFolder = CommissioningConstants.PersonalDir
					};
					provider.SetVersionFolder(versionFolder);
					directories.Add(provider);
				}
			}

			return directories;
		}

		private List<ShareConfig> GetDevicesList()
		{
			List<ShareConfig> directories = new List<ShareConfig>();

			foreach (WorkspacePathsProvider path in GetDevicePaths())
			{
				// The device name is the last path segment of the provider's VersionFolder.
				string deviceName = Path.GetFileName(path.VersionFolder);

				directories.AddRange(GetConfigurations(path.ConfigurationsFolder, deviceName));
			}

			return directories;
		}

		private List<ShareConfig> GetConfigurations(string path, string deviceName)
		{
			List<ShareConfig> configurations = new List<ShareConfig>();
			// A missing configurations folder gives an empty list.
			if (Directory.Exists(path))
			{
				foreach (string configurationPath in Directory.GetFiles(path))
				{
					Configuration config = MobileWorkspace.LoadConfiguration(configurationPath);
					// Abstract configurations are not offered for sharing.
					if (config.Type == ConfigurationType.Abstract)
						continue;
					configurations.Add(new ShareConfig
					{
						DeviceName = deviceName,
						Name = config.Name,
						Path = configurationPath
					});
				}
			}

			return configurations;
		}

		private void SendConfiguration(ExportType type, string filePath)
		{
			string[] files = { filePath };
				var from = GetDefaultMails();

				// ExportType values other than these three cases do nothing.
				switch (type)
				{
					case ExportType.SaveLocally:
						{
							string root = PathUtils.Combine(CommissioningConstants.ApplicationDataDir, "Configuration Exports");
							Directory.CreateDirectory(root);

							FileUtils.CopySafe(filePath, PathUtils.Combine(root, Path.GetFileName(filePath)), true);

							// The existence check after the copy decides between the success and
							// the failure message.
							if (File.Exists(PathUtils.Combine(root, Path.GetFileName(filePath))))
							{
								int index = root.IndexOf("/Android/");
								// The path shown to the user starts at "/Android/" when present,
								// e.g. "/storage/emulated/0/Android/data/app/Configuration
								// Exports" becomes "/Android/data/app/Configuration Exports";
								// otherwise index 0 keeps the full path.
								root = root.Substring(index >= 0 ? index : 0);
								IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(string.Format(ApplicaStrings.ExportFileCanBeFoundAt, root), ApplicaStrings.OperationComplete, DialogMessageType.Info, DialogButton.OK));
							}
							else
							{
								DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:{2}", DateTime.UtcNow, ApplicaStrings.Error, ApplicaStrings.SavingFailed));
								IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(
									new DialogMessageSettings(ApplicaStrings.SavingFailed, DialogMessageType.Info, DialogButton.OK), 2000);
							}

							break;
						}

					case ExportType.SendEmail:
						{
							string subject = ApplicaStrings.DataExportMailSubject ?? "";
							// The comma-separated default address string is split into an array; a
							// null string passes null.
							MobileWorkspace.SendAttachmentsViaMail(subject, files, from != null ? from.Split(',') : null, null, null);
							break;
						}

					case ExportType.ShareWith:
						{
							((IoC.Instance.Resolve<IDialogService>() as MobileDialogService)).SaveFile(files.FirstOrDefault());
							break;
						}
				}
		}

		/// <summary>
		/// One row of ConfigurationsGroup, pairing a file path with its configuration name and the
		/// device folder it came from.
		/// </summary>
		public class ShareConfig
		{
			public string DeviceName { get; set; }

			public string Name { get; set; }

			public string Path { get; set; }
		}
	}
}
