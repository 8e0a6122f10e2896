/*
 * An observable list of run-history entries that can be built from, or extended with, another
 * sequence of them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class PBITestCaseRunHistoryCollection : ObservableCollection<PBITestCaseRunHistory>
    {
        public PBITestCaseRunHistoryCollection()
        {

        }

        public PBITestCaseRunHistoryCollection(IEnumerable<PBITestCaseRunHistory> collection)
        {
            // Items are added one by one in the source's order, and a null source throws when
            // enumerated.
            foreach (PBITestCaseRunHistory run in collection)
                this.Add(run);
        }

        /// <summary>
        /// Appends each entry individually, so one collection-changed event is raised per item.
        /// </summary>
        public void Add(PBITestCaseRunHistoryCollection collection)
        {
            foreach (PBITestCaseRunHistory run in collection)
                this.Add(run);
        }
    }
}
