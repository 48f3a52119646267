/*
 * A scheduled job that uploads device system errors on a worker thread. It asks for a reschedule
 * when the connection check fails or the upload reports failure.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using ObvaVex.Commissioning.Mobile.Utils;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Droid.Services
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE")]
    public class UploadDeviceSystemErrorsService : JobService
    {
        /// <summary>
        /// Evaluated anew on every access through DroidPlatformService.TryConnect.
        /// </summary>
        private bool IsConnected => DroidPlatformService.TryConnect(1000);

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);
            // Sticky asks Android to restart the service after it is killed.
            return StartCommandResult.Sticky;
        }

        public override bool OnStartJob(JobParameters args)
        {
            Task.Run(() =>
            {
                if (!IsConnected)
                {
                    JobFinished(args, true);
                    return;
                }

                // UploadDeviceSystemErrors returning false marks the job for a retry.
                bool reschedule = !ApplicationUtils.UploadDeviceSystemErrors();
                JobFinished(args, reschedule);
            });

            // Returning true tells the scheduler the work goes on in the background until
            // JobFinished is called.
            return true;
        }

        public override bool OnStopJob(JobParameters args)
        {
            // Returning true asks the scheduler to retry the job if it is stopped before
            // finishing.
            return true;
        }
    }
}
