/*
 * Backs a view that lists RLS_PowerBI_Model security entries and lets the user refresh, add, edit
 * or delete them. The list lives in the shared TreeModelData singleton. Refresh, first load and
 * delete each ask it to reload through LoadSecurityPowerbi, then copy its
 * SecurityPowerbiCollection reference into this view model's bindable property. Add and edit
 * change no data here; they raise a navigation event named "SecurityModel_New" or
 * "SecurityModel_Edit" that carries a model for another screen to handle. An IsBusyModel drives
 * the busy indicator, and failures are logged rather than rethrown.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Selvivik.Controls.ViewModel
{
    public class SecurityModel_ViewModel : ViewModelBase, IViewModel
    {

        /// <summary>
        /// Holds the collection last copied from TreeModelData; the getter creates an empty one on
        /// first read so bindings never see null before the first load finishes.
        /// </summary>
        private RLS_PowerBI_ModelCollection _SecurityPowerbiCollection;
        
        /// <summary>
        /// Current_Parameters and CurrentStep are only stored and announced here; no method in this
        /// class assigns them.
        /// </summary>
        private ProgressBarItem _Current_Parameters;
        private ProgressBarItem _currentStep;
        private IsBusyModel _Is_busyModel;
        private DelegateCommand _RefreshBIConnectionCommand;
        private DelegateCommand _addNewSecurityModelCommand;
        private DelegateCommand _DeleteConnectionCommand;
        private DelegateCommand _EditConnectionCommand;

        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get
            {
                if (null == _SecurityPowerbiCollection)
                {
                    _SecurityPowerbiCollection = new RLS_PowerBI_ModelCollection();
                }
                return _SecurityPowerbiCollection;
            }
            set
            {
                _SecurityPowerbiCollection = value;
                OnPropertyChanged(() => SecurityPowerbiCollection);
            }
        }
        public ProgressBarItem Current_Parameters
        {
            get { return _Current_Parameters; }
            set
            {
                _Current_Parameters = value;
                OnPropertyChanged(() => Current_Parameters);
            }
        }
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        /// <summary>
        /// Created lazily like the collection; every action in this class turns the indicator on
        /// and off through this one instance.
        /// </summary>
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (null == _Is_busyModel)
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

        /// <summary>
        /// Returns the singleton on every read, so the loaders and this view model share the same
        /// data and keep no private copy.
        /// </summary>
        public TreeModelData TreeData
        {
            get
            {
                return TreeModelData.Instance;
            }
        }
        /// <summary>
        /// Each command is built once on first read and cached, so repeated binding reads get the
        /// same DelegateCommand, which passes the command parameter to its action.
        /// </summary>
        public DelegateCommand RefreshBIConnectionCommand
        {
            get
            {
                if (this._RefreshBIConnectionCommand == null)
                {
                    this._RefreshBIConnectionCommand = new DelegateCommand(this.RefreshBIConnectionAction);
                }
                return this._RefreshBIConnectionCommand;
            }
        }
        public DelegateCommand AddNewBISecurityModelCommand
        {
            get
            {
                if(this._addNewSecurityModelCommand == null)
                {
                    this._addNewSecurityModelCommand = new DelegateCommand(this.AddNewBISecurityModelAction);
                }
                return this._addNewSecurityModelCommand;
            }
        }
        public DelegateCommand DeleteConnectionCommand
        {
            get
            {
                if (this._DeleteConnectionCommand == null)
                {
                    this._DeleteConnectionCommand = new DelegateCommand(this.DeleteConnectionAction);
                }
                return this._DeleteConnectionCommand;
            }
        }
        public DelegateCommand EditConnectionCommand
        {
            get
            {
                if (this._EditConnectionCommand == null)
                {
                    this._EditConnectionCommand = new DelegateCommand(this.EditConnectionAction);
                }
                return this._EditConnectionCommand;
            }
        }

        /// <summary>
        /// Declared async void because it is a command handler; the catch keeps any load failure
        /// from escaping to the dispatcher.
        /// </summary>
        private async void RefreshBIConnectionAction(object obj)
        {
            try
            {
                // The busy indicator is queued on the dispatcher; the load is awaited before the
                // collection swap, which resumes on the command's UI context.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Refreshing Security");
                });

                await TreeData.LoadSecurityPowerbi();
                // The setter raises change notification unconditionally, so the view rebinds even
                // when TreeModelData hands back the same collection instance.
                SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The indicator is switched off in a separate dispatch from the finally block, so
                // it is cleared even when the load throws.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false, "Refreshing Connections");
                });
            }
        }

        /// <summary>
        /// The parameter is expected to be the selected row; null or any other type is ignored
        /// without a message.
        /// </summary>
        private void EditConnectionAction(object obj)
        {
            try
            {
                if (obj is RLS_PowerBI_Model)
                {
                    RLS_PowerBI_Model connection = obj as RLS_PowerBI_Model;
                    EventsHandler.RaiseOnNavigate_SecurityModel(this, new CommonEventArgs() { Name = "SecurityModel_Edit", Data = connection });

                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public void DeleteConnectionAction(object obj)
        {
            try
            {
                if (obj is RLS_PowerBI_Model)
                {
                    // The indicator goes on before the confirmation dialog appears; if the user
                    // cancels, the early return still passes through finally, which clears it.
                    Is_BusyModel.SetBusyIndicator(true, "Deleting Connection...");
                    RLS_PowerBI_Model deleteConnection = obj as RLS_PowerBI_Model;

                    // The prompt text is a message looked up by code, and the same text is then
                    // written to the debug log.
                    bool datasetconfirm =  RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV050").ToString());
                    if (!datasetconfirm)
                    {
                        return;
                    }

                   

                    // The row is removed in the database first, and the list is then reloaded
                    // through TreeModelData so the view drops the deleted entry.
                    DBManager.RemoveSecurity_RLS_PowerBI(deleteConnection);

                    Load_Security_Model();
                }
            }
            catch (Exception ex)
            {
                // Any failure from the lookup, the dialog or the removal shows an alert owned by
                // the main window and logs the exception, both queued on the dispatcher so the
                // dialog is created on the UI thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV338"),
                        Header = "Alert",
                        Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow
                    });
                    Logger4Net.WriteException(ex);
                });

            }
            finally
            {
                // Called with only the flag, unlike the other calls that also pass a status text.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// A fresh, unsaved model is sent so the target screen starts blank; nothing is added to
        /// the collection here.
        /// </summary>
        private void AddNewBISecurityModelAction(object obj)
        {
            RLS_PowerBI_Model connection = new RLS_PowerBI_Model();
            EventsHandler.RaiseOnNavigate_SecurityModel(this, new CommonEventArgs() { Name = "SecurityModel_New", Data = connection });
        }
        /// <summary>
        /// Copies the current shared collection without reloading, for cases where TreeModelData
        /// has already been refreshed elsewhere.
        /// </summary>
        public void RefreshModelLoaded()
        {
            SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
        }

        /// <summary>
        /// Entry point from the view's load lifecycle; it is async void, and Load_Security_Model
        /// catches its own exceptions, so none reach the caller.
        /// </summary>
        public async void OnViewModelLoaded()
        {
            await Load_Security_Model();
        }
        /// <summary>
        /// Same reload-then-copy sequence as the refresh command, but without touching the busy
        /// indicator.
        /// </summary>
        private async Task Load_Security_Model()
        {
            try
            {
                 await TreeData.LoadSecurityPowerbi();
                SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Left empty; this class subscribes to no events, so it has no handlers to detach.
        /// </summary>
        public void DisposeViewModel()
        {
        }
    }
}
