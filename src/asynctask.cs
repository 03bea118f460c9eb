/*
 * Runs an async delegate to completion from synchronous code, blocking the caller until it ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TaldeTo
{
    public static class AsyncTask
    {
        private static readonly TaskFactory TaskFactoryInstance = new TaskFactory(
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.Default);
        /// <summary>
        /// StartNew on the default scheduler runs the delegate on a thread-pool thread and Unwrap
        /// waits for the task it returns. GetResult then rethrows the first exception directly
        /// rather than wrapping it in an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return TaskFactoryInstance.StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
        public static void RunSync(Func<Task> func)
        {
            TaskFactoryInstance.StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
