/*
 * Holds one catalog entry as a bindable model with two integer ids, a user name, nine string
 * fields (the prj, subprj, wrk and view ones) and a lazily created BIModelCollection. Each
 * property setter stores the value and then passes a lambda naming the property to the base
 * class's OnPropertyChanged. The nine string getters turn a null or empty backing field into
 * string.Empty, so callers never read null from them. BICatalogCollection is an
 * ObservableCollection of these entries, with constructors that fill it from a list, from any
 * sequence or from a single entry.
 */
using System.Collections.Generic;

namespace Selvivik.Entities
{
    public class BICatalog : SelvivikViewModelBase
    {
        private int _bi_catalog_Id;
        public int Bi_catalog_Id
        {
            get
            {
                return _bi_catalog_Id;
            }
            set
            {
                _bi_catalog_Id = value;
                // The value is stored before notifying, so a listener that reads the property back
                // sees the new value. Every setter in this class notifies on each assignment, even
                // when the value is unchanged.
                OnPropertyChanged(() => Bi_catalog_Id);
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
        private string _bi_username;
        /// <summary>
        /// Unlike the catalog string fields below, this getter does not coerce, so it returns null
        /// until a value is set.
        /// </summary>
        public string BI_USERNAME
        {
            get
            {
                return _bi_username;
            }
            set
            {
                _bi_username = value;
                OnPropertyChanged(() => BI_USERNAME);
            }
        }
        private string _bi_catalog_prj1;
        public string Bi_catalog_prj1
        {
            get
            {
                // Both null and empty become string.Empty. The getter writes the field back but
                // raises no change event, so setting null and then reading returns "" with no
                // notification for that switch.
                if (string.IsNullOrEmpty(_bi_catalog_prj1))
                {
                    _bi_catalog_prj1 = string.Empty;
                }
                return _bi_catalog_prj1;
            }
            set
            {
                // A null value is stored as given. The same null-to-empty pattern applies to all
                // nine catalog string properties, and the null is only replaced on the next read.
                _bi_catalog_prj1 = value;
                OnPropertyChanged(() => Bi_catalog_prj1);
            }
        }
        private string _bi_catalog_prj2;
        public string Bi_catalog_prj2
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_prj2))
                {
                    _bi_catalog_prj2 = string.Empty;
                }
                return _bi_catalog_prj2;
            }
            set
            {
                _bi_catalog_prj2 = value;
                OnPropertyChanged(() => Bi_catalog_prj2);
            }
        }
        private string _bi_catalog_subprj;
        public string Bi_catalog_subprj
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_subprj))
                {
                    _bi_catalog_subprj = string.Empty;
                }
                return _bi_catalog_subprj;
            }
            set
            {
                _bi_catalog_subprj = value;
                OnPropertyChanged(() => Bi_catalog_subprj);
            }
        }
        private string _bi_catalog_wrk1;
        public string Bi_catalog_wrk1
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_wrk1))
                {
                    _bi_catalog_wrk1 = string.Empty;
                }
                return _bi_catalog_wrk1;
            }
            set
            {
                _bi_catalog_wrk1 = value;
                OnPropertyChanged(() => Bi_catalog_wrk1);
            }
        }
        private string _bi_catalog_wrk2;
        public string Bi_catalog_wrk2
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_wrk2))
                {
                    _bi_catalog_wrk2 = string.Empty;
                }
                return _bi_catalog_wrk2;
            }
            set 
            {
                _bi_catalog_wrk2 = value;
                OnPropertyChanged(() => Bi_catalog_wrk2);
            }
        }
        private string _bi_catalog_wrk3;
        public string Bi_catalog_wrk3
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_wrk3))
                {
                    _bi_catalog_wrk3 = string.Empty;
                }
                return _bi_catalog_wrk3;
            }
            set
            {
                _bi_catalog_wrk3 = value;
                OnPropertyChanged(() => Bi_catalog_wrk3);
            }
        }
        private string _bi_catalog_view1;
        public string Bi_catalog_view1
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_view1))
                {
                    _bi_catalog_view1 = string.Empty;
                }
                return _bi_catalog_view1;
            }
            set
            {
                _bi_catalog_view1 = value;
                OnPropertyChanged(() => Bi_catalog_view1);
            }
        }
        private string _bi_catalog_view2;
        public string Bi_catalog_view2
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_view2))
                {
                    _bi_catalog_view2 = string.Empty;
                }
                return _bi_catalog_view2;
            }
            set
            {
                _bi_catalog_view2 = value;
                OnPropertyChanged(() => Bi_catalog_view2);
            }
        }
        private string _bi_catalog_view3;
        public string Bi_catalog_view3
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_catalog_view3))
                {
                    _bi_catalog_view3 = string.Empty;
                }
                return _bi_catalog_view3;
            }
            set
            {
                _bi_catalog_view3 = value;
                OnPropertyChanged(() => Bi_catalog_view3);
            }
        }
        private BIModelCollection _BI_Collection;
        public BIModelCollection BI_Collection 
        {
            get
            {
                // The collection is created on first read, so callers can add to BI_Collection
                // without a null check. After the setter is given null, the next read builds a
                // fresh empty collection instead of returning null.
                if (_BI_Collection == null)
                {
                    _BI_Collection = new BIModelCollection();
                }
                return _BI_Collection;
            }
            set
            {
                _BI_Collection = value;
                // Replacing the whole collection raises a change event for BI_Collection, unlike
                // the lazy creation in the getter, which raises none.
                OnPropertyChanged(()=>BI_Collection);
            }
        }

    }
    /// <summary>
    /// Entries are added one at a time through Add, in the order the source yields them. The
    /// collection holds the same BICatalog references, not copies.
    /// </summary>
    public class BICatalogCollection : System.Collections.ObjectModel.ObservableCollection<BICatalog>
    {
        public BICatalogCollection()
        {
        }
        /// <summary>
        /// This overload is picked over the IEnumerable one when a List&lt;BICatalog&gt; is passed.
        /// A null list throws NullReferenceException at the foreach.
        /// </summary>
        public BICatalogCollection(List<BICatalog> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

        public BICatalogCollection(System.Collections.Generic.IEnumerable<BICatalog> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }
        public BICatalogCollection(BICatalog item)
        {
            // A null entry is skipped, so the result is an empty collection rather than one
            // holding a null item.
            if (item != null) Add(item);
        }

    }
}
