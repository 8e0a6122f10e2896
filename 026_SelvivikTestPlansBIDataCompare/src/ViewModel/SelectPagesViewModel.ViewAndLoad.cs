/*
 * Drives the page-selection step of a BI data compare test plan: loading it, refreshing it,
 * viewing query text, exporting selected test cases and editing descriptions and dispositions.
 * OnViewModelLoaded reads the test plan, settings, both BI connections and the DB connection from
 * CurrentStep.Parameters. It loads the saved test cases through DBHelper and writes
 * DataCompareModel_Collection back into the same parameters so other steps can read it.
 * RefreshModelLoaded repeats this when the step is shown again, but reloads test cases only when a
 * BI connection's Id changed. Is_BusyModel is turned on at load and cleared in LoadSavedTestCases'
 * finally block, and ExportTcAction clears its own busy state in finally.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.Xml;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Lazily creates an empty DataCompareModel on read, so the getter does not return null
        /// even after null was assigned; the setter raises change notification for bindings.
        /// </summary>
        public DataCompareModel dc_model
        {
            get
            {
                if (_dc_model == null)
                {
                    _dc_model = new DataCompareModel();
                }
                return _dc_model;
            }
            set
            {
                _dc_model = value;
                OnPropertyChanged(() => dc_model);
            }

        }

        /// <summary>
        /// Builds a new collection holding "Data" then "PDF" on every read, so each binding gets
        /// its own instance and changes made to a returned collection are not kept.
        /// </summary>
        public ObservableCollection<string> FormatCollection
        {
            get
            {
                _formatCollection = new ObservableCollection<string>();
                _formatCollection.Add("Data");
                _formatCollection.Add("PDF");
                return _formatCollection;
            }
        }

        /// <summary>
        /// Falls back to the first format ("Data") whenever the stored value is null or empty, so
        /// assigning an empty string makes the next read return "Data" again.
        /// </summary>
        public string DefaultFormat
        {
            get
            {
                if (string.IsNullOrEmpty(_defaultFormat))
                {
                    _defaultFormat = FormatCollection.FirstOrDefault();
                }
                return _defaultFormat;
            }

            set
            {
                _defaultFormat = value;
                OnPropertyChanged(() => DefaultFormat);
            }
        }

        /// <summary>
        /// Shows content in a modal window: plain text in a TextBox when isText is true, otherwise
        /// as an XML tree in ViewSchemaWindow, falling back to the text view if that fails. Any
        /// other failure is logged rather than thrown to the caller.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
         {
            try
            {
                ScrollViewer scroll = new ScrollViewer();

                RadWindow radWindow = new RadWindow();
                radWindow.Header = header;
                
                radWindow.Height = 640;
                radWindow.Width = 850;
                radWindow.Owner = Application.Current.MainWindow;
                radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                radWindow.ResizeMode = ResizeMode.NoResize;

                // The text box is fixed at 800x600 inside a 850x640 non-resizable window, so long
                // content relies on the box's own scroll bars.
                if (isText)
                {
                    TextBox textbox = new TextBox()
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    textbox.Height = 600;
                    textbox.Width = 800;
                    scroll.Content = textbox;
                    radWindow.Content = scroll;
                    radWindow.ShowDialog();
                }

                else
                {
                    // LoadXml throws on malformed XML, and the bare catch also takes any failure
                    // while building or showing ViewSchemaWindow; in both cases the same RadWindow
                    // shows the raw string as text.
                    try
                    {
                        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                        xmlDocument.LoadXml(xml);

                        ViewSchemaWindow viewSchemaWindow_new = new ViewSchemaWindow();
                        viewSchemaWindow_new.xmlDocument = xmlDocument;
                        viewSchemaWindow_new.Title = header;
                        viewSchemaWindow_new.Height = 600;
                        viewSchemaWindow_new.Width = 800;
                        viewSchemaWindow_new.Owner = Application.Current.MainWindow;
                        viewSchemaWindow_new.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        viewSchemaWindow_new.ResizeMode = ResizeMode.NoResize;
                        viewSchemaWindow_new.ShowDialog();

                    }
                    catch
                    {
                        TextBox textbox = new TextBox()
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };

                        textbox.Height = 600;
                        textbox.Width = 800;

                        scroll.Content = textbox;

                        radWindow.Content = scroll;

                        radWindow.ShowDialog();
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the target query of a DataCompareModel as text. Every failure ends in the same "No
        /// Data found" alert: an empty query, a null Target_Query (ToString throws) or an obj of
        /// another type (the cast throws). A null obj passes the cast and does nothing.
        /// </summary>
        private void ViewTargetQueryAction(object obj)
        {
            try
            {
                DataCompareModel dataCompareModel = (DataCompareModel)obj;

                if (dataCompareModel != null)
                {
                    string text = dataCompareModel.Target_Query.ToString();  
                    
                    if (string.IsNullOrEmpty(text))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });

                        return;
                    }

                    ViewXml(true, text, "Target Query");
                }
            }
            catch (Exception)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Lazily created so bindings never get null; the setter replaces the whole collection and
        /// raises change notification.
        /// </summary>
        public ObservableCollection<IETLTestCaseModel> TestSuiteCollection
        {
            get
            {
                if (_testSuiteCollection == null)
                {
                    _testSuiteCollection = new ObservableCollection<IETLTestCaseModel>();
                }
                return _testSuiteCollection;
            }

            set
            {
                _testSuiteCollection = value;

                OnPropertyChanged(() => TestSuiteCollection);
            }
        }
       
        /// <summary>
        /// Exports the selected test cases to a text file as JSON. Ignored while another busy
        /// operation runs. Empty and nothing-selected cases alert and return early; the finally
        /// block still clears the busy indicator set just below.
        /// </summary>
        private void ExportTcAction(object obj)
        {
            try
            {
                if (!Is_BusyModel.IsBusy)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Exporting ...");

                    // The alerts are dispatched through ApplicationDispatcher so they run on the
                    // UI thread.
                    if (DataCompareModel_Collection.Count == 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            //Return back when no Test Cases are present.
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });

                            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                        });

                        return;
                    }

                    if (DataCompareModel_Collection.Where(p => p.IsSelected).Count() == 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            //Return back when no test cases are selected.
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Please select atleast one Testcase.".ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });

                            Logger4Net.Write(LogLevel.Info, "Please select atleast one Testcase.");
                        });

                        return;
                    }

                    SaveFileDialog saveFileDialog = new SaveFileDialog();

                    saveFileDialog.FileName = "TestCases_Export";

                    saveFileDialog.DefaultExt = "*.txt|*.TXT";

                    // The interpolation yields the filter "Documents (.txt)|*.txt".
                    saveFileDialog.Filter = $"Documents ({".txt"})|*{".txt"}";

                    // ShowDialog returns a nullable bool; cancelling gives false, so nothing is
                    // written.
                    if (saveFileDialog.ShowDialog().Value)
                    {
                        // FileMode.Create overwrites an existing file of the same name.
                        using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, System.IO.FileAccess.Write))
                        {
                            StreamWriter writer = new StreamWriter(stream);

                            // Copies the current table names into the _Old properties of each
                            // selected item before serializing, so the exported JSON carries both
                            // the current and _Old names.
                            DataCompareModel_Collection.Where(p => p.IsSelected).ToList().ForEach(p =>
                            {
                                p.Source_Table_Name_Old = p.Source_Table_Name;
                            });

                            DataCompareModel_Collection.Where(p => p.IsSelected).ToList().ForEach(p =>
                            {
                                p.Target_Table_Name_Old = p.Target_Table_Name;
                            });

                            // Only selected items are written, as one JSON array on a single line;
                            // for example 3 selected of 10 gives a one-line array of 3 objects.
                            string str = JsonConvert.SerializeObject(DataCompareModel_Collection.Where(p => p.IsSelected).ToList());

                            writer.WriteLine(str);
                            
                            // Flushing before the stream is closed is what pushes the buffered
                            // JSON into the file.
                            writer.Flush();

                            stream.Close();

                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "TestCase(s) exported successfully.".ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the busy indicator inside the dispatched action as well as in finally.
                ApplicationDispatcher.Instance.Dispatch(() =>
                 {
                     RadWindow.Alert(new DialogParameters()
                     {
                         Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Error Occurred while Exporting Filters. Check log for details.".ToString() },
                         Header = "Alert",
                         Owner = System.Windows.Application.Current.MainWindow
                     });

                     Logger4Net.WriteException(ex);

                     Is_BusyModel.SetBusyIndicator(false);
                 });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Both run-wrappers call SaveAction with an empty string argument.
        /// </summary>
        private void RunSaveAction()
        {
            SaveAction("");
        }

        private void RunSaveActionForImport()
        {
            SaveAction("");
        }
        
        /// <summary>
        /// Shows the invalid-file alert, logs the same text at Info level and clears the busy
        /// indicator so the view becomes usable again.
        /// </summary>
        private void ShowInvalidImportFileAlert()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "File is corrupt or the data is invalid. Import a valid text file.".ToString() },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });

            Logger4Net.Write(LogLevel.Info, "File is corrupt or the data is invalid. Import a valid text file.");

            Is_BusyModel.SetBusyIndicator(false);
        }
    
        /// <summary>
        /// Wraps the text in double quotes; a null argument yields "\"\"" because string
        /// concatenation treats null as empty.
        /// </summary>
        private static string QuoteText(string r)
        {
            return r = "\"" + r + "\"";
        }
    
        /// <summary>
        /// Same quoting as QuoteText.
        /// </summary>
        private static string QuoteValue(string r)
        {
            return r = "\"" + r + "\"";
        }
    
        /// <summary>
        /// Returns SaveTestPlanData's task so callers can await it.
        /// </summary>
        private Task RunSaveTestPlanData()
        {
            return SaveTestPlanData();
        }
    
        private Task RunSaveTestCases()
        {
           return SaveTestCases();
        }
    
        /// <summary>
        /// Passes null as the command parameter to DeleteCommand_Action.
        /// </summary>
        private void RunRemovePages()
        {
            DeleteCommand_Action(null);
        }
    
        private void RunExportPageUrls()
        {
            ExportPageUrls();
        }

        /// <summary>
        /// Same effect as DeselectStepItem: clears the step's selection flag.
        /// </summary>
        private static void DeselectStep(ProgressBarItem step)
        {
            step.IsSelected = false;
        }

        /// <summary>
        /// Resets the step header to a fixed ARGB colour string.
        /// </summary>
        private static void ResetStepHeaderBackground(ProgressBarItem step)
        {
            step.HeaderBackground = "#FFF3F3F4";
        }

        private static void DeselectStepItem(ProgressBarItem step)
        {
            step.IsSelected = false;
        }
        
        /// <summary>
        /// Re-syncs the step when it is shown again. It republishes the current mapping step, then
        /// re-reads plan, settings and connections from CurrentStep.Parameters. Test cases are
        /// reloaded only when a BI connection changed, and page/mapping state is then raised to
        /// listeners.
        /// </summary>
        public void RefreshModelLoaded()
        {
            try
            {
                // The mapping is set to null and then back so its setter runs twice, even though
                // the value ends up unchanged. Failures in this part are swallowed so the refresh
                // continues.
                EventAggManager.Publish(this.CurrentStep_Mapping, ApplicationEventAggregator.Instance.EventAggregator);

                var step = this.CurrentStep_Mapping;

                this.CurrentStep_Mapping = null;

                this.CurrentStep_Mapping = step;
            }
            catch
            {
                // ignored
            }

            // Settings come from the test plan's own Settings value here, whereas
            // OnViewModelLoaded reads the separate Settings step parameter.
            TestPlan_Details = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

            Settings.LoadSettings(TestPlan_Details.Settings.ToString());

            // Both BI connection parameters must hold BIModel values and the current
            // BIModel_One/Two must be set, otherwise reading Id throws. Example: One stays Id 5
            // while Two goes from 7 to 8, so only BIModel_Two is replaced and changed becomes
            // true.
            bool changed = false;

            if (BIModel_One.Id != (CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel).Id)
            {
                BIModel_One = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;

                changed = true;
            }

            if (BIModel_Two.Id != (CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel).Id)
            {
                BIModel_Two = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;

                changed = true;
            }

            DBModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel;

            if (changed)
            {
                // LoadSavedTestCases contains no await, so it runs to completion before this call
                // returns even though its task is not awaited.
                LoadSavedTestCases();
            }

            // Written back after a possible reload so other steps read the current collection.
            CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);

            EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = TestPlan_Details });

            dc_model = CurrentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;

            if (TestPlan_Details.Compare_Type == DataCompareTypes.Enterprise_ETL)
            {
                // ETL connection data loads on a thread-pool task that is not awaited, so the
                // refresh finishes without waiting for it.
                Task.Run(() => { LoadETLConnectionData(); });   
            }

            // Stays 0 when there is no mapping step to scroll to.
            int scrolledItemId = 0;

            if (CurrentStep_Mapping != null)
            {
                scrolledItemId = CurrentStep_Mapping.Id;
            }

            // A TestCaseId of 0 selects the page control, any other value the mapping view. Only
            // one flag is set to true here and neither is set to false.
            if (dc_model.TestCaseId == 0)
            {
                Is_PageControl = true;
            }

            else
            {
                Is_Mapping = true;
            }

            // Listeners get the plan, both view flags, the scroll target, run/stop state and
            // dc_model's DefaultFormat.
            EventsHandler.RaiseOnPageControlChanged(TestPlan_Details, new CommonEventArgs()
            {
                Data = TestPlan_Details,
                page_control = Is_PageControl,
                mapping_control = Is_Mapping,
                Scrolled_item = scrolledItemId,
                IsRunEnable = this.IsRunEnable,
                IsStopEnable = this.IsStopEnable,
                Format=dc_model.DefaultFormat,
                Plan=dc_model
            });
        }

        /// <summary>
        /// Built once on first read and bound to ViewDescriptionAction.
        /// </summary>
        public DelegateCommand<object> ViewTextCommand
        {
            get
            {
                if (_ViewTextCommand == null)
                {
                    _ViewTextCommand = new DelegateCommand<object>(ViewDescriptionAction);
                }
                return _ViewTextCommand;
            }
        }

        /// <summary>
        /// Saves the item first, then opens a description editor (for DataCompareModel) or a
        /// disposition editor (for anything else, treated as DataCompareRunModel). A param of
        /// another type gives a null runModel, whose Id read throws and is logged.
        /// </summary>
        private void ViewDescriptionAction(object param)
        {
            try
            {
                if (param is DataCompareModel)
                {
                    DataCompareModel dataModel = param as DataCompareModel;

                    // Inserts when TestCaseId is 0 and updates when it is positive. A negative Id
                    // is neither saved nor edited.
                    if (dataModel.TestCaseId == 0)
                    {
                        DBHelper.SavePages(TestPlan_Details, dataModel);
                    }
                    else if (dataModel.TestCaseId > 0)
                    {
                        DBHelper.UpdatePages(TestPlan_Details, dataModel);
                    }

                    // Checked after the save, so a new item opens the editor only if saving left
                    // its TestCaseId above zero.
                    if (dataModel.TestCaseId > 0)
                    {
                        ScrollViewer scroll = new ScrollViewer();

                        RadWindow Window = new RadWindow();

                        Window.Header = "Edit Description";
                        Window.Owner = Application.Current.MainWindow;
                        Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        Window.ResizeMode = ResizeMode.CanResizeWithGrip;

                        // Is_Description tells the shared TextViewer it edits a test case
                        // description rather than a run disposition; Id and Plan identify the
                        // record.
                        TextViewer browserview = new TextViewer()
                        {
                            DataText = dataModel.Description.ToString(),
                            Is_Description = true,
                            Id = dataModel.TestCaseId,
                            Plan = TestPlan_Details
                        };


                        scroll.Content = browserview;
                        Window.Content = browserview;

                        Window.ShowDialog();
                    }
                }
                else
                {
                    DataCompareRunModel runModel = param as DataCompareRunModel;

                    // Id 0 adds the run to history; any other Id, including a negative one,
                    // updates the existing run.
                    if (runModel.Id == 0)
                    {
                        DBHelper.SaveResultToRunHistory(runModel, TestPlan_Details);
                    }
                    else
                    {
                        DBHelper.UpdateTestCaseRun(runModel, TestPlan_Details);
                    }

                    // As above, the editor opens only when the run has a positive Id after saving.
                    if (runModel.Id > 0)
                    {
                        ScrollViewer scroll = new ScrollViewer();

                        RadWindow Window = new RadWindow();

                        Window.Header = "Edit Disposition";
                        Window.Owner = Application.Current.MainWindow;
                        Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        Window.ResizeMode = ResizeMode.CanResizeWithGrip;

                        TextViewer browserview = new TextViewer()
                        {
                            DataText = runModel.Disposition.ToString(),
                            Is_Description = false,
                            Id = runModel.Id,
                            Plan = TestPlan_Details
                        };


                        scroll.Content = browserview;
                        Window.Content = browserview;

                        Window.ShowDialog();
                    }
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }

        /// <summary>
        /// First load of the step. It subscribes to description saves, shows the busy state, reads
        /// step parameters, saves an unsaved plan and loads saved test cases. The handler added
        /// here is removed in DisposeViewModel.
        /// </summary>
        async public void OnViewModelLoaded()
        {
            EventsHandler.OnDescriptionSave += new EventHandler<CommonEventArgs>(EventsHandler_OnDescriptionSave);

            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

            EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = true });

            // Without a current step there are no parameters to read, so loading stops here.
            if (CurrentStep == null)
            {
                return;
            }

            TestPlan_Details = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;

            try
            {
                // Loads settings from an existing parameter; otherwise stores this view model's
                // Settings object in the parameters so later steps share it. Errors are logged and
                // loading continues.
                if ((CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null))
                {
                    Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                }
                else
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                }
            }
            catch(Exception e)
            {
                Logger4Net.WriteException(e);
            }

            // An Id of 0 marks an unsaved plan. The returned task is not awaited, so loading goes
            // on while the save may still be running.
            if (TestPlan_Details.Id == 0)
            {
                this.SaveTestPlanData();
            }

            // A fresh cancellation source is created on each load.
            Task_Canceller = new CancellationTokenSource();

            // Starts empty and is replaced by the collection LoadSavedTestCases reads from the
            // database.
            DataCompareModel_Collection = new DataCompareModelCollection();

            BIModel_One = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;

            BIModel_Two = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;
            
            DBModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as DBModel;

            // Its finally block clears the busy indicator and busy cursor set at the start of this
            // method.
            LoadSavedTestCases();

            CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);

            // The menu selection event is not raised when running as a server.
            if (!GlobalSharedData.Instance.IsServer)
            {
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = TestPlan_Details });
            }

            // As in RefreshModelLoaded, ETL connection data loads on a background task that is not
            // awaited.
            if (TestPlan_Details.Compare_Type == DataCompareTypes.Enterprise_ETL)
            {
                Task.Run(() => { LoadETLConnectionData(); });
            }
        }

        /// <summary>
        /// Built once on first read and bound to RefreshBenchmark.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RefreshBenchmarkCommand
        {
            get
            {
                if (_refreshBenchmarkCommand == null)
                {
                    _refreshBenchmarkCommand = new Selvivik.Common.Command.DelegateCommand(RefreshBenchmark);
                }
                return _refreshBenchmarkCommand;
            }
        }

        /// <summary>
        /// Acts only on events for this view model's own plan, matched by Id, and then republishes
        /// the current collection into the step parameters.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan plan_temp = (TestPlan)e.Data;
                if (plan_temp.Id == TestPlan_Details.Id)
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
                }
            }
        }

        /// <summary>
        /// Reads saved test cases for the plan and the first BI connection only. On failure the
        /// error is logged and the previous collection stays; the finally block always ends the
        /// busy state.
        /// </summary>
        async private Task LoadSavedTestCases()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");

                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");

                var datacompareCollection = DBHelper.LoadPages(TestPlan_Details, BIModel_One);

                DataCompareModel_Collection = datacompareCollection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs() { Data = TestPlan_Details, IsBusy = false });
            }

        }

        /// <summary>
        /// Removing a new delegate instance works because delegates with the same target and method
        /// compare equal, so the handler added in OnViewModelLoaded is detached before disposal.
        /// </summary>
        public void DisposeViewModel()
        {
            EventsHandler.OnDescriptionSave -= new EventHandler<CommonEventArgs>(EventsHandler_OnDescriptionSave);
            this.Dispose();
        }

    }
}
