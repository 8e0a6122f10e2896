/*
 * Observable list of TestSuiteRun entries with constructors that copy from a list, another
 * collection, any sequence or a single run, and an Add that appends a whole collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities
{
    public class TestSuiteRunCollection : ObservableCollection<TestSuiteRun>
    {
        public TestSuiteRunCollection()
        { }
        public TestSuiteRunCollection(List<TestSuiteRun> list)
        {
            foreach (TestSuiteRun bIModel in list)
                Add(bIModel);
        }
        /// <summary>
        /// A TestSuiteRunCollection argument binds here instead of the IEnumerable overload; it
        /// snapshots the source with ToList and then adds the same run instances.
        /// </summary>
        public TestSuiteRunCollection(TestSuiteRunCollection list)
        {
            foreach (TestSuiteRun item in ((IEnumerable<TestSuiteRun>)list).ToList<TestSuiteRun>())
                Add(item);
        }
        public TestSuiteRunCollection(IEnumerable<TestSuiteRun> list)
        {
            foreach (TestSuiteRun bIModel in list)
                Add(bIModel);
        }
        /// <summary>
        /// A null run gives an empty collection rather than one holding null.
        /// </summary>
        public TestSuiteRunCollection(TestSuiteRun item)
        {
            if (item != null)
                Add(item);
        }
        /// <summary>
        /// The ToList snapshot lets this same collection be passed in, doubling its entries instead
        /// of changing it during its own enumeration.
        /// </summary>
        public void Add(TestSuiteRunCollection list)
        {
            foreach (TestSuiteRun item in ((IEnumerable<TestSuiteRun>)list).ToList<TestSuiteRun>())
                Add(item);
        }
    }
}
