/*
 * A foreground Android service that installs firmware on a background task. Clients bind to it
 * through OnBind, get an UpdateServiceBinder and call ExecuteUpdateAsync. For legacy targets it
 * stops Modbus monitoring, extracts the zipped firmware into a fresh temporary directory and sends
 * it through a BootLoaderManager. Other targets hand the bytes to FullDownloadSmart. The result
 * goes to onFinish as an error string, with null meaning success. The Updating flag rejects a
 * second call while one is running, and a finally block removes the foreground notification and
 * clears the flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Components.Services;
using ObvaVex.Compression;
using ObvaVex.Utils;
using System;
using System.IO;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    [Service]
    public class FWUpdateService : Service
    {
        #region Private Constants

        /// <summary>
        /// The same notification id is used for every update, so a new update replaces the earlier
        /// notification.
        /// </summary>
        private const int NOTIFICATION_ID = 1069;

        #endregion

        #region PrivateProperties

        private bool Updating { get; set; }

        #endregion

        #region Public Methods

        public override IBinder OnBind(Android.Content.Intent intent)
        {
            return new UpdateServiceBinder(this);
        }

        public void ExecuteUpdateAsync(MobileWorkspace mobileWorkspace, Action<string> onFinish, byte[] file, LoadingOperation operation)
        {
            // A call made while an update is running returns without starting work and without
            // calling onFinish.
            if (!Updating)
            {
                Updating = true;

                Notification.Builder builder = null;

                // Notification channels exist from Android O on; the channel id and name are the
                // class name, and creating an existing channel again has no effect.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                    notificationManager.CreateNotificationChannel(NotificationHelper.CreateNotificationChannel(nameof(FWUpdateService)));

                    builder = new Notification.Builder(this, nameof(FWUpdateService));
                }
                else
                {
                    builder = new Notification.Builder(this);
                }

                Notification notification = builder.SetContentTitle(ApplicationConstants.AppName)
                                                   .SetLargeIcon(Android.Graphics.Drawables.Icon.CreateWithResource(ApplicationContext, ApplicationContext.ApplicationInfo.Icon))
                                                   .SetContentText(ApplicaStrings.UpdateFirmware)
                                                   .Build();

                // Running in the foreground makes the system much less likely to kill the service
                // during a long update.
                StartForeground(NOTIFICATION_ID, notification);

                TaskUtils.DoAction(()=>
                {
                    try
                    {
                        string error = null;

                        if (mobileWorkspace.LegacyTarget)
                        {
                            // The temporary directory sits under the application's reserved
                            // directory.
                            String tmpDir = PathUtils.Combine(mobileWorkspace.PlatformService.ApplicationReservedDirectory, "firmwareTMP");

                            try
                            {
                                //Stop Modbus monitor and ...
                                mobileWorkspace.LegacyManager.ModbusManager?.StopMonitoring();

                                //Create new firmware directory from scratch
                                if (Directory.Exists(tmpDir))
                                    Directory.Delete(tmpDir, true);

                                // Any leftover directory is deleted first, so files from an
                                // earlier run are not mixed into this one.
                                Directory.CreateDirectory(tmpDir);

                                //Decompress firmare
                                using (var memoryStream = new MemoryStream())
                                {
                                    memoryStream.Write(file);
                                    // A failed extraction throws, and the inner catch turns it
                                    // into "UpdateFailed: InvalidZipFile".
                                    if (!ZipUtils.ExtractZipFile(memoryStream, tmpDir).Success)
                                        throw new Exception(ApplicaStrings.InvalidZipFile);
                                }

                                //Update from legacy firmware directory
                                BootLoaderManager bootManager = new BootLoaderManager(mobileWorkspace.LegacyManager.ModbusMaster);
                                // Bootloader progress is forwarded as uploaded and total bytes to
                                // the loading operation, if one was given.
                                bootManager.Progress += (s, e) =>
                                {
                                    operation?.UpdateProgress(e.UploadedBytes, e.TotalBytes);
                                };

                                var result = bootManager.Start(tmpDir);

                                // Request and UnhandledException results are prefixed with the
                                // UpdateFailed text, a Modbus error is passed on as its own
                                // message, and Ok leaves error null.
                                switch (result.Response)
                                {
                                    case OperationResponse.Request:
                                    case OperationResponse.UnhandledException:
                                        error = ApplicaStrings.UpdateFailed + ": " + result.Message;
                                        break;
                                    case OperationResponse.ModbusError:
                                        error = result.Message;
                                        break;
                                    case OperationResponse.Ok:
                                        break;                                    
                                }
                            }
                            catch (Exception ex) //Firmware (Standard Updating) - Unknown Exception
                            {
                                // Exceptions inside the legacy path become error text instead of
                                // reaching the outer catch.
                                error = ApplicaStrings.UpdateFailed + ": " + ex.Message;
                            }
                            finally
                            {
                                // The temporary directory is removed on both success and failure.
                                if (Directory.Exists(tmpDir))
                                    Directory.Delete(tmpDir, true);
                            }
                        }
                        else//Uses the full download process                   
                            error = mobileWorkspace.FullDownloadSmart(file, operation);

                        // onFinish gets null when the update succeeded, otherwise the error text.
                        onFinish?.Invoke(error);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions not caught inside, such as those from FullDownloadSmart, are
                        // reported as their message.
                        onFinish?.Invoke(ex.Message);
                    }
                    finally
                    {
                        // StopForeground(true) also removes the notification. Clearing Updating
                        // here allows the next update to run.
                        StopForeground(true);
                        Updating = false;
                    }
                }, nameof(ExecuteUpdateAsync));
            }
        }

        #endregion
    }
}
