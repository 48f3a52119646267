/*
 * Background job that checks the cloud for content updates and posts a notification pointing to
 * the packets manager page when one exists. The work runs on a worker thread, so OnStartJob
 * returns true and JobFinished is called from the finally block; a run made while offline asks the
 * scheduler to reschedule.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonApplicaStrings = ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    //-------------------------------------------------------------------------------------------------------------
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class ContentManagerNotifyUpdateService : JobService
    {
        /// <summary>
        /// Each read runs a new reachability probe with a 1000 ms timeout.
        /// </summary>
        private bool IsConnected => DroidPlatformService.TryConnect(1000);
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);
            // Sticky asks the system to recreate the service if it is killed after being started.
            return StartCommandResult.Sticky;
        }

        public override bool OnStartJob(JobParameters args)
        {
            Task.Run(() =>
            {
                bool reschedule = false;
                try
                {
                    // Only the offline case asks for a reschedule; errors after this point are
                    // swallowed and the job is not rescheduled.
                    if (!IsConnected)
                    {
                        // Task finished
                        reschedule = true;
                        return;
                    }

                    // The shared app name and data folders are set here, before the update check
                    // reads them, because the job can run without the app's normal startup.
                    WorkspacePathsProvider.AppName = ApplicationConstants.AppName;
                    CommissioningConstants.ApplicationDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    CommissioningConstants.ApplicationDataDir = ObvaVex.Utils.PathUtils.Combine(GetExternalFilesDir(null).AbsolutePath);
                    if (ApplicationUtils.CheckForCloudUpdates())
                    {
                        var notifArgs = new Dictionary<string, string>();
                        notifArgs.Add("NotificationLandingPageKey", "PacketsManagerViewModel");
                        // The fixed id 2001 makes repeated runs replace one update notification
                        // instead of stacking new ones.
                        DroidNotificationService.NativeNotify(this, CommonApplicaStrings.UpdateAvailable, 2001, notifArgs);
                    }
                }
                catch { }
                finally
                {
                    // Task finished
                    JobFinished(args, reschedule);
                }
            });

            // True tells the scheduler the work goes on after this method returns, until
            // JobFinished is called.
            return true;
        }

        public override bool OnStopJob(JobParameters args)
        {
            // True asks the scheduler to reschedule the job if it is stopped before finishing.
            return true;
        }
    }
}
