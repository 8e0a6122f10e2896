/*
 * Offers two connection pages, BI and DB, as a list of options and exposes the chosen option's
 * content through ContentCtrl for display. The constructor builds the options, selects the first
 * and subscribes to the static OnNavigate_Connections event. That event switches the selection by
 * name until DisposeViewModel unsubscribes. OnViewModelLoaded and RefreshModelLoaded do nothing,
 * so the selection changes only through the constructor, the event and callers setting
 * SelectedItem.
 */
using Selvivik.Common.Events;
using Selvivik.Controls.Model;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    public class ConnectionsViewModel : SelvivikViewModelBase, IViewModel
    {
        private IsBusyModel _Is_busyModel;
        /// <summary>
        /// Created on first read when nothing has been assigned; assigning raises a change
        /// notification, but the lazy creation on read does not.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {
                _Is_busyModel = value;
                
                OnPropertyChanged(() => Is_BusyModel);
            }
        }

        private AccountSettingsCollection accountSettings;

        public AccountSettingsCollection AccountSettings
        {
            get { return accountSettings; }
            set { accountSettings = value; 
                   OnPropertyChanged(() => AccountSettings);
            }
        }

        private AccountSettingsOptions _SelectedItem;

        public AccountSettingsOptions SelectedItem
        {
            get { return _SelectedItem; }
            set { _SelectedItem = value; 
                OnPropertyChanged(() => SelectedItem);
                // Every assignment, even of the same option, raises the notification and copies
                // that option's Content; assigning null fails at SelectedItem.Content, so callers
                // pass an option taken from AccountSettings.
                ContentCtrl =SelectedItem.Content;
            }
        }

        private ContentControl _contentCtrl;

        public ContentControl ContentCtrl
        {
            get { return _contentCtrl; }
            set { _contentCtrl = value;
                OnPropertyChanged(() => ContentCtrl);   
            }
        }

        public TreeModelData TreeData
        {
            get
            {
                return TreeModelData.Instance;
            }
        }
        

        public ConnectionsViewModel()
        {            
                buildSettingOptions();
                // The handler stays subscribed to this static event until DisposeViewModel
                // is called.
                EventsHandler.OnNavigate_Connections += EventsHandler_OnNavigate;
           
        }

        private void EventsHandler_OnNavigate(object sender, CommonEventArgs e)
        {
            // Passing through the other option first means observers see two different values,
            // ending on the DB option for "DB Connections" and on the BI option for any other
            // name.
            if (e.Name == "DB Connections")
            {
                SelectedItem = AccountSettings.FirstOrDefault();//for refreshing
                SelectedItem = AccountSettings.LastOrDefault();
            }
            else
            {
                SelectedItem = AccountSettings.LastOrDefault();//for refreshing
                SelectedItem = AccountSettings.FirstOrDefault();
            }
        }
        private void buildSettingOptions()
        {
            // Order matters: BI is added first and DB last, because this class and
            // Connections.SetCurrentStep choose options with FirstOrDefault and LastOrDefault.
            AccountSettingsCollection account = new AccountSettingsCollection();
            try
            {                
                account.Add(new AccountSettingsOptions { Icon = "BI Connections", Option = "BI Connections", Content = new BIConnContainerView()});                
                account.Add(new AccountSettingsOptions { Icon = "DB Connections", Option = "DB Connections", Content = new DBConnContainerView() });                
            }
            catch (Exception ex)
            {
               string message =ex.Message;
            }
            AccountSettings = account;
            SelectedItem = AccountSettings.FirstOrDefault();
        }
        public void DisposeViewModel()
        {
            EventsHandler.OnNavigate_Connections -= EventsHandler_OnNavigate;
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }
    }
}
