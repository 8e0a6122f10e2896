/*
 * Replaces TabControl's single content host with a Grid that holds one ContentPresenter per
 * selected tab, each tagged with its item. Template, item and selection changes all pass through
 * UpdateSelectedItem. That method makes a presenter the first time an item is selected and shows
 * only the presenter tagged with the current item. Presenters of removed items are taken out of
 * the grid.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Browser.Controls
{
    /// <summary>
    /// A tab control that keeps the content of every tab alive: each tab's content stays in its
    /// own presenter, which is hidden rather than dropped when another tab is selected, so a
    /// browser in a tab is not made again (and its page not reloaded) on every switch.
    /// </summary>
    public class NonReloadingTabControl : TabControl
    {
        /// <summary>
        /// This stays null when the template has no PART_SelectedContentHost. Every method then
        /// returns early.
        /// </summary>
        private Grid _itemsHolder;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ContentPresenter host = GetTemplateChild("PART_SelectedContentHost") as ContentPresenter;
            if (host != null)
            {
                _itemsHolder = new Grid();
                host.Content = _itemsHolder;
            }
            UpdateSelectedItem();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (_itemsHolder == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // After a reset every presenter is dropped, so each tab's content is made again
                // when it is next selected.
                _itemsHolder.Children.Clear();
            }
            else if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    ContentPresenter presenter = FindPresenter(item);
                    if (presenter != null)
                        _itemsHolder.Children.Remove(presenter);
                }
            }
            UpdateSelectedItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            if (_itemsHolder == null)
                return;
            object selected = SelectedItem;
            // A presenter is made only once per item, on its first selection; later selections
            // reuse it. Templates are copied only at that point, so later template changes do not
            // reach existing presenters.
            if (selected != null && FindPresenter(selected) == null)
            {
                TabItem tabItem = selected as TabItem;
                _itemsHolder.Children.Add(new ContentPresenter
                {
                    Tag = selected,
                    Content = tabItem != null ? tabItem.Content : selected,
                    ContentTemplate = ContentTemplate,
                    ContentTemplateSelector = ContentTemplateSelector,
                    ContentStringFormat = ContentStringFormat
                });
            }
            // The comparison is by reference. With no selection, every presenter is collapsed.
            foreach (ContentPresenter presenter in _itemsHolder.Children.OfType<ContentPresenter>())
                presenter.Visibility = presenter.Tag == selected ? Visibility.Visible : Visibility.Collapsed;
        }

        private ContentPresenter FindPresenter(object item)
        {
            return _itemsHolder.Children.OfType<ContentPresenter>().FirstOrDefault(p => p.Tag == item);
        }
    }
}
