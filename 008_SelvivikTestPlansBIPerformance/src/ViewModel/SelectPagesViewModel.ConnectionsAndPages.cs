/*
 * Provides helpers for a page-selection view model. It builds the connection model used to capture
 * a page, refreshes BI or database connections on a background task, and exposes lazily created
 * commands. It also holds small selector helpers for allowed formats and key/value settings, and a
 * JWT alert dialog. Both refresh methods share one sequence: turn on the busy indicator through
 * the UI dispatcher, reload connections and tree data for the selected repository, dispose every
 * Selenium driver pool, then clear the busy state whether the reload succeeds or fails.
 */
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
using System.Data;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Converter;
using System.Windows;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {

        #region Tableau Filters


        #endregion Tableau Filters to select fileters for Perfromance test case
        #region Tableau Marks

        private BIModel GetBiModelForCapture(PerformanceModel _model)
        {
            // All URL changes go on the object returned by Clone, and that object is what the
            // method returns.
            BIModel connModel = (BIModel)_model.BIModel.Clone();

            try
            {
                connModel.tableau_content_url = _model.PagePath;
                // For a Pulse insight the page path loses its last segment. If exactly three
                // segments then follow "/sheets/", one more is dropped. Example:
                // "a/sheets/x/y/z/w" becomes "a/sheets/x/y/z"; its tail "x/y/z" has three parts,
                // so the result is "a/sheets/x/y".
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
                // On any exception the clone is still returned, carrying whatever URL was set
                // before the failure, e.g. the full PagePath.
                Logger4Net.WriteException(ex);
            }
            return connModel;
        }

        #endregion
        #region View Browser    

        public List<string> Browser_List
        {
            // Created on first read, so callers never get null even before anything is assigned.
            get { if (_browser_list == null) { _browser_list = new List<string>(); } return _browser_list; }
            set { _browser_list = value; OnPropertyChanged(() => Browser_List); }
        }
        #endregion



        private void RefreshConnectionsAndPages()
        {
            // Runs on the thread pool so the reload does not block the UI. Busy-indicator changes
            // are dispatched back to the UI thread.
            Task.Run(() =>
            {
                try
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections");
                    });
                    // The empty list and true are passed straight to LoadBiConnections. Tree data
                    // is reloaded afterwards, so it reflects the refreshed connections.
                    Selvivik.Data.TreeModelData.Instance.LoadBiConnections(Selvivik.Data.TreeModelData.Instance.SelectedRepository, new List<string>(), true);
                    Selvivik.Data.TreeModelData.Instance.LoadTreeData(Selvivik.Data.TreeModelData.Instance.SelectedRepository);
                    // Driver pools are disposed after the reload.
                    SeleniumDriverPoolManager.Instance.DisposeAllPools();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    });
                    // The busy-cursor event is raised with IsBusy false on both the success and
                    // failure paths, so the cursor is released either way.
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
        private DelegateCommand _killBrowsers_Command;
        #endregion ShowBrowser

        /// <summary>
        /// Same sequence as RefreshConnectionsAndPages, except that it reloads database connections
        /// instead of BI connections.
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

        #endregion ShowBrowser
        private DelegateCommand _removePagesCommand;

        /// <summary>
        /// Removes the checked pages from the plan, off the UI thread (their stored test cases are
        /// dropped as they go).
        /// </summary>
        public DelegateCommand RemovePagesCommand
        {
            get
            {
                if (_removePagesCommand is null)
                {
                    // The command parameter is ignored. The removal task is started but not
                    // awaited, so Execute returns at once.
                    _removePagesCommand = new DelegateCommand(t => Task.Run(() => RemoveSelectedPages()));
                }
                return _removePagesCommand;
            }
        }

        #region ImportExportPageUrls

        private DelegateCommand _importPageUrlsCommand;

        private DelegateCommand _exportPageUrlsCommand;

        #endregion

        /// <summary>
        /// Projects an allowed format to its ID.
        /// </summary>
        private static int ValReturn(AllowedFormat r)
        {
            return r.ID;
        }

        /// <summary>
        /// Projects an allowed format to its format text.
        /// </summary>
        private static string ExportVal(AllowedFormat r)
        {
            return r.Format;
        }

        /// <summary>
        /// Keeps only formats whose software type matches that of the current _bIModel's BI type.
        /// </summary>
        private bool Export_IsSame_Connection_As_PerformanceConn(AllowedFormat r) => r.Soft_type == _bIModel.BI_Type.softwareType;

        #region Alert Message

        /// <summary>
        /// async void, so callers cannot await it and exceptions are not returned to them. The
        /// dialog is built inside Dispatch because RadWindow and TextBlock are UI elements that
        /// must be created on the UI thread.
        /// </summary>
        async static void ShowAlertMessageForJWT()
        {
            await Task.Run(() =>
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // The message text is looked up by code in the shared error-message
                    // collection, wrapped at 350 pixels and owned by the main window.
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

        /// <summary>
        /// Returns SaveTestCases' task unchanged so the caller can await it.
        /// </summary>
        private Task StartSaveTestCases()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// Raises the change for the whole collection, then clears the busy indicator.
        /// </summary>
        private void NotifyPerformanceModelCollection()
        {
            OnPropertyChanged(() => PerformanceModel_Collection);
            Is_BusyModel.SetBusyIndicator(false);
        }


        /// <summary>
        /// Also returns SaveTestCases' task as is.
        /// </summary>
        private Task StartSaveTestCasesAfterPlan()
        {
            return SaveTestCases();
        }

        /// <summary>
        /// Key matching is case-insensitive through ToUpper, so "path" and "Path" both match. A
        /// null Key would throw.
        /// </summary>
        private static bool IsPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PATH";
        }

        /// <summary>
        /// Returns the value untouched as object; the caller casts it.
        /// </summary>
        private static object GetPathValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Case-insensitive match on the run-format key, in the same way as IsPathKey.
        /// </summary>
        private static bool IsRunFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Case-insensitive match on the report-type key. The companion getter below returns the
        /// raw value.
        /// </summary>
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
