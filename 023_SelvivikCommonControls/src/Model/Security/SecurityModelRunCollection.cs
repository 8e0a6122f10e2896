/*
 * Keeps SecurityModelRun items in a list that bound views can observe. The constructor and the Add
 * overload append items one at a time, so each item raises its own change event. Clone returns a
 * deep copy made by an XML round trip.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Selvivik.Common.Helper;

namespace Selvivik.CommonControls.Model.Security
{
    public class SecurityModelRunCollection : ObservableCollection<SecurityModelRun>
    {
        public SecurityModelRunCollection()
        {

        }

        public SecurityModelRunCollection(IEnumerable<SecurityModelRun> iEnumerable)
        {
            foreach (var securityModel in iEnumerable)
            {
                Add(securityModel);
            }
        }

        /// <summary>
        /// Each item raises a separate CollectionChanged event. Passing this same collection
        /// throws, because the enumerator fails once Add changes the list.
        /// </summary>
        public void Add(SecurityModelRunCollection collection)
        {
            foreach (var securityModel in collection)
            {
                Add(securityModel);
            }
        }

        public SecurityModelRunCollection Clone()
        {
            // The whole list is written to XML and read back, so the copy holds new item objects
            // that can be edited without touching this list.
            var serializedCopy = XmlHelper.Serialize(this);
            return XmlHelper.Deserialize<SecurityModelRunCollection>(serializedCopy);
        }
    }
}
