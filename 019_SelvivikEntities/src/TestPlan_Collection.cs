/*
 * Observable list of TestPlan items that can be filled from any sequence and copied as a whole
 * through an XML round trip.
 */
using Selvivik.Common.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class TestPlan_Collection : ObservableCollection<TestPlan>
    {
        public TestPlan_Collection()
        {

        }

        /// <summary>
        /// Copies the items in the sequence's order, keeping the same instances rather than copies.
        /// </summary>
        public TestPlan_Collection(IEnumerable<TestPlan> iEnumerable)
        {
            Clear();
            foreach (TestPlan jsonModel in iEnumerable)
                Add(jsonModel);
        }

        /// <summary>
        /// Returns a separate collection rebuilt from the XML text, so it holds new objects
        /// carrying only what XmlHelper writes and reads back.
        /// </summary>
        public TestPlan_Collection Clone()
        {
            var testRunSettingsCollectionXML = XmlHelper.Serialize(this);
            TestPlan_Collection cloneTestPlan_Collection = XmlHelper.Deserialize<TestPlan_Collection>(testRunSettingsCollectionXML);
            return cloneTestPlan_Collection;
        }
    }
}
