// Stand-in for Unity's Unity.Jobs.IJob and its Schedule/Run extensions (engine stand-in written for this project, not Unity's code).
namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }

    public static class IJobExtensions
    {
        // Runs the job at once (after its dependency, which is already complete).
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            dependsOn.Complete();
            jobData.Execute();
            return default;
        }

        public static void Run<T>(this T jobData) where T : struct, IJob => jobData.Execute();
    }
}
