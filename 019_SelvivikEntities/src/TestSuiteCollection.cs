/*
 * Observable list of TestSuite objects, with constructors that copy items in order from a list or
 * any sequence, or wrap a single suite.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class TestSuiteCollection : ObservableCollection<TestSuite>
    {

        public TestSuiteCollection()
        { }
        public TestSuiteCollection(List<TestSuite> list)
        {
            foreach (TestSuite bIModel in list)
                Add(bIModel);
        }

        public TestSuiteCollection(IEnumerable<TestSuite> list)
        {
            foreach (TestSuite bIModel in list)
                Add(bIModel);
        }

        /// <summary>
        /// A null item gives an empty collection rather than one holding a null entry.
        /// </summary>
        public TestSuiteCollection(TestSuite item)
        {
            if (item != null)
                Add(item);
        }        
    }
}
