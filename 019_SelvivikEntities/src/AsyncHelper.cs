/*
 * Blocks the caller until an asynchronous delegate's task finishes, then returns its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.Entities
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _myTaskFactory = new TaskFactory(CancellationToken.None,
        TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // func starts on the default pool scheduler, away from the blocked caller's context.
            // Unwrap gets the inner task, and GetResult rethrows that task's exception unwrapped.
            return AsyncHelper._myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            AsyncHelper._myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
