/*
 * Keeps run-history records in an observable list that can be built from, or extended with,
 * another sequence of records.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Stress
{
    public class StressTestRunHistoryCollection : ObservableCollection<StressTestRunHistory>
    {
        public StressTestRunHistoryCollection()
            : base()
        { }
        /// <summary>
        /// Adds the records one by one, so each addition raises its own change notification. A null
        /// sequence throws when it is enumerated.
        /// </summary>
        public StressTestRunHistoryCollection(IEnumerable<StressTestRunHistory> collection)
            : base()
        {
            foreach (StressTestRunHistory stressRunHistory in collection)
            {
                Add(stressRunHistory);
            }
        }
        public void Add(StressTestRunHistoryCollection collection)
        {
            foreach (StressTestRunHistory stressRunHistory in collection)
            {
                Add(stressRunHistory);
            }
        }
    }
}
