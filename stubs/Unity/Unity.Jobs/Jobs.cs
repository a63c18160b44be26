// Stand-in for Unity's Unity.Jobs: IJobParallelFor, its Schedule extension and JobHandle (engine stand-in written for this project, not Unity's code).
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public static class IJobParallelForExtensions
    {
        // Runs Execute for every index 0..arrayLength-1 at once, in order, on the calling thread.
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
            return default;
        }
    }

    // Jobs run to completion when scheduled, so every handle is already complete.
    public struct JobHandle
    {
        public void Complete() { }
    }
}
