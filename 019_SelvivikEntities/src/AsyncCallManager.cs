using System;
using System.Threading.Tasks;

namespace Selvivik.Entities
{
    /// <summary>
    /// Runs delegates on a background thread and hands back a task the caller can await.
    /// </summary>
    public class AsyncCallManager
    {
        /// <summary>
        /// The returned task takes the delegate's value. An exception faults the task instead of
        /// escaping on the background thread.
        /// </summary>
        public static Task<T> ExecuteAction<T>(Func<T> action)
        {
            var _tcs = new TaskCompletionSource<T>();
            // any action we configure will be kicked off on a background thread
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (action != null)
                    {
                        // execute the delegate (guarding against null)
                        T value = action();
                        // publish the value the delegate returned
                        _tcs.TrySetResult(value);
                    }
                }
                catch (Exception exc)
                {
                    // propagate the exception to the TCS
                    _tcs.TrySetException(exc);
                }
            });

            // This returns at once, before the delegate has finished.
            return _tcs.Task;
        }

        public static Task ExecuteAction(Action action)
        {
            // The bool result is only a completion signal, because .NET Framework 4.8 has no
            // non-generic TaskCompletionSource.
            var _tcs = new TaskCompletionSource<bool>();
            // any action we configure will be kicked off on a background thread
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (action != null)
                    {
                        // execute the delegate (guarding against null)
                        action();
                        _tcs.TrySetResult(true);
                    }
                }
                catch (Exception exc)
                {
                    // propagate the exception to the TCS
                    _tcs.TrySetException(exc);
                }
            });

            return _tcs.Task;
        }
    }
}
