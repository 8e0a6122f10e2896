using System.Collections.Concurrent;

namespace Selvivik.TestPlans.Views.BI.Upgrade
{
    /// <summary>
    /// The kind of model load a tracker counts: the base models or the extracted ones.
    /// </summary>
    public enum BIOperationType
    {
        Base,
        Extract
    }

    /// <summary>
    /// Progress of one model load: how many of the objects in scope are done.
    /// </summary>
    public class OperationTracker
    {
        public string Name { get; set; }
        public BIOperationType Type { get; set; }
        public int Total { get; set; }
        public int Completed { get; set; }
    }

    /// <summary>
    /// The running model loads, one tracker per test plan name and operation type.
    /// </summary>
    public class OperationTrackerContext
    {
        public static OperationTrackerContext Instance { get; } = new OperationTrackerContext();

        private readonly ConcurrentDictionary<string, OperationTracker> _trackers = new ConcurrentDictionary<string, OperationTracker>();

        public OperationTracker StartTracking(string name, BIOperationType type, int total)
        {
            OperationTracker tracker = new OperationTracker { Name = name, Type = type, Total = total };
            _trackers[name + "|" + type] = tracker;
            return tracker;
        }

        public void EndTracking(string name, BIOperationType type)
        {
            OperationTracker tracker;
            _trackers.TryRemove(name + "|" + type, out tracker);
        }
    }
}
