/*
 * Provides the commands the page-selection view binds to and the handlers that open dialogs for a
 * page's parameters, filters and marks. Each command is built on first access and cached in a
 * backing field, so every binding gets the same instance. The handlers take a PerformanceModel (or
 * a PerformanceRunModel), build the dialog's input from the model's ids and connection model, and
 * show a modal window. When the user accepts, the result is written back into the model as bytes
 * (PromptsData or FiltersData). Background handlers turn the busy indicator and busy-cursor event
 * on and off around their work, and send UI work through ApplicationDispatcher.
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
using Selvivik.CommonControls.Controls.DragDropTree.ViewModels;
using System.Data;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Converter;
using System.Windows;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Built once and kept in _killBrowsers_Command; it runs the same KillChromeDrivers action
        /// as KillBrowsersCommand but uses its own backing field and instance.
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

        /// <summary>
        /// Returns the task from SaveTestPlanData without awaiting it, so the caller awaits it and
        /// sees any exception it throws.
        /// </summary>
        private Task StartSaveTestPlanData()
        {
            return SaveTestPlanData();
        }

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
        /// Runs on a worker thread through Task.Run; because the method is async void, the caller
        /// cannot await it. A parameter that is not a PerformanceModel returns before the busy
        /// state is set, so nothing is shown and nothing needs resetting.
        /// </summary>
        private async void ViewOrEditParameters(object param)
        {
            await Task.Run(() =>
            {
                PerformanceModel model = param as PerformanceModel;
                if (model is null)
                {
                    return;
                }
                try
                {
                    // The busy indicator is a UI element, so it is changed through the dispatcher
                    // rather than from this worker thread.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        Is_BusyModel.SetBusyIndicator(true, SoftwareType.Tableau.Title() + " Filters && Parameters");
                    }));
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details,
                        new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = true });

                    string url = StringUtilities.GetServerUrl(model.Model_type == BIModelType.PULSE_REPORT ? BIType.Pulse : model.BIModel.BI_Type);
                    // Removes the server base URL from the page path, leaving the relative part;
                    // for example, with base "S" and path "S/view?x=1" the result is "/view?x=1".
                    // Replace removes every occurrence, not only a leading one.
                    url = model.PagePath.Replace(url, "");
                    BIModel biModel = GetBiModelForCapture(param as PerformanceModel);
                    ObservableCollection<AllowedFormat> supported_Run_Formats = GetAllowedFormats("RUNFORMAT", biModel.BI_Type);

                    // A null format list is sent as the JSON text "{}" rather than as null.
                    var json_format = supported_Run_Formats == null ? "{}" : JsonConvert.SerializeObject(supported_Run_Formats);
                    string[] url_params = url.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries);
                    // Fewer than two parts means the relative URL has no query, or has nothing on
                    // one side of "?". In that case it becomes the query of the viewer page;
                    // otherwise the fixed run options are added to its existing query.
                    if (url_params.Length < 2)
                    {
                        url = SoftwareType.Tableau.Title() + @"/ReportViewer.aspx?" + url + @"&RUNFORMAT=" + "CSV" + "&LANG=en_US&Environment.Locale=en&cut=VW&RUNFORMAT=HTML";
                    }
                    else
                    {
                        url = url + "&RUNFORMAT=" + "CSV" + "&LANG=en_US&Environment.Locale=en&cut=VW&RUNFORMAT=HTML";
                    }

                    // Argument bag handed to ReportSelectionWindow. PARAMETERJSON falls back to an
                    // empty byte array, so it is never null when no prompts have been saved.
                    Dictionary<string, object> _dict = new Dictionary<string, object>();
                    _dict["OPENPROMPT"] = "";
                    _dict["PATH"] = model.PagePath;
                    _dict["URL"] = url;
                    _dict["BITYPE"] = (model.Model_type == BIModelType.PULSAR_PAGE ? SoftwareType.Pulsar : biModel.BI_Type).Title();
                    _dict["ACTIONTYPE"] = "CHECKFORPARAMETERS";
                    _dict["PARAMETERJSON"] = model.Properties.PromptsData ?? new byte[] { };
                    _dict["RUNFORMAT"] = "HTML";
                    _dict["REPORTTYPE"] = "PROMPT";
                    _dict["SUPPORTED_FORMAT"] = Encoding.UTF8.GetBytes(json_format);
                    _dict["CONNECTIONMODEL"] = biModel;

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Processing processing_window = new Processing((model.Model_type == BIModelType.PULSAR_PAGE ? SoftwareType.Pulsar : BIType.Tableau).Title() + " Parameters");
                        processing_window.ChildWindowInstance.DialogResult = false;
                        processing_window.ChildWindowInstance.Close();

                        ReportSelectionWindow reportSelectionWindow = new ReportSelectionWindow(_dict, "Tableau");
                        reportSelectionWindow.CheckForParameters = true;
                        // The window is cast through dynamic to RadWindow so that ShowDialog
                        // returns a nullable bool; only an explicit true counts as accepted.
                        bool? result = ((RadWindow)((dynamic)reportSelectionWindow)).ShowDialog();
                        if (result.HasValue && result == true)
                        {
                            byte[] prompts_data = reportSelectionWindow.ReportGridDataContext.ReportOptionModel.PromptsData;
                            // A null prompt result keeps the previously saved PromptsData instead
                            // of clearing it.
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

                // Sits after the catch, so the busy indicator and cursor are reset whether the
                // dialog succeeded or threw.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
            });
        }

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

        /// <summary>
        /// Only a PerformanceModel opens the filters dialog; a PerformanceRunModel and any other
        /// type do nothing.
        /// </summary>
        private void ViewTableauFiltersAction(object item)
        {
            try
            {
                if (item is PerformanceRunModel _runmodel)
                {
                }
                else if (item is PerformanceModel _model)
                    DisplayTableauFilters(item as PerformanceModel, true);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Loads the saved filters from FiltersData, prepares the worksheet selection, shows the
        /// filters window modally and, on accept, serializes the edited filters back into
        /// FiltersData. With readOnly set, every filter and every filter value is pre-selected.
        /// </summary>
        private void DisplayTableauFilters(PerformanceModel _model, bool updateSubItems = false, bool readOnly = false)
        {
            try
            {
                ObservableCollection<TableauFilter> favoriteFilters = new ObservableCollection<TableauFilter>();

                // Null or empty FiltersData leaves the empty collection in place; the check below
                // also handles a deserializer result of null, such as from the JSON text "null".
                if (_model.FiltersData != null && _model.FiltersData.Length > 0)
                {
                    string filters_data = Encoding.UTF8.GetString(_model.FiltersData);
                    // FilterValueConverter is supplied so that filter values are read into their
                    // typed form on the way in.
                    favoriteFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters_data, new FilterValueConverter());
                }
                if (favoriteFilters == null)
                {
                    favoriteFilters = new ObservableCollection<TableauFilter>();
                }
                if (readOnly)
                {
                    favoriteFilters.ToList().ForEach(f =>
                     {
                         f.Selected = true;
                         f.FilterValues.ToList().ForEach(v => { v.Selected = true; });
                     });
                }

                string project_name = _model.PagePath + "/";

                if (_model.Properties.WorksheetsList.Count() > 0)
                {
                    // Every time the dialog opens, any earlier worksheet selection is cleared and
                    // replaced. With three worksheets and AssumeGlobalFilters on, only the first
                    // is selected; with it off, all three are selected.
                    _model.Properties.WorksheetsList.ToList().ForEach(w => { w.Selected = false; });
                    if (Settings.AssumeGlobalFilters)
                    {
                        _model.Properties.WorksheetsList[0].Selected = true;
                    }
                    else
                        _model.Properties.WorksheetsList.ToList().ForEach(w => { w.Selected = true; });
                }
                BIModel connModel = GetBiModelForCapture(_model);
                // Swaps the connection model for the UserCollection entry with the same
                // ActualUserName; when no entry matches, the window receives null.
                connModel = UserCollection.Where(u => u.ActualUserName == connModel.ActualUserName).FirstOrDefault();
                TableauFiltersWindow m_filters_window = new TableauFiltersWindow(favoriteFilters, connModel, project_name, _model.Properties.WorksheetsList, true, false);
                m_filters_window.IsReadOnly = readOnly;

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
                // DialogResult is read after ShowDialog returns; null or false means cancel.
                bool? result = m_filters_window.DialogResult;
                if (result.HasValue && result == true)
                {
                    ObservableCollection<TableauFilter> filters = m_filters_window.GetFiltersCollection();
                    if (filters != null)
                    {
                        // Only an accepted dialog with a non-null collection overwrites
                        // FiltersData, so cancelling keeps the stored filters. No converter is
                        // used on the way out.
                        _model.FiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filters));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// A run model opens marks for its underlying Model with updateSubItems false; a page model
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
        /// Builds a ConditionViewModel from the model's ids and saved MarksData, then asks ops to
        /// run a single mark selection for it on the UI thread.
        /// </summary>
        async void DisplayTableauMarks(PerformanceModel _model, bool updateSubItems = false)
        {
            await Task.Run(() =>
            {
                try
                {
                    ConditionViewModel ctx = new ConditionViewModel();
                    BIModel connModel = GetBiModelForCapture(_model);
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
                        ctx.FetchExistingMarkdata = _model.Properties.MarksData;
                    }
                    List<ConditionViewModel> param_list = new List<ConditionViewModel>();

                    // Only with updateSubItems true is the context queued. The run-model path
                    // therefore sets and clears the busy state without calling ops.
                    if (updateSubItems)
                    {
                        param_list.Add(ctx);
                    }

                    // Each queued context gets its own dispatched PropertyMarkSelection call; when
                    // ops is null, the ?. skips the call.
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
        /// Reacts only to AddNewItem messages; null arguments and other message types are ignored.
        /// The rebuild runs on the UI thread.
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
                // Collapses every expanded browser node and resets Browser_List to a new empty
                // list.
                this.TreeData.BrowserCollection.ToList().ForEach(b => { if (!b.IsCollapsed) b.IsCollapsed = true; });
                Browser_List = new List<string>();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Cached in _killBrowsersCommand; created on first get with the same KillChromeDrivers
        /// action as KillBrowsersCommand_Pop.
        /// </summary>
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
    }
}
