/*
 * Observable list of TestSuiteMetadata rows with constructors that copy from a list, another
 * collection, any sequence or a single item, and an Add that appends a whole collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.Entities
{
    public class TestSuiteMetadataCollection : ObservableCollection<TestSuiteMetadata>
    {
        public TestSuiteMetadataCollection()
        { }
        public TestSuiteMetadataCollection(List<TestSuiteMetadata> list)
        {
            foreach (TestSuiteMetadata item in list)
                Add(item);
        }
        /// <summary>
        /// A TestSuiteMetadataCollection argument binds to this constructor rather than the
        /// IEnumerable one; it snapshots the source with ToList and then adds the same item
        /// instances.
        /// </summary>
        public TestSuiteMetadataCollection(TestSuiteMetadataCollection list)
        {
            foreach (TestSuiteMetadata item in ((IEnumerable<TestSuiteMetadata>)list).ToList<TestSuiteMetadata>())
                Add(item);
        }
        public TestSuiteMetadataCollection(IEnumerable<TestSuiteMetadata> list)
        {
            foreach (TestSuiteMetadata item in list)
                Add(item);
        }
        /// <summary>
        /// A null item gives an empty collection rather than one holding null.
        /// </summary>
        public TestSuiteMetadataCollection(TestSuiteMetadata item)
        {
            if (item != null)
                Add(item);
        }
        /// <summary>
        /// The ToList snapshot means passing this same collection doubles its items instead of
        /// changing it during its own enumeration; each Add raises its own change notification.
        /// </summary>
        public void Add(TestSuiteMetadataCollection list)
        {
            foreach (TestSuiteMetadata item in ((IEnumerable<TestSuiteMetadata>)list).ToList<TestSuiteMetadata>())
                Add(item);
        }
    }
}
