/*
 * Provides one process-wide holder for a Prism event aggregator, created lazily on first access.
 */
using Microsoft.Practices.Prism.Events;

namespace Selvivik.Common.Events
{
    public class ApplicationEventAggregator
    {
        private static volatile ApplicationEventAggregator instance;
        private static object syncRoot = new object();

        private IEventAggregator _eventAggregator = null;

        private ApplicationEventAggregator()
        {
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ApplicationEventAggregator Instance
        {
            get
            {
                // The volatile field and the second null check inside the lock ensure concurrent
                // first callers create only one instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ApplicationEventAggregator();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Null until some caller assigns it; the setter replaces the aggregator for every user of
        /// the shared instance.
        /// </summary>
        public IEventAggregator EventAggregator { get => _eventAggregator; set => _eventAggregator = value; } 
    }
}
