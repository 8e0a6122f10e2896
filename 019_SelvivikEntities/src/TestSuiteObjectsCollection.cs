/*
 * Observable list of TestSuiteObjects items with constructors that copy from a list, any sequence
 * or a single item, and an Add that appends a whole collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities
{
    public class TestSuiteObjectsCollection : ObservableCollection<TestSuiteObjects>
    {
        public TestSuiteObjectsCollection()
        { }
        public TestSuiteObjectsCollection(List<TestSuiteObjects> list)
        {
            foreach (TestSuiteObjects bIModel in list)
                Add(bIModel);
        }
        public TestSuiteObjectsCollection(IEnumerable<TestSuiteObjects> list)
        {
            foreach (TestSuiteObjects bIModel in list)
                Add(bIModel);
        }
        /// <summary>
        /// A null item gives an empty collection rather than one holding null.
        /// </summary>
        public TestSuiteObjectsCollection(TestSuiteObjects item)
        {
            if (item != null)
                Add(item);
        }
        /// <summary>
        /// Snapshots the source with ToList before adding, so passing this same collection doubles
        /// its items instead of changing it during its own enumeration.
        /// </summary>
        public void Add(TestSuiteObjectsCollection list)
        {
            foreach (TestSuiteObjects item in ((IEnumerable<TestSuiteObjects>)list).ToList<TestSuiteObjects>())
                Add(item);
        }
    }
}
