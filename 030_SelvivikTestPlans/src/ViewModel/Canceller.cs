namespace System.Threading
{
    /// <summary>
    /// The time limit of a run's slice.
    /// </summary>
    public static class Canceller
    {
        /// <summary>
        /// The slice's token source is cancelled once the time-out (seconds) has passed, unless the
        /// run was stopped before.
        /// </summary>
        public static void CheckTime(CancellationTokenSource run, int timeOut, CancellationTokenSource slice)
        {
            if (!run.IsCancellationRequested)
                slice.CancelAfter(TimeSpan.FromSeconds(timeOut));
        }
    }
}
