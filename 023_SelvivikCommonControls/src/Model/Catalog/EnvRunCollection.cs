/*
 * Wraps EnvRunModel and EnvRunHistory items in observable collections so bound views see changes.
 * Each type has copy constructors and a bulk Add that append items one at a time in enumeration
 * order. Because every item goes through Add, each one raises its own collection-change
 * notification rather than a single reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class EnvRunModelCollection : ObservableCollection<EnvRunModel>
    {
        public EnvRunModelCollection() : base() { }

        /// <summary>
        /// Items are appended as they are enumerated, so the collection keeps the order the sort
        /// produced.
        /// </summary>
        public EnvRunModelCollection(IOrderedEnumerable<EnvRunModel> collection) : base()
        {
            foreach(EnvRunModel model in collection)
            {
                Add(model);
            }
        }
        public EnvRunModelCollection(EnvRunModelCollection collection) : base()
        {
            foreach (EnvRunModel model in collection)
            {
                Add(model);
            }
        }

        /// <summary>
        /// Adds to the existing items rather than replacing them.
        /// </summary>
        public void Add(EnvRunModelCollection collection)
        {
            foreach (EnvRunModel model in collection)
            {
                Add(model);
            }
        }
    }
    public class EnvRunHistoryCollection : ObservableCollection<EnvRunHistory>
    {
        public EnvRunHistoryCollection() : base() { }

        public EnvRunHistoryCollection(IOrderedEnumerable<EnvRunHistory> collection) : base()
        {
            foreach (EnvRunHistory model in collection)
            {
                Add(model);
            }
        }
        public EnvRunHistoryCollection(IEnumerable<EnvRunHistory> collection) : base()
        {
            foreach (EnvRunHistory model in collection)
            {
                Add(model);
            }
        }

        public void Add(EnvRunHistoryCollection collection)
        {
            foreach (var model in collection)
            {
                Add(model);
            }
        }
    }
}
