/*
 * Blocks the caller until an async delegate finishes, starting it through a task factory bound to
 * the default thread-pool scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZALVETIA.Serializer {
    public static class AsyncUtil
    {
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None,  TaskContinuationOptions.None, TaskScheduler.Default);

        /// <summary>
        /// Unwrap turns the Task&lt;Task&gt; from StartNew into the inner task, and GetResult
        /// rethrows its exception directly, not wrapped in an AggregateException.
        /// </summary>
        public static void RunSync(Func<Task> task)
            => _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
            => _taskFactory.StartNew(task).Unwrap().GetAwaiter().GetResult();
    }
}
