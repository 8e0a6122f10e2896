/*
 * Observable list of SecurityModel items that can be created empty, from one model or from any
 * sequence, and extended with another such collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Selvivik.CommonControls.Model.Security
{
    public partial class SecurityModelCollection : ObservableCollection<SecurityModel>
    {
        public SecurityModelCollection()
        {
        }

        public SecurityModelCollection(SecurityModel model) => Add(model);

        /// <summary>
        /// Adds the models one at a time, so listeners get one CollectionChanged event per model,
        /// and duplicates are kept.
        /// </summary>
        public void Add(SecurityModelCollection collection)
        {
            foreach (SecurityModel model in collection)
            {
                Add(model);
            }
        }

        public SecurityModelCollection(IEnumerable<SecurityModel> collection)
        {
            foreach (SecurityModel model in collection)
            {
                Add(model);
            }
        }
    }
}
