/*
 * Extends the WPF ComboBox so that typing in its editable text box narrows the drop-down to items
 * whose Name contains the typed text. The filter predicate is attached to the default collection
 * view of whatever ItemsSource is set. The key handlers keep two strings in step: oldFilter
 * records the text before a key is handled, and currentFilter holds the text the predicate matches
 * against. Tab, Return and loss of focus clear the filter so the full list comes back, while
 * Escape restores the typed filter text. Items are treated as LabelModel objects in a
 * LabelModelCollection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Selvivik.Entities;
using System.Collections;
namespace Selvivik.CommonControls.Model
{ public class   FilterComboBox : ComboBox
       {
            #region Fields
            /// <summary>
            /// Text as it stood when the last key went down; OnKeyUp compares against it to tell
            /// whether the key changed the text.
            /// </summary>
            private string oldFilter = string.Empty;
            /// <summary>
            /// Text the predicate filters by; when empty, every item is shown.
            /// </summary>
            private string currentFilter = string.Empty;
            #endregion

            #region MinimumSearchLength

            public static readonly DependencyProperty MinimumSearchLengthProperty
                = DependencyProperty.Register("MinimumSearchLength", typeof(int), typeof(FilterComboBox), new UIPropertyMetadata(1));

            [Category("Filtered ComboBox"), Description("Length of the search string that triggers filtering."), DefaultValue(1)]
            public int MinimumSearchLength
            {
                get { return (int)GetValue(MinimumSearchLengthProperty); }
                set { SetValue(MinimumSearchLengthProperty, value); }
            }

            #endregion

            #region MaximumSearchLength

            /// <summary>
            /// Defaults to 1, the same as MinimumSearchLength; OnKeyUp cuts the typed text back to
            /// this many characters.
            /// </summary>
            public static readonly DependencyProperty MaximumSearchLengthProperty
                = DependencyProperty.Register("MaximumSearchLength", typeof(int), typeof(FilterComboBox), new UIPropertyMetadata(1));

            [Category("Filtered ComboBox"), Description("Length of the search string that triggers filtering."), DefaultValue(1)]
            public int MaximumSearchLength
            {
                get { return (int)GetValue(MaximumSearchLengthProperty); }
                set { SetValue(MaximumSearchLengthProperty, value); }
            }

            #endregion

            #region EditableTextBox

            public TextBox EditableTextBox
            {
                get
                {
                    // Looks up the template part on each access; before the template is applied,
                    // this returns null.
                    TextBox textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
                    return textBox;
                }
            }

            #endregion

            #region Overrides

            protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
            {
                if (newValue != null)
                {
                    // Default views are shared per collection, so the predicate added here runs in
                    // the same view that RefreshFilter later refreshes; the old source's view has
                    // it removed so that view stops filtering.
                    ICollectionView icv = CollectionViewSource.GetDefaultView(newValue);
                    icv.Filter += new Predicate<object>(FilterPredicate);
                }

                if (oldValue != null)
                {
                    ICollectionView icv = CollectionViewSource.GetDefaultView(oldValue);
                    icv.Filter -= new Predicate<object>(FilterPredicate);
                }

                base.OnItemsSourceChanged(oldValue, newValue);
            }

            protected override void OnPreviewKeyDown(KeyEventArgs e)
            {
                if (e.Key == Key.Tab || e.Key == Key.Return)
                {
                    IsDropDownOpen = false;
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape drops the selection and puts back the typed filter text.
                    IsDropDownOpen = false;
                    SelectedIndex = -1;
                    Text = currentFilter;
                }
                else
                {
                    if (e.Key == Key.Down)
                    {
                        IsDropDownOpen = true;
                    }

                    base.OnPreviewKeyDown(e);
                }

                // Recorded after the key is handled, so OnKeyUp can detect whether the text was
                // edited.
                oldFilter = Text;                
            }

            protected override void OnKeyUp(KeyEventArgs e)
            {
                // Arrow keys only move through the list and must not rebuild the filter.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    return;
                }
                if (e.Key == Key.Tab || e.Key == Key.Return)
                { 
                    ClearFilter();
                    return;
                }

                if (Text != oldFilter)
                {
                    // Empty text resets the filter; otherwise filtering starts only once
                    // MinimumSearchLength characters are typed. Example with MaximumSearchLength
                    // 5: typing "abcdef" cuts the text box back to "abcde".
                    if (Text.Length == 0 || Text.Length >= MinimumSearchLength)
                    {
                        // Restrict maximum search length
                        if (Text.Length >= MaximumSearchLength)
                        {
                            EditableTextBox.Text = EditableTextBox.Text.Substring(0, MaximumSearchLength);
                        }

                        // Refresh filter based on typed string
                        currentFilter = Text;
                        RefreshFilter();

                        IsDropDownOpen = true;

                        // Leave cursor at end
                        EditableTextBox.SelectionStart = Int32.MaxValue;
                    }
                }

                base.OnKeyUp(e);

                currentFilter = Text;
            }

            protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
            {
                ClearFilter();

                // Clearing Text with no selection and then restoring the index makes the box show
                // the selected item's text again instead of the typed filter; with no prior
                // selection, the box ends empty.
                int selectedIndex = SelectedIndex;
                SelectedIndex = -1;
                Text = string.Empty;
                SelectedIndex = selectedIndex;

                base.OnPreviewLostKeyboardFocus(e);
            }

            #endregion

            #region Private Helpers

            private void RefreshFilter()
            {
                if (ItemsSource != null)
                {
                    // Re-runs FilterPredicate over each item of the source's default view.
                    ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource as LabelModelCollection);
                    view.Refresh();
                }
            }

            private void ClearFilter()
            {
                currentFilter = string.Empty;
                RefreshFilter();
            }

        /// <summary>
        /// Matches items whose Name contains the current filter text, ignoring case. An empty
        /// filter shows every item, and null items are always hidden.
        /// </summary>
        private bool FilterPredicate(object value)
        {
            if (value == null)
                return false;

            if (currentFilter.Length == 0)
            {
                return true;
            }

            // Example: the filter "SAL" matches an item named "Total Sales", since both sides are
            // lowercased before Contains.
            return ((value as LabelModel).Name.ToString().ToLower().Contains(currentFilter.ToLower()));
        }
            #endregion
        }
}
