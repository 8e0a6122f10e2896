/*
 * Estimates how many thread-pool worker threads are busy right now.
 */
using System.Threading;

namespace Selvivik.Common.Helper
{
    public class ThreadDetails
    {
        public static int GetActiveThreadCount()
        {
            int maxWorkerThreads, availableWorkerThreads, maxCPCountThreads, availableCPCountThreads;
            ThreadPool.GetAvailableThreads(out availableWorkerThreads, out availableCPCountThreads);
            ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCPCountThreads);

            // Only worker threads are counted. For example, a maximum of 32767 and 32760 available
            // gives 7.
            int activeThreads = maxWorkerThreads - availableWorkerThreads;
            return activeThreads;
        }
    }
}
