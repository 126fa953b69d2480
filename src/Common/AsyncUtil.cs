/*
 * Runs asynchronous delegates to completion from synchronous code, starting each on the thread
 * pool and blocking the caller until the task the delegate returns has finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dortenex.M.Sdk.Fluent.Common
{
    internal static class AsyncUtil
    {
        /// <summary>
        /// The default scheduler makes the delegate start on a thread pool thread, not under the
        /// caller's synchronization context.
        /// </summary>
        private static readonly TaskFactory TaskFactory = new TaskFactory(CancellationToken.None,
                                                                          TaskCreationOptions.None,
                                                                          TaskContinuationOptions.None,
                                                                          TaskScheduler.Default);
        public static void RunSync(Func<Task> task)
        {
            // Unwrap waits on the delegate's own task, not just on StartNew's outer one, and
            // GetResult rethrows its exception without an AggregateException wrapper.
            TaskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
        {
            return TaskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
