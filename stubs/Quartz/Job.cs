// Stand-in for Quartz.NET 1.0 written for this project (no served version has the 1.0 API): the job, its detail and
// data map, and the context a run is given.
using System;
using System.Collections.Generic;

namespace Quartz
{
    /// <summary>A job whose runs never overlap: the scheduler starts the next run only after the previous one ends.</summary>
    public interface IStatefulJob
    {
        /// <summary>Does the job's work; called by the scheduler on a new instance of the job type for each run.</summary>
        void Execute(JobExecutionContext context);
    }

    /// <summary>What a run of a job is given.</summary>
    public class JobExecutionContext
    {
        public JobExecutionContext(JobDetail jobDetail)
        {
            JobDetail = jobDetail;
        }

        /// <summary>The detail the job was scheduled with.</summary>
        public JobDetail JobDetail { get; private set; }
    }

    /// <summary>Names a job (in a group; null is the default group) and the type that does its work.</summary>
    public class JobDetail
    {
        /// <summary>The group a job or trigger scheduled without one belongs to.</summary>
        public const string DefaultGroup = "DEFAULT";

        public JobDetail(string name, string group, Type jobType)
        {
            Name = name;
            Group = group ?? DefaultGroup;
            JobType = jobType;
        }

        public string Name { get; private set; }

        public string Group { get; private set; }

        public Type JobType { get; private set; }

        /// <summary>Values handed to each run of the job.</summary>
        public JobDataMap JobDataMap { get; } = new JobDataMap();
    }

    /// <summary>Named values handed to a job's runs; a name that is not there reads as null.</summary>
    public class JobDataMap
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public object this[string key]
        {
            get { return values.TryGetValue(key, out object value) ? value : null; }
        }
    }
}
