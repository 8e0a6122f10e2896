/*
 * A change-notifying record of an id, a keyword type and a keyword value, plus an observable
 * collection of such records whose constructors and Add overload copy items in one by one. Items
 * are added by reference, so a record placed in two collections is the same object in both and
 * edits show in each.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Selvivik.Common;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class Keywords : SelvivikViewModelBase
    {
        public Keywords()
        {
        }
        #region Properties

        private int _Id;
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged(() => Id);
            }
        }
        /// <summary>
        /// The string properties start empty rather than null, though a setter can still store
        /// null.
        /// </summary>
        private string _Keyword_Type = string.Empty;
        public string Keyword_Type
        {
            get { return _Keyword_Type; }
            set
            {
                _Keyword_Type = value;
                OnPropertyChanged(() => Keyword_Type);
            }
        }
        private string _Keyword_Value = string.Empty;
        public string Keyword_Value
        {
            get { return _Keyword_Value; }
            set
            {
                _Keyword_Value = value;
                OnPropertyChanged(() => Keyword_Value);
            }
        }
        #endregion
    }
    public class KeywordsCollection : ObservableCollection<Keywords>
    {
        public KeywordsCollection()
        {
        }
        public KeywordsCollection(Keywords model)
        {
            this.Add(model);
        }
        public KeywordsCollection(IEnumerable<Keywords> collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }
        public KeywordsCollection(KeywordsCollection collection)
        {
            foreach (var item in collection)
            {
                this.Add(item);
            }
        }
        /// <summary>
        /// Appends each item in turn, so observers get one change notification per item rather than
        /// a single batch; a null argument throws when it is enumerated.
        /// </summary>
        public void Add(KeywordsCollection collection)
        {
            foreach (var item in collection)
                this.Add(item);
        }
    }
}
