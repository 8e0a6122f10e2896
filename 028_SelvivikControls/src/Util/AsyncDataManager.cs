using System;
using System.Threading.Tasks;

namespace Selvivik.Common.Asynchronous
{
    /// <summary>
    /// Runs a piece of data work on the thread pool so the caller can await it off the UI thread.
    /// </summary>
    public static class AsyncDataManager
    {
        public static Task ExecuteAction(Action action)
        {
            return Task.Run(action);
        }

        public static Task<T> ExecuteAction<T>(Func<T> action)
        {
            return Task.Run(action);
        }
    }
}
