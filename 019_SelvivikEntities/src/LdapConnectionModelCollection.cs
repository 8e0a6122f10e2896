/*
 * Observable list of LdapConnectionModel items, adding nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class LdapConnectionModelCollection : ObservableCollection<LdapConnectionModel>
    {
        public LdapConnectionModelCollection() : base() { }
    }
}
