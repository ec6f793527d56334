// Stand-in for Unity.Jobs: IJob and IJobParallelFor run their Execute when scheduled (a parallel-for
// job spreads its indices over the thread pool); the returned handle is already complete.
using System.Threading.Tasks;

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }

    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }

        /// <summary>
        /// Scheduled jobs have already run.
        /// </summary>
        public static void ScheduleBatchedJobs()
        {
        }
    }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            dependsOn.Complete();
            jobData.Execute();
            return default;
        }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            dependsOn.Complete();
            Parallel.For(0, arrayLength, index => jobData.Execute(index));
            return default;
        }
    }
}
