/*
 * Observable list of InitLoadData whose constructors copy items in with Add, keeping the order of
 * the source.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class InitLoadDataCollection : ObservableCollection<InitLoadData>
    {
        public InitLoadDataCollection()
        {
        }

        /// <summary>
        /// A null list throws when it is enumerated, and null entries inside the list are added as
        /// they are. Only the single-item constructor skips a null item.
        /// </summary>
        public InitLoadDataCollection(List<InitLoadData> list)
        {
            foreach (var item in list)
            {
                this.Add(item);
            }
        }

        public InitLoadDataCollection(IEnumerable<InitLoadData> list)
        {
            foreach (var item in list)
            {
                this.Add(item);
            }
        }

        public InitLoadDataCollection(InitLoadData item)
        {
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
}
