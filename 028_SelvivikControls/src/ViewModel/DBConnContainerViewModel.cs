/*
 * Tracks which step the DB Connections page shows, starting at its main list. Each navigation
 * event replaces SelectedItem with a new step named by the event and carrying its data as the
 * "DB_ConnectionObject" parameter. DisposeViewModel unsubscribes from that event.
 */
using System;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// The DB Connections page: the step its container shows (the list, or the connection wizard
    /// a navigation names, with the connection as DB_ConnectionObject).
    /// </summary>
    public class DBConnContainerViewModel : ViewModelBase, IViewModel
    {
        ProgressBarItem _selectedItem;

        public ProgressBarItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        public DBConnContainerViewModel()
        {
            // Default step, shown until the first navigation event arrives.
            SelectedItem = new ProgressBarItem() { Text = "DB Connections_Main" };
            EventsHandler.OnNavigate_DBConnections += new EventHandler<CommonEventArgs>(EventsHandler_OnNavigate);
        }

        void EventsHandler_OnNavigate(object sender, CommonEventArgs e)
        {
            ProgressBarItem progressBarItem = new ProgressBarItem();
            progressBarItem.Text = e.Name;
            // e.Data is stored as it comes, null included, under the parameter name the shown step
            // reads.
            progressBarItem.Parameters.SetParameterValue("DB_ConnectionObject", e.Data);
            SelectedItem = progressBarItem;
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
            // Without this, navigation events would keep setting SelectedItem on a disposed view
            // model.
            EventsHandler.OnNavigate_DBConnections -= EventsHandler_OnNavigate;
        }
    }
}
