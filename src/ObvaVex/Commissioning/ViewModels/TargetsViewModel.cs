/*
 * Connects the targets view to the resolved ITargetsManager. Each command wraps one private method
 * that takes a Target and delegates to the manager or to the target itself. Download reads a
 * chosen .pack file, and DownloadFile runs the smart download inside a loading operation while
 * routing the target's interaction requests to dialogs. It then reports success with any warnings,
 * or reports the failure and disconnects the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Services;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;
using System.IO;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Commissioning.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
    public class TargetsViewModel : BaseNavigableViewModel
    {
        #region fields

        ICommand cmdAddNewTarget;
        ICommand cmdConnectToTarget;
        ICommand cmdDisconnectFromTarget;
        ICommand cmdRemoveTarget;
        ICommand cmdRenameTarget;
        ICommand cmdSetTarget;
        ICommand cmdDownload;
        ICommand cmdTargetInfo;

        /// <summary>
        /// Resolved lazily through TargetsManager; Deinitialize reads this field directly, so it
        /// stays null there unless the property was used first, as Initialize does.
        /// </summary>
        ITargetsManager targetsManager;
        #endregion

        #region properties

        /// <summary>
        /// Commands are created on first access and cached; all but the add command take a Target
        /// as command parameter.
        /// </summary>
        public ICommand CmdAddNewTarget => cmdAddNewTarget ??
        (cmdAddNewTarget = new DelegateCommand(AddNewTarget));

        public ICommand CmdConnectToTarget => cmdConnectToTarget ??
        (cmdConnectToTarget = new DelegateCommand<Target>(ConnectToTarget));

        public ICommand CmdDisconnectFromTarget => cmdDisconnectFromTarget ??
        (cmdDisconnectFromTarget = new DelegateCommand<Target>(DisconnectFromTarget));

        public ICommand CmdRemoveTarget => cmdRemoveTarget ??
        (cmdRemoveTarget = new DelegateCommand<Target>(RemoveTarget));

        public ICommand CmdRenameTarget => cmdRenameTarget ??
        (cmdRenameTarget = new DelegateCommand<Target>(RenameTarget));

        public ICommand CmdSetTarget => cmdSetTarget ??
        (cmdSetTarget = new DelegateCommand<Target>(SetTarget));

        public ICommand CmdDownload => cmdDownload ??
        (cmdDownload = new DelegateCommand<Target>(Download));

        public ICommand CmdTargetInfo => cmdTargetInfo ??
        (cmdTargetInfo = new DelegateCommand<Target>(ShowTargetInfo));

        public ITargetsManager TargetsManager => targetsManager ??
        (targetsManager = IoC.Instance.Resolve<ITargetsManager>());

        #endregion

        #region ctor

        public TargetsViewModel()
        { }

        public void Initialize(string targetsFilePath)
        {
            TargetsManager.Initialize(targetsFilePath);
        }

        public void Deinitialize()
        {
            targetsManager.Deinitialize();
        }

        #endregion

        #region private methods

        void AddNewTarget()
        {
            TargetsManager.CreateTarget();
        }

        void ConnectToTarget(Target target)
        {
            // The target becomes active even when it is already online; only an offline target is
            // asked to connect.
            TargetsManager.SetActiveTarget(target);
            if (!target.OnLine)
            {
                target.ConnectAsync();
            }
        }

        void DisconnectFromTarget(Target target)
        {
            // An offline target is left as it is.
            if (target.OnLine)
            {
                target.DisconnectAsync();
            }
        }

        void RemoveTarget(Target target)
        {
            // Removal follows only an OK in the confirmation, which names the target.
            var result = DialogService.ShowMessage(new DialogMessageSettings(
                string.Format(TargetingStrings.RemoveTargetQ, target.Name), null,
                DialogMessageType.Question, DialogButton.OKCancel));
            if (result == DialogResult.OK)
                TargetsManager.RemoveTarget(target);
        }

        void RenameTarget(Target target)
        {
            TargetsManager.RenameTarget(target);
        }

        void SetTarget(Target target)
        {
            // Skips the manager call when the target is already the active one.
            if (TargetsManager.ActiveTarget != target)
                TargetsManager.SetActiveTarget(target);
        }

        void Download(Target target)
        {
            // Only runtime targets can receive a download; any other target is ignored.
            if (!(target is RuntimeTarget runtimeTarget))
                return;

            // choose file
            var filters = new[] { new Tuple<string, string>(".pack", CommissioningStrings.DownloadSmartPacketSmartPacketFiles) };
            var files =
                DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.DownloadSmartPacketSelectFile,
                    null, ".pack", filters, null, false));

            // cancel
            if (files == null || files.Length == 0)
                return;
            var file = files[0];

            // The whole file is read into memory before the download starts.
            DownloadFile(runtimeTarget, File.ReadAllBytes(file));
        }

        void DownloadFile(RuntimeTarget runtimeTarget, byte[] file)
        {
            // error and warnings are filled inside the loading operation and read afterwards to
            // build the result message.
            TaskUtils.DoAction(() =>
            {
                string error = null;
                List<string> warnings = new List<string>();

                // execute token
                LoadingOperation operation = new LoadingOperation(CommissioningStrings.DownloadSmartPacketInitMsg,
                    CommissioningStrings.DownloadSmartPacketTitle);
                LoadingService.ExecuteOperation(operation, () =>
                {
                    // send fake activate target operation
                    Messenger.Instance.Send(new TargetMessage( TargetOperation.Add, runtimeTarget));
                    // Add then Activate go out before the download starts, so listeners know about
                    // this target first.
                    Messenger.Instance.Send(new TargetMessage(TargetOperation.Activate, runtimeTarget));

                    // anonymous delegate to interact with user, and upload the target to wait the code changes
                    runtimeTarget.InteractDialog = new System.Func<InteractDialogTypes, DialogSettings, object>((type, settings) =>
                    {
                        // return value of interaction
                        switch (type)
                        {
                            case InteractDialogTypes.UploadTarget:
                                return null;

                            case InteractDialogTypes.NonModalMessage:
                                return DialogService.NonModalShowMessage(settings as DialogMessageSettings);

                            case InteractDialogTypes.InputString:
                                return DialogService.RequestInput(settings as DialogInputSettings);

                            case InteractDialogTypes.InputInteger:
                                return DialogService.RequestInteger(settings as DialogInputIntegerSettings);

                            case InteractDialogTypes.FileToSave:
                                return DialogService.SaveFile(settings as DialogFileSettings);

                            case InteractDialogTypes.FileToBrowse:
                                return DialogService.BrowseFile(settings as DialogFileSettings);

                            default: return null;
                        }
                    });

                    // execute downloading
                    error = runtimeTarget.FullDownloadSmart(file, operation, warning => warnings.Add(warning));
                    // Cleared once the download returns, so the dialogs wired above are no longer
                    // reachable through the target.
                    runtimeTarget.InteractDialog = null;

                    // disconnect
                    if (string.IsNullOrEmpty(error))
                    {
                        // Disconnect from target if the target is online
                        if (runtimeTarget.Master.IsConnected() && runtimeTarget.OnLine)
                        {
                            TargetMessage message = new TargetMessage(TargetOperation.Deactivate, runtimeTarget);

                            // send message
                            Messenger.Instance.Send(message);

                            if (message.CancelOperation)
                            {
                                DisconnectFromTarget(runtimeTarget);
                            }

                        }
                    }
                });

                // string warnings
                var warningString = warnings.Count > 0
                                        ? Environment.NewLine + Environment.NewLine +
                                          CommissioningStrings.DownloadSmartPacketWarnings + Environment.NewLine +
                                          string.Join(Environment.NewLine, warnings)
                                        : "";

                // show result
                if (error == null)
                {
                    // Success is reported only when error is null.
                    DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.DownloadSmartPacketOk + warningString,
                        CommissioningStrings.DownloadSmartPacketTitle, DialogMessageType.Information));
                }
                else
                {
                    // The failure text, warnings included, is logged with a UTC time stamp before
                    // the error dialog, and the target is then disconnected.
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DownloadSmartPacketTitle}:{string.Format(CommissioningStrings.DownloadSmartPacketFailed_0, error) + warningString},");
                    DialogService.ShowMessage(new DialogMessageSettings(string.Format(CommissioningStrings.DownloadSmartPacketFailed_0, error) + warningString,
                        CommissioningStrings.DownloadSmartPacketTitle, DialogMessageType.Error));

                    DisconnectFromTarget(runtimeTarget);
                }
            }, "DownloadFile");
        }

        void ShowTargetInfo(Target target)
        {
            if (!(target is RuntimeTarget runtimeTarget))
                return;

            // The view model fetches device data in its constructor, so the dialog appears only
            // after that fetch.
            TargetInfoViewModel viewModel = new TargetInfoViewModel(runtimeTarget);
            viewModel.AppearDialog();
        }

        #endregion
    }
}
