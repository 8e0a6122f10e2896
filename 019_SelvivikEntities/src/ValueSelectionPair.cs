/*
 * Wraps a value of any type with a selection flag, an id, a display name and a test plan, for
 * lists whose rows can be ticked. Assigning IsSelected, Content, Tp_Details or Name raises a
 * change notification through the base class, so bound views follow those changes.
 */
using System;

namespace Selvivik.Entities
{
    public class ValueSelectionPair<T> : SelvivikViewModelBase
    {
        private Boolean _isSelected;
        public Boolean IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }
        private T _content;
        public T Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                OnPropertyChanged(() => Content);
            }
        }
        /// <summary>
        /// Id raises no change notification, so a bound view keeps showing the id it first read.
        /// </summary>
        private String _id;
        public String Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        private TestPlan _tp_Details;
        public TestPlan Tp_Details
        {
            get
            {
                return _tp_Details;
            }
            set
            {
                _tp_Details = value;
                OnPropertyChanged(() => Tp_Details);
            }
        }
        /// <summary>
        /// Stored the name of model in the datagrid.
        /// </summary>
        private String _name;
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }
    }
}
