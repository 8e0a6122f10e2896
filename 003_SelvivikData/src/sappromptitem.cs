/*
 * Defines a selectable prompt item with an Id and a selection flag, plus an observable collection
 * of such items, used by SAPPromptModel.Prompt_Data_List. Both properties raise OnPropertyChanged
 * when set, and the Id getter turns null into an empty string.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Selvivik.Entities;

namespace Selvivik.Data
{
    [Serializable]
    [XmlInclude (typeof(sappromptitem))]
    public  class sappromptitem : SelvivikViewModelBase
    {
        private string _id { get; set; }
        public string Id
        {
            get
            {
                if (String.IsNullOrEmpty(_id))
                    _id = String.Empty;
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        private bool _is_selected { get; set; }
        /// <summary>
        /// Plain flag with no normalization; false until set.
        /// </summary>
        public bool Is_selected
        {
            get
            {
                return _is_selected;
            }
            set
            {
                _is_selected = value;
                OnPropertyChanged(() => Is_selected);
            }
        }
    }

    [Serializable]
    public class sappromptitemCollection : ObservableCollection<sappromptitem>
    {
        public sappromptitemCollection()
        { }

        public sappromptitemCollection(sappromptitem model)
        {
            Add(model);
        }

        /// <summary>
        /// Appends each item of another collection in order. Duplicates are kept.
        /// </summary>
        public void Add(sappromptitemCollection collection)
        {
            foreach (sappromptitem item in collection)
                Add(item);
        }

    }
}
