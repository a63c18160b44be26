// Stand-in for Unity's Unity.Jobs.JobHandle (engine stand-in written for this project, not Unity's code).
namespace Unity.Jobs
{
    // Jobs run to completion when scheduled, so every handle is already complete.
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete() { }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) => default;
        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1, JobHandle job2) => default;
        public static JobHandle CombineDependencies(Unity.Collections.NativeArray<JobHandle> jobs) => default;
    }
}
