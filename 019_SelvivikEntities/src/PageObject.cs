/*
 * PageObject is a selectable, named bindable item whose Selected and Name setters raise change
 * notifications, and VizObject extends it with an index, type and URL as plain properties.
 */
using System;
using Telerik.Windows.Controls;

namespace Selvivik.Entities
{
    public class PageObject: ViewModelBase
    {
        private bool _selected;

        /// <summary>
        /// Virtual, so subclasses can override how selection is stored or notified.
        /// </summary>
        public virtual bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged(() => Selected);
            }
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }
    }
    public class VizObject: PageObject
    {

        public int Index { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }
    }
}
