/*
 * Installs a firmware package on the connected device. FullDownload picks a .pack file, either
 * from the firmware folder or through the platform file browser, and reads it into memory. On
 * non-legacy targets it parses the package and shows the current and new version of each contained
 * part (bootloader, firmware, application) for confirmation. It then runs the update service
 * inside a progress operation, waits for the service's completion callback, and closes the
 * connection. A static flag blocks a second update from starting while one is running; each early
 * return clears it, and so does normal completion.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Targeting;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	public class UploadFirmwareViewModel : BaseMobileNavigableViewModel
	{
		/// <summary>
		/// Static, so the guard is shared by every instance of this view model.
		/// </summary>
		public static bool alreadyUpdating = false;

		public async Task FullDownload()
		{
			if (alreadyUpdating)
				return;
			alreadyUpdating = true;

			if (!MobileWorkspace.IsConnectionAlive)
			{
				// When the connection is not alive and the device is still in boot mode, the
				// workspace is closed.
				if (MobileWorkspace?.LegacyManager?.IsInBootMode == true)
					Disconnect();
				alreadyUpdating = false;
				return;
			}

			string[] files = null;

			// Existent Firmwares
			if (Directory.Exists(MobileWorkspace.Paths.FirmwareFolder))
				files = Directory.GetFiles(MobileWorkspace.Paths.FirmwareFolder, "*.pack");
			byte[] file = null;
			if (files != null && files.Length > 0)
			{
				// Browse is added as an extra choice after the package names, so the user can
				// still pick a file from outside the firmware folder.
				List<string> fileNames = new List<string>(files.Select(s => Path.GetFileName(s))) { ApplicaStrings.Browse };
				string[] messageResult = DialogService.SelectInput(
					new DialogInputSettings(ApplicaStrings.SelectFile, null, fileNames));

				// A null selection means the dialog was cancelled.
				if (messageResult == null)
				{
					if (MobileWorkspace?.LegacyManager?.IsInBootMode == true)
						Disconnect();
					alreadyUpdating = false;
					return;
				}

				// Choosing Browse leaves file null, so the browse step below runs.
				if (messageResult.Length == 1 && messageResult[0] != ApplicaStrings.Browse)
					file = File.ReadAllBytes(files.First(f => Path.GetFileName(f) == messageResult[0]));
			}
			else if (DialogService.ShowMessage(
				new DialogMessageSettings(ApplicaStrings.PleaseSelectFirmware, null, DialogMessageType.Question, DialogButton.YesNo)) == DialogResult.No)
			{
				if (MobileWorkspace?.LegacyManager?.IsInBootMode == true)
					Disconnect();
				alreadyUpdating = false;
				return;
			}

			// Browse Firmware File
			if (file == null)
			{
				Stream stream = (DialogService as IMobileDialogService)?.BrowseFile(TargetingStrings.Firmware, null, "*.pack", out string fileName);
				// The browsed stream is copied into a byte array; a null stream leaves file null
				// and aborts below.
				if (stream != null) { var memory = new MemoryStream(); stream.CopyTo(memory); file = memory.ToArray(); }
			}

			if (file == null)
			{
				if (MobileWorkspace?.LegacyManager?.IsInBootMode == true)
					Disconnect();
				alreadyUpdating = false;
				return;
			}

			List<string> before, after;
			before = new List<string>();
			after = new List<string>();
			try
			{
				// Legacy targets skip parsing, leaving both lists empty, so no confirmation is
				// asked for them.
				if (!MobileWorkspace.LegacyTarget)
				{
					SmartPacket pack = new SmartPacket(file);

					pack.TryGetCommissioningInfo();
					if (pack.ContainsBoot)
					{
						string newBootloaderVer = CommMasterTypes.DevVer.Format((uint)pack.TryGetBinaryInfo(SmartPacketBinary.Bootloader).Version);
						// "----" stands in the before column when the device has not reported a
						// version.
						string deviceBootloaderVer = MobileWorkspace.DeviceInfo?.BootloaderVersion ?? "----";
						after.Add(ApplicaStrings.Bootloader + ": " + newBootloaderVer);
						before.Add(ApplicaStrings.Bootloader + ": " + deviceBootloaderVer);
					}
					if (pack.ContainsFirmware)
					{
						string newFirmwareVer = CommMasterTypes.DevVer.Format((uint)pack.TryGetBinaryInfo(SmartPacketBinary.Firmware).Version);
						string deviceFirmwareVer = MobileWorkspace.DeviceInfo?.FirmwareVersion ?? "----";
						after.Add(ApplicaStrings.FirmwareA + ": " + newFirmwareVer);
						before.Add(ApplicaStrings.FirmwareA + ": " + deviceFirmwareVer);
					}
					if (pack.ContainsApplication)
					{
						string newFirmwareVer = pack.TryGetCommissioningInfo().Info.Version;
						string deviceFirmwareVer = MobileWorkspace.ApplicationInfo?.Version ?? "----";
						after.Add(ApplicaStrings.FirmwareB + ": " + newFirmwareVer);
						before.Add(ApplicaStrings.FirmwareB + ": " + deviceFirmwareVer);
					}
				}
			}
			catch (Exception ex)
			{
				DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UpdateFileCorruptedOrNotValid, DialogMessageType.Info));
				DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:{2}{3}{4}", DateTime.UtcNow, ApplicaStrings.UpdateFileCorruptedOrNotValid, ex.Message, Environment.NewLine, ex.StackTrace));
				if (MobileWorkspace.IsVerboseEnabled)
					DialogService.ShowMessage(new DialogMessageSettings(ex.Message + Environment.NewLine + ex.StackTrace, ApplicaStrings.UpdateFileCorruptedOrNotValid, DialogMessageType.Critical));
				else
					DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UpdateFileCorruptedOrNotValid, DialogMessageType.Info));
				alreadyUpdating = false;
				return;
			}

			// Entries are added to before and after in pairs, so the counts match whenever
			// something was found; the confirmation is skipped when nothing was.
			if (after.Count == before.Count && after.Count > 0)
			{
				bool result =
					(await IoC.Instance.Resolve<IPopupService>().ConfirmChanges(ApplicaStrings.UpdateInfo, ApplicaStrings.Before, ApplicaStrings.After, before, after, DialogButton.YesNo)) == true;
				if (!result)
				{
					DialogService.ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.UpdateAborted, DialogMessageType.Info), 2000);
					alreadyUpdating = false;
					return;
				}
			}

			string error = null;

			LoadingOperation operation = new LoadingOperation(
									  ApplicaStrings.PleaseWait,
									  ApplicaStrings.Updating)
			{ Cancelable = false, Indeterminate = false };
			LoadingService.ExecuteOperation(operation, () =>
			{
				// Blocks the operation body until the update service invokes its callback, so the
				// code after ExecuteOperation sees the error string the callback stored.
				ManualResetEvent waitHandle = new ManualResetEvent(false);

				IoC.Instance.Resolve<IUpdateService>().Update(MobileWorkspace, (s) => { error = s; waitHandle.Set(); }, file, operation);

				waitHandle.WaitOne();
			});

			// The connection is closed whether the update succeeded or failed.
			Disconnect();

			// A null or blank error string counts as success; on failure no message is shown here.
			if (string.IsNullOrWhiteSpace(error))
				DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UpdateSuccessfull, DialogMessageType.Info));

			alreadyUpdating = false;
		}

		private void Disconnect()
		{
			// Closing is started but not awaited, so the caller continues before the workspace has
			// finished closing.
			MobileWorkspace.Close(true).ConfigureAwait(false);
		}
	}
}
