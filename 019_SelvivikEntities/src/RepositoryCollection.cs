/*
 * Repository list built on ObservableCollection, so each Add raises collection-change events, with
 * copy constructors and an XML round-trip Clone. Add(RepositoryCollection) clears first, so it
 * replaces the current contents rather than appending to them. Clone serializes the whole
 * collection with XmlHelper and deserializes a separate RepositoryCollection.
 */
using Selvivik.Common.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class RepositoryCollection : ObservableCollection<Repository>
    {
        public RepositoryCollection()
        { }

        public RepositoryCollection(IEnumerable<Repository> iEnumerable)
        {
            Clear();
            foreach (Repository rm in iEnumerable)
            {
                Add(rm);
            }
        }

        public RepositoryCollection(Repository model)
        {
            Add(model);
        }

        public RepositoryCollection(RepositoryCollection collection)
        {
            Clear();
            foreach (Repository item in collection)
            {
                base.Add(item);
            }
        }

        /// <summary>
        /// Replaces rather than appends: after Clear, only the items from the given collection
        /// remain.
        /// </summary>
        public void Add(RepositoryCollection collection)
        {
            Clear();
            foreach (Repository item in collection)
            {
                base.Add(item);
            }
        }

        public RepositoryCollection Clone()
        {
            string serializeXML = XmlHelper.Serialize(this);

            RepositoryCollection collectionClone = XmlHelper.Deserialize<RepositoryCollection>(serializeXML);
            return collectionClone;
        }
    }
}
