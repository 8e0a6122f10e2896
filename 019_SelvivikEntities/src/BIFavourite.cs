/*
 * Holds one favourite as a bindable model with a favourite id, a connection id, a user id and a
 * lazily created BIModelCollection. Each setter stores the value and then passes a lambda naming
 * the property to the base class's OnPropertyChanged. BIFavouriteCollection is an
 * ObservableCollection of these records, filled from a list, from any sequence or from a single
 * record.
 */
using System.Collections.Generic;

namespace Selvivik.Entities
{
    public class BIFavourite : SelvivikViewModelBase
    {
        private int _Fav_Id;
        public int Fav_Id
        {
            get
            {
                return _Fav_Id;
            }
            set
            {
                _Fav_Id = value;
                OnPropertyChanged(() => Fav_Id);

            }
        }
        private int _BI_Conn_Id;
        public int BI_Conn_Id
        {
            get
            {
                return _BI_Conn_Id;
            }
            set
            {
                _BI_Conn_Id = value;
                OnPropertyChanged(() => BI_Conn_Id);
            }
        }
        private int _User_Id;
        public int User_Id
        {
            get
            {
                return _User_Id;
            }
            set
            {
                _User_Id = value;
                OnPropertyChanged(() => User_Id);
            }
        }
        private BIModelCollection _Fav_Collection;
        public BIModelCollection Fav_Collection 
        {
            get
            {
                // The collection is built on first read and rebuilt on the next read after a null
                // assignment, so Fav_Collection never returns null. This creation raises no change
                // event.
                if (_Fav_Collection == null)
                {
                    _Fav_Collection = new BIModelCollection();
                }
                return _Fav_Collection;
            }
            set
            {
                _Fav_Collection = value;
                OnPropertyChanged(()=>Fav_Collection);
            }
        }

    }
    public class BIFavouriteCollection : System.Collections.ObjectModel.ObservableCollection<BIFavourite>
    {
        public BIFavouriteCollection()
        {
        }
        public BIFavouriteCollection(List<BIFavourite> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

        public BIFavouriteCollection(System.Collections.Generic.IEnumerable<BIFavourite> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }
        public BIFavouriteCollection(BIFavourite item)
        {
            // A null record is skipped rather than added, which leaves the collection empty.
            if (item != null) Add(item);
        }

    }
}
