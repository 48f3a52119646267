// Part of the Android host stand-in: Android.App.Job types that the Android part uses; jobs run in this process on pool threads.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.App.Job
{
    public enum BackoffPolicy
    {
        Linear = 0,
        Exponential = 1
    }

    public class JobInfo : Java.Lang.Object
    {
        public int Id { get; private set; }

        public ComponentName Service { get; private set; }

        public long MinLatencyMillis { get; private set; }

        public long MaxExecutionDelayMillis { get; private set; }

        public long IntervalMillis { get; private set; }

        public bool IsPeriodic => IntervalMillis > 0;

        public bool IsPersisted { get; private set; }

        public long InitialBackoffMillis { get; private set; } = 30000;

        public BackoffPolicy BackoffPolicy { get; private set; } = BackoffPolicy.Exponential;

        public class Builder : Java.Lang.Object
        {
            private readonly JobInfo job = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                job.Id = jobId;
                job.Service = jobService;
            }

            public Builder SetBackoffCriteria(long initialBackoffMillis, BackoffPolicy backoffPolicy)
            {
                job.InitialBackoffMillis = initialBackoffMillis;
                job.BackoffPolicy = backoffPolicy;
                return this;
            }

            public Builder SetMinimumLatency(long minLatencyMillis)
            {
                job.MinLatencyMillis = minLatencyMillis;
                return this;
            }

            public Builder SetOverrideDeadline(long maxExecutionDelayMillis)
            {
                job.MaxExecutionDelayMillis = maxExecutionDelayMillis;
                return this;
            }

            public Builder SetPeriodic(long intervalMillis)
            {
                job.IntervalMillis = intervalMillis;
                return this;
            }

            public Builder SetPersisted(bool isPersisted)
            {
                job.IsPersisted = isPersisted;
                return this;
            }

            public JobInfo Build() => job;
        }
    }

    public class JobParameters : Java.Lang.Object
    {
        internal JobParameters(JobInfo job, int attempt, CancellationToken cancellation)
        {
            Job = job;
            Attempt = attempt;
            Cancellation = cancellation;
        }

        public int JobId => Job.Id;

        internal JobInfo Job { get; }

        internal int Attempt { get; }

        internal CancellationToken Cancellation { get; }
    }

    /// <summary>
    /// Runs each scheduled job's service after its minimum latency, again after its backoff when it asks for a
    /// reschedule, and again every interval when periodic. Scheduling a job id again replaces the job.
    /// </summary>
    public class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;

        private static readonly Dictionary<int, CancellationTokenSource> jobs = new Dictionary<int, CancellationTokenSource>();

        public int Schedule(JobInfo job)
        {
            var cancellation = new CancellationTokenSource();
            lock (jobs)
            {
                if (jobs.TryGetValue(job.Id, out CancellationTokenSource old))
                    old.Cancel();
                jobs[job.Id] = cancellation;
            }

            Run(job, 0, job.MinLatencyMillis, cancellation.Token);
            return ResultSuccess;
        }

        internal static void Run(JobInfo job, int attempt, long delayMillis, CancellationToken cancellation)
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromMilliseconds(delayMillis), cancellation);
                var parameters = new JobParameters(job, attempt, cancellation);
                JobService service = (JobService)Activator.CreateInstance(job.Service.Class.Type);
                if (!service.OnStartJob(parameters))
                    service.JobFinished(parameters, false);
            }, cancellation).ContinueWith(t => Console.Error.WriteLine($"[job {job.Id}] {t.Exception.InnerException}"), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public abstract class JobService : Service
    {
        public override IBinder OnBind(Intent intent) => null;

        public abstract bool OnStartJob(JobParameters args);

        public abstract bool OnStopJob(JobParameters args);

        public void JobFinished(JobParameters args, bool wantsReschedule)
        {
            JobInfo job = args.Job;
            if (wantsReschedule)
            {
                long backoff = job.BackoffPolicy == BackoffPolicy.Exponential ? job.InitialBackoffMillis << Math.Min(args.Attempt, 20) : job.InitialBackoffMillis * (args.Attempt + 1);
                JobScheduler.Run(job, args.Attempt + 1, backoff, args.Cancellation);
            }
            else if (job.IsPeriodic)
            {
                JobScheduler.Run(job, 0, job.IntervalMillis, args.Cancellation);
            }
        }
    }
}
