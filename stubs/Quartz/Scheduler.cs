// Stand-in for Quartz.NET 1.0 written for this project (no served version has the 1.0 API): the scheduler and its
// factory. Each scheduled job has a timer that fires at the trigger's next time; a run creates a new instance of the
// job type and calls Execute on a thread-pool thread, and the timer is set again only when the run has ended, so runs
// of one job never overlap. Times missed while a run lasted or while the scheduler was paused are skipped, not made up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Quartz
{
    /// <summary>Runs scheduled jobs on their triggers once started.</summary>
    public interface IScheduler
    {
        /// <summary>The names of the jobs scheduled in <paramref name="groupName"/> (null: the default group).</summary>
        string[] GetJobNames(string groupName);

        /// <summary>Removes a job and its trigger; false when there is no such job.</summary>
        bool DeleteJob(string jobName, string groupName);

        /// <summary>Schedules a job on a trigger and returns the time of its first run (UTC).</summary>
        /// <exception cref="SchedulerException">A job of that name is scheduled in that group already.</exception>
        DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger);

        /// <summary>Starts running the jobs (none runs before).</summary>
        void Start();

        /// <summary>Runs no job until <see cref="ResumeAll"/>.</summary>
        void PauseAll();

        /// <summary>Runs the jobs again after <see cref="PauseAll"/>; a run missed meanwhile happens at once.</summary>
        void ResumeAll();

        /// <summary>Stops for good, waiting for the runs under way if <paramref name="waitForJobsToComplete"/>.</summary>
        void Shutdown(bool waitForJobsToComplete);
    }

    /// <summary>Raised when the scheduler cannot do what it is asked.</summary>
    [Serializable]
    public class SchedulerException : Exception
    {
        public SchedulerException(string message)
            : base(message)
        {
        }
    }

    internal sealed class StdScheduler : IScheduler
    {
        private sealed class ScheduledJob
        {
            public JobDetail Detail;
            public Trigger Trigger;
            public DateTime NextFireTimeUtc;
            public Timer Timer;
            public bool Running;
        }

        private readonly object sync = new object();
        private readonly List<ScheduledJob> jobs = new List<ScheduledJob>();
        private bool started;
        private bool paused;

        public bool IsShutdown { get; private set; }

        public string[] GetJobNames(string groupName)
        {
            lock (sync)
            {
                return jobs.Where(j => j.Detail.Group == (groupName ?? JobDetail.DefaultGroup)).Select(j => j.Detail.Name).ToArray();
            }
        }

        public bool DeleteJob(string jobName, string groupName)
        {
            lock (sync)
            {
                ScheduledJob job = Find(jobName, groupName ?? JobDetail.DefaultGroup);
                if (job == null)
                {
                    return false;
                }

                job.Timer.Dispose();
                jobs.Remove(job);
                return true;
            }
        }

        public DateTime ScheduleJob(JobDetail jobDetail, Trigger trigger)
        {
            lock (sync)
            {
                if (IsShutdown)
                {
                    throw new SchedulerException("The scheduler has been shut down.");
                }

                if (Find(jobDetail.Name, jobDetail.Group) != null)
                {
                    throw new SchedulerException("Job '" + jobDetail.Group + "." + jobDetail.Name + "' is scheduled already.");
                }

                var job = new ScheduledJob { Detail = jobDetail, Trigger = trigger, NextFireTimeUtc = trigger.StartTimeUtc };
                job.Timer = new Timer(Fire, job, Timeout.Infinite, Timeout.Infinite);
                jobs.Add(job);
                Arm(job);
                return job.NextFireTimeUtc;
            }
        }

        public void Start()
        {
            lock (sync)
            {
                if (IsShutdown)
                {
                    throw new SchedulerException("The scheduler has been shut down.");
                }

                started = true;
                jobs.ForEach(Arm);
            }
        }

        public void PauseAll()
        {
            lock (sync)
            {
                paused = true;
            }
        }

        public void ResumeAll()
        {
            lock (sync)
            {
                paused = false;
                jobs.ForEach(Arm);
            }
        }

        public void Shutdown(bool waitForJobsToComplete)
        {
            lock (sync)
            {
                IsShutdown = true;
                jobs.ForEach(j => j.Timer.Dispose());
                while (waitForJobsToComplete && jobs.Any(j => j.Running))
                {
                    Monitor.Wait(sync);
                }

                jobs.Clear();
            }
        }

        private ScheduledJob Find(string name, string group)
        {
            return jobs.FirstOrDefault(j => j.Detail.Name == name && j.Detail.Group == group);
        }

        /// <summary>Sets the job's timer for its next fire time, if the scheduler runs jobs now. Called under the lock.</summary>
        private void Arm(ScheduledJob job)
        {
            if (!started || paused || IsShutdown || job.Running)
            {
                return;
            }

            TimeSpan due = job.NextFireTimeUtc - DateTime.UtcNow;
            job.Timer.Change(due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
        }

        private void Fire(object state)
        {
            var job = (ScheduledJob)state;
            lock (sync)
            {
                if (!started || paused || IsShutdown || job.Running || !jobs.Contains(job))
                {
                    return;
                }

                job.Running = true;
            }

            try
            {
                var instance = (IStatefulJob)Activator.CreateInstance(job.Detail.JobType, true);
                instance.Execute(new JobExecutionContext(job.Detail));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Job '" + job.Detail.Group + "." + job.Detail.Name + "' failed: " + ex);
            }
            finally
            {
                lock (sync)
                {
                    job.Running = false;
                    DateTime now = DateTime.UtcNow;
                    while (job.NextFireTimeUtc <= now)
                    {
                        job.NextFireTimeUtc += job.Trigger.RepeatInterval;
                    }

                    Monitor.PulseAll(sync);
                    Arm(job);
                }
            }
        }
    }
}

namespace Quartz.Impl
{
    /// <summary>Hands out the process's default scheduler: the same one until it is shut down, then a new one.</summary>
    public class StdSchedulerFactory
    {
        private static readonly object Sync = new object();
        private static StdScheduler defaultScheduler;

        public IScheduler GetScheduler()
        {
            lock (Sync)
            {
                if (defaultScheduler == null || defaultScheduler.IsShutdown)
                {
                    defaultScheduler = new StdScheduler();
                }

                return defaultScheduler;
            }
        }
    }
}
