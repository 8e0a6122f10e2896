/*
 * Holds the bindable state for editing a list of parameters: the parameter collection, the current
 * selection, the name, data type and value for a new parameter, and the BI connection and report
 * URL. Each setter stores its value and then raises a change notification so bound views refresh.
 * Collections, the new value and the commands are created on first read of their property and then
 * reused. The select command finds a parameter by name. The delete command refuses system
 * parameters, asks for confirmation, removes the item and closes the gap left in the order
 * numbers.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using static Selvivik.Common.DelegateFactory;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.CommonControls.Model;
using FontAwesome.WPF;
using FuzzySharp;
using Korzh.EasyQuery.ModelEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        private DesignViewMode _designMode;
        public DesignViewMode DesignMode
        {
            get
            {
                return _designMode;
            }
            set
            {
                _designMode = value;
                base.OnPropertyChanged(() => DesignMode);
            }
        }
        private bool _readOnly;
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
                base.OnPropertyChanged(() => ReadOnly);
            }
        }



        #region

        private ObservableCollection<TableauParameter> _parametersCollection = null;
        public ObservableCollection<TableauParameter> ParametersCollection
        {
            get
            {
                // A null backing field is replaced by a new empty collection on read, so the
                // getter never returns null. After the setter assigns null, the next read quietly
                // creates a fresh collection and raises no notification.
                if (_parametersCollection == null)
                {
                    _parametersCollection = new ObservableCollection<TableauParameter>();
                }
                return _parametersCollection;

            }
            set
            {
                _parametersCollection = value;
                base.OnPropertyChanged(() => ParametersCollection);
            }
        }

        private TableauParameter _selectedParameter;
        public TableauParameter SelectedParameter
        {
            get
            {
                // When nothing is selected, the first parameter becomes the selection. If the
                // collection is empty this stays null and is tried again on the next read. Setting
                // null therefore does not last: the next read selects the first item again.
                if (_selectedParameter == null)
                {
                    _selectedParameter = ParametersCollection.FirstOrDefault();
                }
                return _selectedParameter;
            }
            set
            {
                _selectedParameter = value;
                base.OnPropertyChanged(() => SelectedParameter);
            }
        }

        private string _parameterName;
        public string ParameterName
        {
            get
            {
                // Null is turned into an empty string, so bindings and string checks on the name
                // never see null.
                if (string.IsNullOrEmpty(_parameterName))
                {
                    _parameterName = string.Empty;
                }
                return _parameterName;
            }
            set
            {
                _parameterName = value;
                base.OnPropertyChanged(() => ParameterName);
            }
        }

        private DataValue _newParameterValue = null;
        public DataValue NewParameterValue
        {
            get
            {
                // Created on demand so the value editor always has an object to bind to.
                if (_newParameterValue == null)
                {
                    _newParameterValue = new DataValue();
                }
                return _newParameterValue;
            }
            set
            {
                _newParameterValue = value;
                base.OnPropertyChanged(() => NewParameterValue);
            }
        }

        private ObservableCollection<string> _dataTypes;
        public ObservableCollection<string> DataTypes
        {
            get
            {
                if (_dataTypes == null)
                {
                    _dataTypes = new ObservableCollection<string>();
                }
                return _dataTypes;
            }
            set
            {
                _dataTypes = value;
                base.OnPropertyChanged(() => DataTypes);
            }
        }
        private string _selectedDataType;
        public string SelectedDataType
        {
            get
            {
                // Null is turned into an empty string, as for ParameterName.
                if (string.IsNullOrEmpty(_selectedDataType))
                {
                    _selectedDataType = string.Empty;
                }
                return _selectedDataType;
            }
            set
            {
                _selectedDataType = value;
                // Changing the type throws away any value entered for the previous type. The
                // NewParameterValue setter raises its own notification before the SelectedDataType
                // notification below.
                NewParameterValue = new DataValue();
                base.OnPropertyChanged(() => SelectedDataType);
            }
        }

        private ObservableCollection<string> _booleanValues;
        public ObservableCollection<string> BooleanValues
        {
            get
            {
                if (_booleanValues == null)
                {
                    // Boolean choices are kept as the strings "true" and "false", in that order,
                    // for a selection list rather than a checkbox.
                    _booleanValues = new ObservableCollection<string>(new string[] { "true", "false" }.ToList());
                }
                return _booleanValues;
            }
            set
            {
                _booleanValues = value;
                base.OnPropertyChanged(() => BooleanValues);
            }
        }


        #endregion

        BIModel _bIConnection;
        public BIModel BIConnection
        {
            get
            {
                return _bIConnection;
            }
            set
            {
                _bIConnection = value;
                base.OnPropertyChanged(() => BIConnection);
            }
        }

        string _reportUrl;
        public string ReportUrl
        {
            get
            {
                return _reportUrl;
            }
            set
            {
                _reportUrl = value;
                base.OnPropertyChanged(() => ReportUrl);
            }
        }

        private DelegateCommand<object> _selectedParameterCommand;
        public DelegateCommand<object> selectedParameterCommand
        {
            get
            {
                if (_selectedParameterCommand == null)
                {
                    // Built once and cached, so every binding shares the same command instance.
                    _selectedParameterCommand = new DelegateCommand<object>(selectedParameterAction);
                }
                return _selectedParameterCommand;
            }
        }

        private void selectedParameterAction(object obj)
        {
            try
            {
                // Only a non-empty text argument and a non-empty collection lead to a lookup.
                // Otherwise the current selection is left as it is.
                if (obj != null && !string.IsNullOrEmpty(obj.ToString()) && ParametersCollection != null && ParametersCollection.Count > 0)
                {
                    // Parameters are matched by exact, case-sensitive name against obj.ToString().
                    // If no name matches, null is stored, and the SelectedParameter getter then
                    // falls back to the first item on its next read. For example, "Region" with no
                    // parameter of that name ends up selecting the first parameter.
                    SelectedParameter = ParametersCollection.Where(r => r.Name == obj.ToString()).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed selection does not reach the
                // UI as an error.
                Logger4Net.WriteException(ex);
            }
        }

        private DelegateCommand<object> _addNewParameterCommand = null;
        public DelegateCommand<object> AddNewParameterCommand
        {
            get
            {
                if (_addNewParameterCommand == null)
                {
                    _addNewParameterCommand = new DelegateCommand<object>(AddNewParameterAction);
                }
                return _addNewParameterCommand;
            }
        }

        private DelegateCommand<object> _deleteParameterCommand = null;
        public DelegateCommand<object> DeleteParameterCommand
        {
            get
            {
                if(_deleteParameterCommand==null)
                {
                    _deleteParameterCommand = new DelegateCommand<object>(DeleteParameterAction);
                }
                return _deleteParameterCommand;
            }
        }

        private void DeleteParameterAction(object obj)
        {

            if (obj!=null)
            {
                 var param = obj as TableauParameter;
                // System parameters cannot be deleted. The alert is sent through the application
                // dispatcher so it runs on the UI thread, is owned by the main window, and wraps
                // its text at 350 pixels. The return skips the confirmation prompt completely.
                if (param.IsSystemParam)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                           RadWindow.Alert(new DialogParameters
                           {
                               Content = new TextBlock
                               {
                                   MaxWidth = 350,
                                   TextWrapping = TextWrapping.Wrap,
                                   Text = "parameter is mandatory and cannot be deleted."
                                      .ToString()
                               },
                               Header = "Alert",
                               Owner = Application.Current.MainWindow
                           }));
                    return;
                }
              
                // The user must confirm. Only a result equal to true goes on to delete; any other
                // answer leaves the collection unchanged.
                var result= RadWindowConfirmation.Confirm("Are you sure you want to delete this parameter ?");
                if (result == true)
                {
                    var removed = obj as TableauParameter;
                    
                    ParametersCollection.Remove(removed);                   
                    // The order number is read from the removed object after it has left the
                    // collection, so only the remaining items are renumbered.
                    var od_num=removed.Order_Number;
                    // Each remaining item after the removed position moves up one place, so order
                    // numbers stay contiguous. For example, with orders 1, 2, 3, 4 and the item
                    // with order 2 deleted, the items with 3 and 4 become 2 and 3.
                    var list = ParametersCollection.Where(r => r.Order_Number>od_num).ToList();
                    list.ForEach(f => { f.Order_Number= f.Order_Number - 1; }) ;
                    
                }

            }


        }
        private DelegateCommand _importParametersCommand = null;

        private DelegateCommand _getParametersCommand = null;
        public DelegateCommand GetParametersCommand
        {
            get
            {
                if (_getParametersCommand == null)
                {
                    // A parameterless command, created and cached on first read like the generic
                    // commands above.
                    _getParametersCommand = new DelegateCommand(GetParametersAction);
                }
                return _getParametersCommand;
            }
        }

        private DelegateCommand _exportParametersCommand = null;

        private ParametersJob _currentJob;

        private ProgressBarItem _currentStep;

        private string _message;

        private IsBusyModel _busyModel=null;

        private DelegateCommand<object> _applyParametersCommand = null;
        private DelegateCommand<object> _assertParametersCommand = null;

       

        Action GetBrowserInstance=null;

        /// <summary>
        /// The save, cancel and show-browser commands use Telerik's DelegateCommand type, unlike
        /// the other commands, which use the Selvivik command types.
        /// </summary>
        private Telerik.Windows.Controls.DelegateCommand _saveCommand;

        private Telerik.Windows.Controls.DelegateCommand _cancelCommand;

        public PostMessageDelegate PostCallBack;

        private object _browserControl;

        private Telerik.Windows.Controls.DelegateCommand _showBrowserCommand;

        private DelegateCommand<object> _moveFilterUpCommand;

        private DelegateCommand<object> _moveFilterDownCommand;
    }
}
