/*
 * Drives a multi-step wizard that sets up a BI connection. It builds a list of numbered steps for
 * each BI software type and moves between them by step Id. It also edits an ordered table of
 * Selenium script rows. Each command is created on first use and calls a private action. Each
 * script action copies BIConnection.Selenium_Scripts_DataView into a new DataTable, changes the
 * copy, and assigns a fresh view back. Moving into the SSO/Web step checks BIConnection and may
 * ask the user to confirm, then loads templates and runs the setup for the connection type.
 * Is_BusyModel is shared state: while it reports busy, Next and Back only show an alert.
 */
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.CommonControls;
using Selvivik.Controls.Converter;
using Selvivik.Controls.Util;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Korzh.EasyQuery.ModelEditor;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DataColumn = System.Data.DataColumn;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Environment = System.Environment;
using IViewModel = Selvivik.Entities.IViewModel;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Path = System.IO.Path;
using ProgressBarItem = Selvivik.Entities.ProgressBarItem;
using UserControl = System.Windows.Controls.UserControl;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New : Telerik.Windows.Controls.ViewModelBase,IViewModel
    {
        /// <summary>
        /// Each command property in this class creates its command on first read and returns that
        /// same instance afterwards, so every binding to it shares one command object.
        /// </summary>
        private DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseCommandAction);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Win32 SetParent: makes hWndNewParent the parent window of hWndChild and returns the
        /// previous parent's handle, or zero when the call fails.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        private DelegateCommand _testPlanCommand;
        public DelegateCommand TestPlanCommand
        {
            get
            {
                if (_testPlanCommand == null)
                {
                    _testPlanCommand = new DelegateCommand(TestPlanStepAction);
                }
                return _testPlanCommand;
            }
        }

        /// <summary>
        /// The four script commands below pass their command parameter to actions that cast it to
        /// DataRowView. A null parameter does nothing, and any other type throws inside the
        /// action's try and is only logged.
        /// </summary>
        private Microsoft.Practices.Prism.Commands.DelegateCommand<object> _MoveUpScriptCommand;
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> MoveUpScriptCommand
        {
            get
            {
                if (_MoveUpScriptCommand == null)
                {
                    _MoveUpScriptCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(MoveUpScriptAction);
                }
                return _MoveUpScriptCommand;
            }
        }

        private Microsoft.Practices.Prism.Commands.DelegateCommand<object> _MoveDownScriptCommand;
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> MoveDownScriptCommand
        {
            get
            {
                if (_MoveDownScriptCommand == null)
                {
                    _MoveDownScriptCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(MoveDownScriptAction);
                }
                return _MoveDownScriptCommand;
            }
        }
        private Microsoft.Practices.Prism.Commands.DelegateCommand<object> _AddNewScriptCommand;
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> AddNewScriptCommand
        {
            get
            {
                if (_AddNewScriptCommand == null)
                {
                    _AddNewScriptCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(AddNewScriptAction);
                }
                return _AddNewScriptCommand;
            }
        }
        private Microsoft.Practices.Prism.Commands.DelegateCommand<object> _DeleteScriptCommand;
        public Microsoft.Practices.Prism.Commands.DelegateCommand<object> DeleteScriptCommand
        {
            get
            {
                if (_DeleteScriptCommand == null)
                {
                    _DeleteScriptCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(DeleteScriptAction);
                }
                return _DeleteScriptCommand;
            }
        }

        /// <summary>
        /// Moves a script row one place earlier. The position is read from the view's underlying
        /// table, while the edit is made on a copy, so the two agree when the view's row order
        /// matches its table's order. Example with rows A, B, C: moving C gives oldIndex 2 and
        /// index 1, so the result is A, C, B.
        /// </summary>
        private void MoveUpScriptAction(object obj)
        {
            try
            {
                DataRowView row = (DataRowView)obj;
                if (row != null)
                {
                    DataView seleniumScriptsView = BIConnection.Selenium_Scripts_DataView;
                    if (seleniumScriptsView != null)
                    {
                        // ToTable copies the view's rows into a new table, so the steps below
                        // never edit the table BIConnection currently holds.
                        DataTable workDT = seleniumScriptsView.ToTable();
                                                                      
                        int oldIndex = seleniumScriptsView.Table.Rows.IndexOf(row.Row);
                        int newIndex = oldIndex - 1;
                                                                  
                        // A new row with the same values stands in for the moved row, because a
                        // DataRow cannot be re-inserted into the table it came from.
                        DataRow newRow = workDT.NewRow();
                        newRow.ItemArray = row.Row.ItemArray;
                        int index = newIndex < 0 ? 0 : newIndex;
                        // The index is newIndex unless it passes the last row, in which case it is
                        // the row count taken before the removal below.
                        index = newIndex > workDT.Rows.Count - 1 ? workDT.Rows.Count : newIndex;
                        workDT.Rows.RemoveAt(oldIndex);
                        // Moving the first row up gives newIndex -1, which reaches this clamp, so
                        // the row goes back to position 0 and the order does not change.
                        if (index < 0)
                        {
                            index = 0;
                        }
                        workDT.Rows.InsertAt(newRow, index);

                        // Assigning a new view is the only way the change reaches BIConnection;
                        // workDT is a copy, so without this line the list stays as it was.
                        BIConnection.Selenium_Scripts_DataView = workDT.AsDataView();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Works like MoveUpScriptAction but with newIndex = oldIndex + 1. Moving the last of three
        /// rows gives newIndex 3, above the last index 2, so index is 3. After the removal two rows
        /// remain, and InsertAt with a position past the end appends, so the row stays last.
        /// </summary>
        private void MoveDownScriptAction(object obj)
        {
            try
            {
                DataRowView row = (DataRowView)obj;
                if (row != null)
                {
                    DataView seleniumScriptsView = BIConnection.Selenium_Scripts_DataView;
                    if (seleniumScriptsView != null)
                    {
                        DataTable workDT = seleniumScriptsView.ToTable();
                                                
                        int oldIndex = seleniumScriptsView.Table.Rows.IndexOf(row.Row);
                        int newIndex = oldIndex + 1;
                                                
                        DataRow newRow = workDT.NewRow();
                        newRow.ItemArray = row.Row.ItemArray;
                        int index = newIndex < 0 ? 0 : newIndex;
                        index = newIndex > workDT.Rows.Count - 1 ? workDT.Rows.Count : newIndex;
                        workDT.Rows.RemoveAt(oldIndex);
                        if (index < 0)
                        {
                            index = 0;
                        }
                        workDT.Rows.InsertAt(newRow, index);

                        BIConnection.Selenium_Scripts_DataView = workDT.AsDataView();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Removes the given script row from a copy of the table and sets the copy back as a new
        /// view. When the copy holds one row or fewer, a blank row is inserted at position 0 after
        /// the removal, so deleting the only script leaves one empty row rather than an empty
        /// table. If the row is not found, IndexOf gives -1, RemoveAt throws, and the exception is
        /// logged.
        /// </summary>
        private void DeleteScriptAction(object obj)
        {
            try
            {
                DataRowView row = (DataRowView)obj;
                if (row != null)
                {
                    DataView seleniumScriptsView = BIConnection.Selenium_Scripts_DataView;
                    if (seleniumScriptsView != null)
                    {
                        DataTable workDT = seleniumScriptsView.ToTable();                  
                        int oldIndex = seleniumScriptsView.Table.Rows.IndexOf(row.Row);
                        if (workDT.Rows.Count <= 1)
                        {
                            workDT.Rows.RemoveAt(oldIndex);
                            DataRow newRow = workDT.NewRow();
                            workDT.Rows.InsertAt(newRow, 0);
                        }
                        else
                        {
                            workDT.Rows.RemoveAt(oldIndex);
                        }
                        BIConnection.Selenium_Scripts_DataView = workDT.AsDataView();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Inserts a blank row directly after the given row in a copy and sets the copy back. With
        /// rows A, B, C and B given, oldIndex is 1 and the blank row lands at 2, giving A, B,
        /// blank, C. For the last row, newIndex equals the row count and the blank row is appended.
        /// </summary>
        private void AddNewScriptAction(object obj)
        {
            try
            {
                DataRowView row = (DataRowView)obj;
                if (row != null)
                {
                    DataView seleniumScriptsView = BIConnection.Selenium_Scripts_DataView;
                    if (seleniumScriptsView != null)
                    {
                        DataTable workDT = seleniumScriptsView.ToTable();
                        int oldIndex = seleniumScriptsView.Table.Rows.IndexOf(row.Row);
                        int newIndex = oldIndex + 1;
                        DataRow newRow = workDT.NewRow();
                        workDT.Rows.InsertAt(newRow, newIndex);

                        BIConnection.Selenium_Scripts_DataView = workDT.AsDataView();
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void TestPlanStepAction(object obj)
        {
        }


        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new DelegateCommand(BackStepAction);
                }
                return _backCommand;
            }
        }
        private DelegateCommand _nextCommand;
        public DelegateCommand NextCommand
        {
            get
            {
                if (_nextCommand == null)
                {
                    _nextCommand = new DelegateCommand(NextStepAction);
                }
                return _nextCommand;
            }
        }

        private DelegateCommand _detectApiVersionCommand;
        public DelegateCommand DetectApiVersionCommand
        {
            get
            {
                if (_detectApiVersionCommand == null)
                {
                    _detectApiVersionCommand = new DelegateCommand(getSupportedAPIVersion);
                }
                return _detectApiVersionCommand;
            }
        }

        /// <summary>
        /// Advances to the step whose Id is one more than the current step's. Steps are found by Id
        /// rather than by list position, so a gap in the Ids leaves the wizard where it is. Every
        /// path after the busy indicator is turned on turns it off again: the SSO/Web branch does
        /// so before its dialog, and the end of the method covers success, no next step and logged
        /// exceptions.
        /// </summary>
        private void NextStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Entry:");
            try
            {
                // While Is_BusyModel reports busy, the user is told to wait and nothing else
                // happens; the indicator is left as it is.
                if (Is_BusyModel.IsBusy)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Connection is processing. please wait for completion.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Navigating...");

                var item = WizardSteps.Where(s => s.Id == CurrentStep.Id + 1).FirstOrDefault();
                if (item != null)
                {
                    // The preparation below runs only when moving into the SSO/Web step; every
                    // other step just becomes CurrentStep.
                    if (item.Text == "SSO/Web")
                    {
                        bool cancel_opp = false;
                        bool result = Validate(BIConnection);

                        Is_BusyModel.SetBusyIndicator(false);
                        if (!result)
                        {
                            DialogParameters dialogParameters = new DialogParameters { Owner = Application.Current.MainWindow, DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner };
                            dialogParameters.Content = "Some values are missing." +
                                                       "Do you still want to navigate to SSO/Web Page?";
                            // Closing the dialog any way other than an explicit yes (a null or
                            // false result) marks the move as cancelled.
                            dialogParameters.Closed += (object s, WindowClosedEventArgs args) =>
                            {
                                if ((args.DialogResult == null) || (args.DialogResult != null && args.DialogResult.Value == false))
                                {
                                    cancel_opp = true;
                                }
                            };
                            RadWindow.Confirm(dialogParameters);
                        }

                        // cancel_opp is read once Confirm returns, so the move is stopped only if
                        // the Closed handler has already run by this point.
                        if (cancel_opp)
                        {
                            return;
                        }

                        // An empty Additional_url starts as a copy of Url; a value already set is
                        // kept.
                        if (string.IsNullOrEmpty(BIConnection.Additional_url))
                        {
                            BIConnection.Additional_url = BIConnection.Url;
                        }
                        // The property is given its own backing value, which sends the current
                        // connection type through the setter again. After that, the browser URL
                        // and the selected browser are announced as changed.
                        SelectedConnectionType = _selectedConnectionType;
                        OnPropertyChanged(() => BIConnection.Additional_url);
                        OnPropertyChanged(() => BIConnection.SelectedBrowser);

                        // Templates are reloaded before the type-specific setup; only
                        // Selenium_Generic and ActiveDirectory have such setup here.
                        LoadSeleniumTemplates();

                        if (SelectedConnectionType == BIConnectionType.Selenium_Generic)
                        {
                            OnSeleniumSelected();
                        }
                        else if (SelectedConnectionType == BIConnectionType.ActiveDirectory)
                        {
                            OnActiveDirectorySelected();
                        }
                    }
                    // The step changes only after the SSO/Web preparation has finished without an
                    // exception; an exception skips this line and keeps the current step.
                    CurrentStep = item;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            Is_BusyModel.SetBusyIndicator(false);
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Exit:");
        }

        /// <summary>
        /// Goes to the step whose Id is one less. It uses the same busy guard as NextStepAction but
        /// never turns the indicator on. When that Id is absent, nothing changes.
        /// </summary>
        private void BackStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Entry:");
            if (Is_BusyModel.IsBusy)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Connection is processing. please wait for completion.",
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            var item = WizardSteps.Where(s => s.Id == CurrentStep.Id - 1).FirstOrDefault();
            if (item != null)
            {
                CurrentStep = item;
            }
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Exit:");
        }

        /// <summary>
        /// Jumps back two Ids. For COGNOS without Selenium access the steps are Ids 1 and 3, so
        /// from Usage Tracking (Id 3) BackStepAction finds no Id 2, while this method reaches
        /// Credentials (Id 1).
        /// </summary>
        public void BackStepAction_TwoSteps(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Entry:");
            if (Is_BusyModel.IsBusy)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Connection is processing. please wait for completion.",
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            var item = WizardSteps.Where(s => s.Id == CurrentStep.Id - 2).FirstOrDefault();
            if (item != null)
            {
                CurrentStep = item;
            }
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Event Exit:");
        }

        private DelegateCommand _testApiCommand;
        public DelegateCommand TestApiCommand
        {
            get
            {
                if (_testApiCommand == null)
                {
                    _testApiCommand = new DelegateCommand(Test_BiConnectionAction);
                }
                return _testApiCommand;
            }
        }

        private BIModel _parentBIConnection;
        private DelegateCommand _testDBConnectionCommand;
        private int _radwizard_selectedpageindex;
        private DelegateCommand _saveDBConnectionCommand;
        private DelegateCommand _browseSeleniumTemplateCommand;
        private DelegateCommand _HelpSeleniumScriptCommand;
        private DelegateCommand _deleteTemplateCommand;

        public DelegateCommand TestDBConnectionCommand
        {
            get
            {
                if (_testDBConnectionCommand == null)
                {
                    _testDBConnectionCommand = new DelegateCommand(TestDBConnectionAction);
                }
                return _testDBConnectionCommand;
            }
        }

        public DelegateCommand SaveDBConnectionCommand
        {
            get
            {
                if (_saveDBConnectionCommand == null)
                {
                    _saveDBConnectionCommand = new DelegateCommand(SaveDBConnectionAction);
                }
                return _saveDBConnectionCommand;
            }
        }

        public DelegateCommand BrowseSeleniumTemplateCommand
        {
            get
            {
                if (_browseSeleniumTemplateCommand == null)
                {
                    _browseSeleniumTemplateCommand = new DelegateCommand(BrowseSeleniumScriptAction);
                }
                return _browseSeleniumTemplateCommand;
            }
        }
        public DelegateCommand HelpSeleniumScriptCommand
        {
            get
            {
                if (_HelpSeleniumScriptCommand == null)
                {
                    _HelpSeleniumScriptCommand = new DelegateCommand(HelpSeleniumScriptAction);
                }
                return _HelpSeleniumScriptCommand;
            }
        }

        private void HelpSeleniumScriptAction(object obj)
        {
            
        }

        public DelegateCommand DeleteTemplateCommand
        {
            get
            {
                if (_deleteTemplateCommand == null)
                {
                    _deleteTemplateCommand = new DelegateCommand(DeleteTemplateAction);
                }
                return _deleteTemplateCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation and deletes the template only on an explicit yes with a non-null
        /// parameter. The parameter must be a KeyValuePair&lt;string, string&gt;: its Value is the
        /// file path and its Key is the SeleniumTemplatesList entry. The file is deleted first,
        /// then the entry, and then LoadSeleniumTemplates rebuilds the list.
        /// </summary>
        private void DeleteTemplateAction(object obj)
        {
            try
            {
                DialogParameters dialogParameters = new DialogParameters();
                dialogParameters.Owner = Application.Current.MainWindow;
                dialogParameters.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                dialogParameters.Content = "Selected Template will be removed from the collection permanently, Do you want to proceed ?";
                dialogParameters.Closed += ((object s, WindowClosedEventArgs args) =>
                {
                    if (args.DialogResult == true)
                    {
                        if (obj != null)
                        {
                            KeyValuePair<string, string> item = (KeyValuePair<string, string>)obj;
                            // File.Delete does not throw when the file does not exist, so the
                            // dictionary entry is still removed in that case.
                            File.Delete(item.Value);
                            SeleniumTemplatesList.Remove(item.Key);
                            LoadSeleniumTemplates();
                        }
                    }
                });
                RadWindow.Confirm(dialogParameters);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private DelegateCommand _loadSelectedTemplateCommand;
        private WebBrowser _helpControl;
        private Dictionary<string, string> _seleniumTemplatesList;
        private KeyValuePair<string, string> _selectedTemplate;

        public DelegateCommand LoadSelectedTemplateCommand
        {
            get
            {
                if (_loadSelectedTemplateCommand == null)
                {
                    _loadSelectedTemplateCommand = new DelegateCommand(LoadSelectedTemplateAction);
                }
                return _loadSelectedTemplateCommand;
            }
        }
        /// <summary>
        /// Creates a WebBrowser on first read when none has been set. The setter can replace it and
        /// raises change notification so that bound views pick up the new control.
        /// </summary>
        public WebBrowser HelpControl
        {
            get
            {
                if (_helpControl == null)
                {
                    _helpControl = new WebBrowser();
                }
                return _helpControl;
            }
            set
            {
                _helpControl = value;
                this.OnPropertyChanged(() => HelpControl);
            }
        }

        private DelegateCommand _HelpClickCommand;
        private List<string> _sqldatabases;
        private DelegateCommand _Retrieve_ClickCommand;
        private DelegateCommand _RetrieveDSN_ClickCommand;
        private string _DSN;
        private List<string> _dsndatabases;
        private ProgressBarItem _Current_Parameters;
        private Repository _repository;
        private string _displayText;
        private string _displayDBText;
        private AccessGroupsModelCollection _groupsCollection;

        private async void LoadHelpContent()
        {
        }

        /// <summary>
        /// Rebuilds WizardSteps for BIConnection's software type and selects the first step.
        /// Selenium access decides whether an SSO/Web step with Id 2 is added. Without it, the
        /// Credentials step gets Progress 100 and a collapsed Next, and the SSO template is hidden.
        /// Every branch adds Credentials with Id 1 first, so CurrentStep starts there.
        /// </summary>
        private void LoadWizardSteps()
        {
            // Visibilities are reset to their defaults before the switch, so a rebuild for another
            // type does not keep values set for an earlier one.
            WizardSteps.Clear();
            Sso_template_Visibility = Visibility.Visible;
            UsageTrackingVisibility = Visibility.Collapsed;
            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");

            bool SEL_ACCESS = HasSeleniumAccess(BIConnection.BI_Type.softwareType);
            // Here IsNew is only set to false, for a positive Id; any other Id leaves it as it is.
            if (BIConnection.Id > 0)
            {

                IsNew = false;
            }
            // PowerBI_Save_Visibility is collapsed for every type and made visible again only by
            // the POWER_BI branch without Selenium access.
            PowerBI_Save_Visibility = Visibility.Collapsed;
            switch (BIConnection.BI_Type.softwareType)
            {
                // COGNOS always gets a Usage Tracking step with Id 3, with or without the SSO/Web
                // step. With Selenium access the progress values are 33, 66 and 100; without it
                // both steps show 100. UsageTrackingVisibility becomes Visible only for a
                // connection that is not new.
                case BISoftware.COGNOS:
                    {
                        if (SEL_ACCESS)
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Visible, Progress = 33 });
                            WizardSteps.Add(new ProgressBarItem { Id = 2, Text = "SSO/Web", Command = TestPlanCommand, Control = new BISingleSignOnView { DataContext = this }, Back = Visibility.Visible, Next = Visibility.Visible, Progress = 66 });
                        }
                        else
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Collapsed, Progress = 100 });
                            Sso_template_Visibility = Visibility.Collapsed;
                        }
                        WizardSteps.Add(new ProgressBarItem { Id = 3, Text = "Usage Tracking", Command = TestPlanCommand, Control = new BIUsageTrackingView { DataContext = this }, Back = Visibility.Visible, Next = Visibility.Collapsed, Progress = 100 });
                        if (IsNew == false)
                        {
                            UsageTrackingVisibility = Visibility.Visible;
                        }
                        break;
                    }
                // POWER_BI has no Usage Tracking step. With Selenium access it gets Credentials
                // (33) and SSO/Web (66); without it, only Credentials, and PowerBI_Save_Visibility
                // becomes Visible.
                case BISoftware.POWER_BI:
                    {
                        if (SEL_ACCESS)
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Visible, Progress = 33 });
                            WizardSteps.Add(new ProgressBarItem { Id = 2, Text = "SSO/Web", Command = TestPlanCommand, Control = new BISingleSignOnView { DataContext = this }, Back = Visibility.Visible, Next = Visibility.Visible, Progress = 66 });
                        }
                        else
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Collapsed, Progress = 100 });
                            Sso_template_Visibility = Visibility.Collapsed;
                            PowerBI_Save_Visibility = Visibility.Visible;
                        }
                        break;
                    }
                // Every other software type gets Credentials at 50 and SSO/Web at 100 with
                // Selenium access, or Credentials alone at 100 without it.
                default:
                    {
                        if (SEL_ACCESS)
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Visible, Progress = 50 });
                            WizardSteps.Add(new ProgressBarItem { Id = 2, Text = "SSO/Web", Command = TestPlanCommand, Control = new BISingleSignOnView(), Back = Visibility.Visible, Next = Visibility.Collapsed, Progress = 100 });
                        }
                        else
                        {
                            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Credentials", Command = TestPlanCommand, Control = GetCredentialsControl(), Back = Visibility.Collapsed, Next = Visibility.Collapsed, Progress = 100 });
                            Sso_template_Visibility = Visibility.Collapsed;
                        }
                        break;
                    }
            }
            // Each branch of the switch adds at least the Id 1 step, so this selects Credentials
            // as the starting step.
            var first = WizardSteps.FirstOrDefault();
            CurrentStep = first;

            Logger4Net.Write(LogLevel.Debug, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
        }

        private BIModel _bIConnection;
        private DelegateCommand _retrieveCognosNameSpacesCommand;
        private DelegateCommand _retrieveMSSqlDatabasesCommand;

        private DelegateCommand _browseFirebirdDBFileCommand;
        private DelegateCommand _saveConnectionCommand;
        private List<BIConnectionType> _connectionTypes;
        private Dictionary<string, BIConnectionType> _connectionsTypeList;
        private DBModel _selected_DBConnection;
        private Selvivik.Common.Command.DelegateCommand _addDBConnectionCommand;
        private bool _isSSODirty;
        private bool _isConnectionValid;
        private bool _connectionSaved;
        private DelegateCommand _recordSeleniumScriptCommand;
        private Microsoft.Practices.Prism.Commands.DelegateCommand<string> _SelectedConnectionTypeCommand;
        private bool _IsSeleniumConnection;
        private DelegateCommand _exportSeleniumScriptCommand;

        private IsBusyModel _Is_busyModel;
        private BIModelType _modelType;
        private ObservableCollection<ProgressBarItem> _wizardSteps;
        private ProgressBarItem _currentStep;
        private TableauVersionInfo _selectedApiVersion;
        private System.Windows.Controls.UserControl _Connection_Control;
        private System.Windows.Controls.UserControl _Usage_Tracking_Control;
        private Visibility _Sso_template_Visibility;
    }
}
