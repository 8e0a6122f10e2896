using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Selvivik.Common.Behaviors
{
    /// <summary>
    /// Runs work on the application's UI thread. Without an application (a service or a test),
    /// the work runs on the calling thread.
    /// </summary>
    public class ApplicationDispatcher
    {
        private static readonly ApplicationDispatcher instance = new ApplicationDispatcher();

        public static ApplicationDispatcher Instance { get { return instance; } }

        private static Dispatcher UIDispatcher
        {
            get
            {
                Application app = Application.Current;
                return app == null ? null : app.Dispatcher;
            }
        }

        /// <summary>Runs the action on the UI thread and returns when it has run.</summary>
        public void Dispatch(Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>Queues the action on the UI thread; the task ends when it has run.</summary>
        public Task DispatchAsync(Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null)
                return Task.Run(action);
            return dispatcher.InvokeAsync(action).Task;
        }

        public Task InvokeAsync(Action action)
        {
            return DispatchAsync(action);
        }

        /// <summary>Runs the asynchronous work on the UI thread; the task ends when that work ends.</summary>
        public Task RunOnUIThreadAsync(Func<Task> work)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return work();
            return dispatcher.InvokeAsync(work).Task.Unwrap();
        }
    }
}
