using System;
using System.Collections.Concurrent;

namespace Selvivik.Data
{
    public partial class TableauServiceContext
    {
        private readonly ConcurrentQueue<Action> queuedRuns = new ConcurrentQueue<Action>();

        /// <summary>
        /// Queues the work of one test run for the next runTableauQuery.
        /// </summary>
        public void QueueRun(Action run)
        {
            queuedRuns.Enqueue(run);
        }

        /// <summary>
        /// Runs the queued test runs one after another, in the order they were queued; a run that
        /// throws (a stopped run) ends the call with its exception and drops the rest.
        /// </summary>
        public void runTableauQuery()
        {
            Action run;
            try
            {
                while (queuedRuns.TryDequeue(out run))
                    run();
            }
            catch
            {
                while (queuedRuns.TryDequeue(out run)) { }
                throw;
            }
        }
    }
}
