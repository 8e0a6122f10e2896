/*
 * Observable list of WPF controls, with constructors that copy items in order from a list or a
 * sequence, or wrap a single control.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Selvivik.Entities
{
    public class MenuItemCollection : ObservableCollection<Control>
    {
        public MenuItemCollection() : base() { }

        public MenuItemCollection(List<Control> list)
        {
            foreach (Control item in list)
            {
                this.Add(item);
            }
        }

        public MenuItemCollection(IEnumerable<Control> list)
        {
            foreach (Control item in list)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// A null control gives an empty collection rather than a null entry. The list and sequence
        /// constructors do not skip null items and throw if the source itself is null.
        /// </summary>
        public MenuItemCollection(Control item)
        {
            if (item != null)
            {
                this.Add(item);
            }
        }
    }
}
