using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;

using Selvivik.Common.Helper;
using Selvivik.Common.Events;
using System.Linq.Expressions;
using Selvivik.Common.Logging;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Controls.DragDropTree.ViewModels;
using System.Data;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Converter;
using System.Windows;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        public DelegateCommand ViewOrEditParametersCommand
        {
            get
            {
                if (_viewOrEditParametersCommand is null)
                {
                    _viewOrEditParametersCommand = new DelegateCommand(ViewOrEditParameters);
                }
                return _viewOrEditParametersCommand;
            }
        }

        /// <summary>
        /// Runs off the UI thread, so every window and busy-indicator change inside is sent through
        /// ApplicationDispatcher. Being async void, exceptions outside the try are not seen by the
        /// command caller.
        /// </summary>
        private async void ViewOrEditParameters(object param)
        {
            await Task.Run(() =>
            {
                PerformanceModel model = param as PerformanceModel;
                // Anything other than a PerformanceModel is ignored, and the busy indicator is
                // never raised for it.
                if (model is null)
                {
                    return;
                }
                try
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, SoftwareType.Tableau.Title() + " Filters && Parameters");
                    }));
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = true });

                    // The server part is picked by the BI type; Pulse reports use the Pulse server
                    // rather than the connection's own type.
                    string url = StringUtilities.GetServerUrl(model.Model_type == BIModelType.PULSE_REPORT ? BIType.Pulse : model.BIModel.BI_Type);
                    // Strips the server prefix, leaving a relative path that the query string is
                    // appended to.
                    url = model.PagePath.Replace(url, "");
                    // Connection settings come from a clone, so adjusting the content url here
                    // leaves the page's own BIModel unchanged.
                    BIModel biModel = GetBiModelForCapture(param as PerformanceModel);
                    ObservableCollection<AllowedFormat> supported_Run_Formats = GetAllowedFormats("RUNFORMAT", biModel.BI_Type);

                    // With no allowed formats the dialog is sent an empty JSON object rather than
                    // null.
                    var json_format = supported_Run_Formats == null ? "{}" : JsonConvert.SerializeObject(supported_Run_Formats);
                    // Empty pieces are dropped, so a url with nothing before or after "?" also
                    // gives fewer than two parts. For example "views/a?x=1" gives two parts, while
                    // "views/a" gives one.
                    string[] url_params = url.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries);
                    // Without a query part the path is wrapped in the ReportViewer page and the
                    // current text becomes its query. With one, the extra arguments are appended
                    // as they are.
                    if (url_params.Length < 2)
                    {
                        url = SoftwareType.Tableau.Title() + @"/ReportViewer.aspx?" + url + @"&RUNFORMAT=" + "CSV" + "&LANG=en_US&Environment.Locale=en&cut=VW&RUNFORMAT=HTML";
                    }
                    else
                    {
                        url = url + "&RUNFORMAT=" + "CSV" + "&LANG=en_US&Environment.Locale=en&cut=VW&RUNFORMAT=HTML";
                    }

                    // The keys below are the arguments read by ReportSelectionWindow. ACTIONTYPE
                    // CHECKFORPARAMETERS together with REPORTTYPE PROMPT asks it to collect
                    // parameters rather than run the report.
                    Dictionary<string, object> _dict = new Dictionary<string, object>();
                    _dict["OPENPROMPT"] = "";
                    _dict["PATH"] = model.PagePath;
                    _dict["URL"] = url;
                    _dict["BITYPE"] = (model.Model_type == BIModelType.PULSAR_PAGE ? SoftwareType.Pulsar : biModel.BI_Type).Title();
                    _dict["ACTIONTYPE"] = "CHECKFORPARAMETERS";
                    // A page with no saved prompts sends an empty byte array, never null.
                    _dict["PARAMETERJSON"] = model.Properties.PromptsData ?? new byte[] { };
                    _dict["RUNFORMAT"] = "HTML";
                    _dict["REPORTTYPE"] = "PROMPT";
                    _dict["SUPPORTED_FORMAT"] = Encoding.UTF8.GetBytes(json_format);
                    _dict["CONNECTIONMODEL"] = BIModel;

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Processing processing_window = new Processing((model.Model_type == BIModelType.PULSAR_PAGE ? SoftwareType.Pulsar : BIType.Tableau).Title() + " Parameters");
                        processing_window.ChildWindowInstance.DialogResult = false;
                        processing_window.ChildWindowInstance.Close();

                        ReportSelectionWindow reportSelectionWindow = new ReportSelectionWindow(_dict, "Tableau");
                        reportSelectionWindow.CheckForParameters = true;
                        bool? result = ((RadWindow)((dynamic)reportSelectionWindow)).ShowDialog();
                        // Saved prompts are replaced only when the dialog is confirmed and returns
                        // data. Cancelling or getting null keeps the old values.
                        if (result.HasValue && result == true)
                        {
                            byte[] prompts_data = reportSelectionWindow.ReportGridDataContext.ReportOptionModel.PromptsData;
                            if (prompts_data != null)
                            {
                                model.Properties.PromptsData = prompts_data;
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                // These steps sit outside the try, so the busy indicator and cursor are cleared
                // whether or not the steps above failed.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
            });
        }
        #region Tableau Filters
        public DelegateCommand<object> ViewTableauFiltersCommand
        {
            get
            {
                if (_viewTableauFiltersCommand is null)
                {
                    _viewTableauFiltersCommand = new DelegateCommand<object>(ViewTableauFiltersAction);
                }
                return _viewTableauFiltersCommand;
            }
        }

        private void ViewTableauFiltersAction(object item)
        {
            try
            {
                // A run model is accepted but does nothing here; only a page model opens the
                // filter window.
                if (item is PerformanceRunModel _runmodel)
                {
                }
                else if (item is PerformanceModel _model)
                    DisplayTableauFilters(item as PerformanceModel, true);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Shows the saved Tableau filters of a page and writes the edited set back to FiltersData
        /// as UTF-8 JSON, but only when the window is confirmed.
        /// </summary>
        private void DisplayTableauFilters(PerformanceModel _model, bool updateSubItems = false, bool readOnly = false)
        {
            try
            {
                ObservableCollection<TableauFilter> favoriteFilters = new ObservableCollection<TableauFilter>();

                // FiltersData holds UTF-8 JSON; FilterValueConverter is needed to read the filter
                // values back into their typed form.
                if (_model.FiltersData != null && _model.FiltersData.Length > 0)
                {
                    string filters_data = Encoding.UTF8.GetString(_model.FiltersData);
                    favoriteFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters_data, new FilterValueConverter());
                }
                // Deserializing the text "null" gives null, so an empty collection is used in its
                // place.
                if (favoriteFilters == null)
                {
                    favoriteFilters = new ObservableCollection<TableauFilter>();
                }
                // In read-only mode every filter and every value is shown as selected.
                if (readOnly)
                {
                    favoriteFilters.ToList().ForEach(f =>
                     {
                         f.Selected = true;
                         f.FilterValues.ToList().ForEach(v => { v.Selected = true; });
                     });
                }

                string project_name = _model.PagePath + "/";

                // Worksheet selection is reset each time the window opens. With global filters
                // assumed only the first worksheet is selected; otherwise all of them are.
                if (_model.Properties.WorksheetsList.Count() > 0)
                {
                    _model.Properties.WorksheetsList.ToList().ForEach(w => { w.Selected = false; });
                    if (Settings.AssumeGlobalFilters)
                    {
                        _model.Properties.WorksheetsList[0].Selected = true;
                    }
                    else
                        _model.Properties.WorksheetsList.ToList().ForEach(w => { w.Selected = true; });
                }
                BIModel connModel = GetBiModelForCapture(_model);
                // The cloned connection is swapped for the entry in UserCollection with the same
                // user name. FirstOrDefault gives null when no user matches.
                connModel = UserCollection.Where(u => u.ActualUserName == connModel.ActualUserName).FirstOrDefault();
                TableauFiltersWindow m_filters_window = new TableauFiltersWindow(favoriteFilters, connModel, project_name, _model.Properties.WorksheetsList, true, false);
                m_filters_window.IsReadOnly = readOnly;

                // Passes the page ids to the window's context so filters are loaded for this
                // project, workbook, view and worksheet. For Pulse insights the worksheet is named
                // after the page.
                if (_model != null)
                {
                    var m_ctx = (FilterControlViewModel)m_filters_window.DataContext;
                    m_ctx.Project_Id = _model.Project_Id;
                    m_ctx.Workbook_id = _model.Workbook_id;
                    m_ctx.View_id = _model.View_id;
                    m_ctx.Worksheet_Id = _model.Worksheet_Id;
                    if (_model.Model_type == BIModelType.PULSE_INSIGHT)
                    {
                        m_ctx.Worksheet_Name = _model.Name;
                    }
                }
                m_filters_window.ShowDialog();
                bool? result = m_filters_window.DialogResult;
                if (result.HasValue && result == true)
                {
                    ObservableCollection<TableauFilter> filters = m_filters_window.GetFiltersCollection();
                    if (filters != null)
                    {
                        _model.FiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion Tableau Filters to select fileters for Perfromance test case
        #region Tableau Marks
        /// <summary>
        /// A run model opens marks for its page with updateSubItems false, while a page model
        /// passes true.
        /// </summary>
        private void ViewTableauMarksAction(object item)
        {
            try
            {
                if (item is PerformanceRunModel _runmodel)
                {
                    DisplayTableauMarks(_runmodel.Model, false);
                }
                else if (item is PerformanceModel _model)
                    DisplayTableauMarks(item as PerformanceModel, true);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Opens single-mark selection for a page in the background. The selection call itself is
        /// sent to the UI thread.
        /// </summary>
        async void DisplayTableauMarks(PerformanceModel _model, bool updateSubItems = false)
        {
            await Task.Run(() =>
            {
                try
                {
                    ConditionViewModel ctx = new ConditionViewModel();
                    BIModel connModel = GetBiModelForCapture(_model);
                    // The busy indicator is raised only for a non-null model, but it is always
                    // cleared further down unless an exception occurs.
                    if (_model != null)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            this.Is_BusyModel.SetBusyIndicator(true, "");
                        });
                        EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                            new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = true });
                        ctx.Project_Id = _model.Project_Id;
                        ctx.Workbook_id = _model.Workbook_id;
                        ctx.View_id = _model.View_id;
                        ctx.Worksheet_Id = _model.Worksheet_Id;
                        if (_model.Model_type == BIModelType.PULSE_INSIGHT)
                        {
                            ctx.Worksheet_Name = _model.Name;
                        }
                        // Existing marks are handed to the context so earlier selections are shown
                        // again.
                        ctx.FetchExistingMarkdata = _model.Properties.MarksData;
                    }
                    List<ConditionViewModel> param_list = new List<ConditionViewModel>();

                    // The selection window is opened only when updateSubItems is true. With false
                    // the list stays empty and nothing is shown.
                    if (updateSubItems)
                    {
                        param_list.Add(ctx);
                    }

                    param_list.ForEach(c => Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => ops?.PropertyMarkSelection(connModel, new ObservableCollection<SelectedConditionViewModel>(), c, new object[] { "1" }, MarkSelectionType.SINGLE)));

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
        }
        /// <summary>
        /// Returns a clone of the page's connection with tableau_content_url set to the page path.
        /// Callers may change the clone without touching the page.
        /// </summary>
        private BIModel GetBiModelForCapture(PerformanceModel _model)
        {
            BIModel connModel = (BIModel)_model.BIModel.Clone();

            try
            {
                connModel.tableau_content_url = _model.PagePath;
                // For Pulse insights the last path segment is dropped. If exactly three segments
                // follow "/sheets/", one more is removed. Example: "a/sheets/x/y/z/w" becomes
                // "a/sheets/x/y/z", and since "x/y/z" has three parts it ends as "a/sheets/x/y".
                if (_model.Model_type == BIModelType.PULSE_INSIGHT)
                {
                    connModel.tableau_content_url = _model.PagePath.Substring(0, _model.PagePath.LastIndexOf('/'));
                    int _index = connModel.tableau_content_url.IndexOf("/sheets/") + "/sheets/".Length;
                    string _portion = connModel.tableau_content_url.Substring(_index, connModel.tableau_content_url.Length - _index);
                    if (_portion.Split('/').Length == 3)
                        connModel.tableau_content_url = connModel.tableau_content_url.Substring(0, connModel.tableau_content_url.LastIndexOf('/'));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return connModel;
        }

        #endregion
        #region View Browser    
        public DelegateCommand ShowBrowserCommand
        {
            get
            {
                if (_showBrowserCommand is null)
                {
                    _showBrowserCommand = new DelegateCommand(ShowBrowserAction);
                }
                return _showBrowserCommand;
            }
        }

        /// <summary>
        /// Never returns null; a list is created on first read. The setter raises change
        /// notification, and the getter's lazy creation does not.
        /// </summary>
        public List<string> Browser_List
        {
            get { if (_browser_list == null) { _browser_list = new List<string>(); } return _browser_list; }
            set { _browser_list = value; OnPropertyChanged(() => Browser_List); }
        }
        #endregion

        /// <summary>
        /// Reacts only to AddNewItem messages. The reset runs on the UI thread because it touches
        /// bound collections.
        /// </summary>
        public void BrowserPoolCallbackMessage(CustomDelegateArgs args)
        {
            if (args != null && args.Type == CustomEventArgType.AddNewItem)
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ReInitialize_BrowserCollection();
                });
            }
        }

        private void ReInitialize_BrowserCollection()
        {
            try
            {
                // Collapses every browser node and replaces the list, so the view starts again
                // from an empty browser list.
                this.TreeData.BrowserCollection.ToList().ForEach(b => { if (!b.IsCollapsed) b.IsCollapsed = true; });
                Browser_List = new List<string>();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Fire-and-forget: the task is not awaited and its errors surface only in the log.
        /// </summary>
        private void RefreshConnectionsAndPages()
        {
            Task.Run(() =>
            {
                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                    });
                    // Connections are reloaded before the tree so that the tree is built from the
                    // fresh connections. Driver pools are disposed afterwards, so later captures
                    // start new browsers.
                    Selvivik.Data.TreeModelData.Instance.LoadBiConnections(Selvivik.Data.TreeModelData.Instance.SelectedRepository, new List<string>(), true);
                    Selvivik.Data.TreeModelData.Instance.LoadTreeData(Selvivik.Data.TreeModelData.Instance.SelectedRepository);
                    SeleniumDriverPoolManager.Instance.DisposeAllPools();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                }
                catch (Exception ex)
                {
                    // The failure path also clears the busy state, so the screen is never left
                    // busy. Logging happens on the UI thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                }
            });
        }

        #region ShowBrowser
        private DelegateCommand _killBrowsers_Command;
        /// <summary>
        /// Same action as KillBrowsersCommand, exposed under a second name for a separate binding.
        /// </summary>
        public DelegateCommand KillBrowsersCommand_Pop
        {
            get
            {
                if (_killBrowsers_Command is null)
                {
                    _killBrowsers_Command = new DelegateCommand(t => KillChromeDrivers());
                }
                return _killBrowsers_Command;
            }
        }
        #endregion ShowBrowser

        /// <summary>
        /// Same order as the BI refresh, but for database connections: reload the connections,
        /// rebuild the tree, then dispose the driver pools.
        /// </summary>
        private void RefreshDatabaseConnections()
        {
            Task.Run(() =>
            {
                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                    });
                    Selvivik.Data.TreeModelData.Instance.LoadDBConnections(Selvivik.Data.TreeModelData.Instance.SelectedRepository);
                    Selvivik.Data.TreeModelData.Instance.LoadTreeData(Selvivik.Data.TreeModelData.Instance.SelectedRepository);
                    SeleniumDriverPoolManager.Instance.DisposeAllPools();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    });
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                }
            });
        }
        #region ShowBrowser
        private DelegateCommand _killBrowsersCommand;
        public DelegateCommand KillBrowsersCommand
        {
            get
            {
                if (_killBrowsersCommand is null)
                {
                    _killBrowsersCommand = new DelegateCommand(t => KillChromeDrivers());
                }
                return _killBrowsersCommand;
            }
        }

        #endregion ShowBrowser
        private DelegateCommand _removePagesCommand;
        public DelegateCommand RemovePagesCommand
        {
            get
            {
                if (_removePagesCommand is null)
                {
                    _removePagesCommand = new DelegateCommand(t => RemovePages());
                }
                return _removePagesCommand;
            }
        }

        #region ImportExportPageUrls

        private DelegateCommand _importPageUrlsCommand;
        public DelegateCommand ImportPageUrlsCommand
        {
            get
            {
                if (_importPageUrlsCommand is null)
                {
                    _importPageUrlsCommand = new DelegateCommand(t => ImportPageUrls());
                }
                return _importPageUrlsCommand;
            }
        }

        private DelegateCommand _exportPageUrlsCommand;
        public DelegateCommand ExportPageUrlsCommand
        {
            get
            {
                if (_exportPageUrlsCommand is null)
                {
                    _exportPageUrlsCommand = new DelegateCommand(t => ExportPageUrls());
                }
                return _exportPageUrlsCommand;
            }
        }

        #endregion

        private static int ValReturn(AllowedFormat r)
        {
            return r.ID;
        }

        private static string ExportVal(AllowedFormat r)
        {
            return r.Format;
        }

        /// <summary>
        /// Compares with the software type of the connection held in _bIModel, which must be set
        /// before this is used.
        /// </summary>
        private bool Export_IsSame_Connection_As_PerformanceConn(AllowedFormat r) => r.Soft_type == _bIModel.BI_Type.softwareType;

        #region Alert Message

        /// <summary>
        /// Static and fire-and-forget. The alert is shown on the UI thread, owned by the main
        /// window, and uses message code 0xBIV027.
        /// </summary>
        async static void ShowAlertMessageForJWT()
        {
            await Task.Run(() =>
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            });
        }
        #endregion Alert Message

        private Task StartSaveTestCases()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// Must run on the UI thread, since it also clears the busy indicator.
        /// </summary>
        private void NotifyPerformanceModelCollection()
        {
            OnPropertyChanged(() => PerformanceModel_Collection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        private Task StartSaveTestPlanData()
        {
            return SaveTestPlanData();
        }

        private Task StartSaveTestCasesAfterPlan()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// The key match ignores case through ToUpper, so "path" and "Path" both match. A null key
        /// throws.
        /// </summary>
        private static bool IsPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PATH";
        }

        private static object GetPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsRunFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTTYPE";
        }

        private static object GetReportTypeValue(KeyVal k)
        {
            return k.Value;
        }
    }
}
