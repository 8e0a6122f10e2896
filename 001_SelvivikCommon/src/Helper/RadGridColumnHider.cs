using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Attached property that hides RadGridView columns by header text. Setting it on any other
    /// element does nothing.
    /// </summary>
    public class RadGridColumnHider
    {
        /// <summary>
        /// Column List attached property.
        /// </summary>
        public static readonly DependencyProperty ColumnListProperty = DependencyProperty.RegisterAttached("ColumnList", typeof(string), typeof(RadGridColumnHider), new PropertyMetadata(OnColumnListChanged));

        /// <summary>
        /// Gets the ColumnList property. This dependency property 
        /// holds the comma separated headers of the columns to hide.
        /// </summary>
        public static string GetColumnList(DependencyObject d)
        {
            return (string)d.GetValue(ColumnListProperty);
        }

        /// <summary>
        /// Sets the ColumnList property. This dependency property 
        /// holds the comma separated headers of the columns to hide.
        /// </summary>
        public static void SetColumnList(DependencyObject d, string value)
        {
            d.SetValue(ColumnListProperty, value);
        }

        /// <summary>
        /// Handles changes to the ColumnList property.
        /// </summary>
        private static void OnColumnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            try
            {
                if (d == null)
                {
                    return;
                }

                if (!(d is RadGridView))
                {
                    return;
                }
                RadGridView radGridView = (RadGridView)d;

                // This only hides columns. Clearing the list or removing a name never makes a
                // column visible again.
                if ((radGridView != null) && (e.NewValue != null))
                {
                    string colList = (string)e.NewValue;
                    // Names are comma separated, and spaces around each name are ignored, so "Id,
                    // Name" works.
                    string[] parts = colList.Split(',');
                    foreach (var part in parts)
                    {
                        int displayIndex = -1;
                        foreach (GridViewColumn column in radGridView.Columns)
                        {
                            // Headers are compared by their ToString text, trimmed and ignoring
                            // case, and only the first matching column is taken.
                            if (column.Header != null && (column.Header.ToString().ToUpper().Trim() == part.ToString().ToUpper().Trim()))
                            {
                                displayIndex = radGridView.Columns.IndexOf(column);
                                break;
                            }
                        }
                        // This runs only when the value changes, so it sees only the columns that
                        // exist at that moment.
                        if (displayIndex >= 0)
                            radGridView.Columns[displayIndex].IsVisible = false;
                    }
                }//if end
            }//try end
            catch (Exception) { throw; }
        }//function end
    }
}
