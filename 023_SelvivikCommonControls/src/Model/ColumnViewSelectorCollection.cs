/*
 * Supplies an observable list of ColumnViewSelector items, with constructors and a bulk Add that
 * append items one by one in enumeration order. It also supplies a binding converter that turns
 * such a list into a visibility. The converter shows an element only while the bound list has at
 * least one item. An empty or null list yields Hidden, which keeps the element's layout space,
 * rather than Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Selvivik.CommonControls;
using Selvivik.Common.Helper;
using Selvivik.Lib;

namespace Selvivik.CommonControls.Model
{
    public class ColumnViewSelectorCollection : ObservableCollection<ColumnViewSelector>
    {
        public ColumnViewSelectorCollection() : base() { }

        /// <summary>
        /// Starts the list with the single given item.
        /// </summary>
        public ColumnViewSelectorCollection(ColumnViewSelector model) : base()
        {
            Add(model);
        }

        public ColumnViewSelectorCollection(IEnumerable<ColumnViewSelector> collection) : base()
        {
            foreach (ColumnViewSelector model in collection)
            {
                Add(model);
            }
        }
        public ColumnViewSelectorCollection(ColumnViewSelectorCollection collection) : base()
        {
            foreach (ColumnViewSelector model in collection)
            {
                Add(model);
            }
        }

        /// <summary>
        /// Adds to the existing items, and the list is not cleared first.
        /// </summary>
        public void Add(ColumnViewSelectorCollection collection)
        {
            foreach (ColumnViewSelector model in collection)
            {
                Add(model);
            }
        }
    }
    public class ColumnViewSelectorCollectionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool ispresent = false;

            // The cast throws if the bound value is not this collection type, and a null value
            // counts as an empty list.
            if (value != null && ((ColumnViewSelectorCollection)value).Count > 0)
            {
                ispresent = true;
            }

            return ispresent ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Returns null, so the converter gives no value back to the binding source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
