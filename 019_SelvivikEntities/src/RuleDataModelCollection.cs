/*
 * Wraps rule models in an observable collection, with constructors that fill it from a list, from
 * any sequence, or from a single item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class RuleDataModelCollection : ObservableCollection<RuleDataModel>
    {
        public RuleDataModelCollection()
        {
        }

        public RuleDataModelCollection(List<RuleDataModel> list)
        {
            foreach (RuleDataModel item in list)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Items are added in enumeration order, and a null sequence makes the foreach throw.
        /// </summary>
        public RuleDataModelCollection(IEnumerable<RuleDataModel> list)
        {
            foreach (RuleDataModel item in list)
            {
                Add(item);
            }
        }

        /// <summary>
        /// A null item gives an empty collection instead of one that holds null.
        /// </summary>
        public RuleDataModelCollection(RuleDataModel item)
        {
            if (item != null)
            {
                Add(item);
            }
        }
    }
}
