/*
 * An extension on Context that starts a JobInfo.Builder under the given job id for the JobService
 * type T.
 */
using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace ObvaVex.Commissioning.Mobile.Droid.Helpers
{
    public static class JobSchedulerHelper
    {
        public static JobInfo.Builder CreateJobBuilderUsingJobId<T>(this Context context, int jobId) where T : JobService
        {
            // The Java class of T lets the scheduler find and start the service component.
            Class className = Class.FromType(typeof(T));
            ComponentName componentName = new ComponentName(context, className);
            return new JobInfo.Builder(jobId, componentName);
        }
    }
}
