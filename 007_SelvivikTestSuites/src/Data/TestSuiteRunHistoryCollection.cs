using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.TestSuites.Data
{
    /// <summary>
    /// Observable list of suite run outcomes; the sequence constructor copies the items in order.
    /// </summary>
    public class TestSuiteRunHistoryCollection : ObservableCollection<TestSuiteRunHistory>
    {
        public TestSuiteRunHistoryCollection()
        { }

        public TestSuiteRunHistoryCollection(IEnumerable<TestSuiteRunHistory> list) : base(list)
        { }
    }
}
