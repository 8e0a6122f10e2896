/*
 * Holds the current step of the security-model screens and switches it when a navigation request
 * arrives through a shared static event.
 */
using System;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;

namespace Selvivik.Controls.ViewModel
{
    public class SecurityModelContainerViewModel : ViewModelBase, IViewModel
    {

        #region [Backing fields]

        ProgressBarItem _SelectedItem;

        #endregion [Backing fields]

        #region [Properties]

        public ProgressBarItem SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                this._SelectedItem = value;
                // Raises PropertyChanged on every assignment, even when the same item is assigned
                // again.
                OnPropertyChanged(() => SelectedItem);
            }
        }

        #endregion [Properties]



        #region [Constructor]
        public SecurityModelContainerViewModel()
        {
            // Starts on the main list step. The static event subscription below keeps this
            // instance reachable until DisposeViewModel removes it.
            this.SelectedItem = new ProgressBarItem() { Text = "SecurityModel_Main" };
            Common.Events.EventsHandler.OnNavigate_SecurityModel += new EventHandler<CommonEventArgs>(EventsHandler_OnNavigate);

        }


        #endregion [Constructor]


        public void DisposeViewModel()
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in the constructor.
            Common.Events.EventsHandler.OnNavigate_SecurityModel -= new EventHandler<CommonEventArgs>(EventsHandler_OnNavigate);
        }

        public void OnViewModelLoaded()
        {
            // Only an empty Text resets to the main step; a null Text does not match this
            // comparison.
            if (SelectedItem.Text == "")
            {
                this.SelectedItem = new ProgressBarItem() { Text = "SecurityModel_Main" };
            }
        }

        /// <summary>
        /// This call back function get invoked when ever there is navigation is called using Navigate method.
        /// </summary>
        /// <param name="sender">The class where call has been initiated.</param>
        /// <param name="e">Event arguments.</param>
        void EventsHandler_OnNavigate(object sender, CommonEventArgs e)
        {
            // Each navigation builds a fresh step: Text comes from the event name and the event
            // data is stored under the parameter "SecurityModel_Object". Assigning it raises
            // PropertyChanged.
            ProgressBarItem progressBarItem = new ProgressBarItem();
            progressBarItem.Text = e.Name;
            progressBarItem.Parameters.SetParameterValue("SecurityModel_Object", e.Data);
            SelectedItem = progressBarItem;
        }

        public void RefreshModelLoaded()
        {
        }
    }
}
