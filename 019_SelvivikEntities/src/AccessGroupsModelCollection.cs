/*
 * An observable list of access groups, created empty or filled from a sequence, so bound views see
 * additions and removals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class AccessGroupsModelCollection : ObservableCollection<AccessGroupsModel>
    {
        public AccessGroupsModelCollection()
        {
        }

        public AccessGroupsModelCollection(IEnumerable<AccessGroupsModel> groups) : base(groups)
        {
        }
    }
}
