/*
 * Handles the shared EventsHandler events for one open test plan, and saves, exports and closes
 * that plan's pages. Each handler first checks that the event belongs to this plan, by the
 * TestPlan_Details id or by its name compared without regard to case, because every open plan
 * receives the same events. Grid rows in DataCompareModel_Collection are edited in place and
 * flagged IsDirty. SaveAction later stores new or dirty rows as test cases before it stores the
 * plan, so the Run_Order and Total_Count changes made for each row are in the plan when it is
 * written. Closing cancels Task_Canceller, tears down the data and disposes the view model, in
 * that order.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Data;
using System.Diagnostics;
using Microsoft.Win32;
using Selvivik.Common.Behaviors;
using Microsoft.PowerBI.Api.Models;
using System.Data;
using System.Web;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Private Methods

        /// <summary>
        /// The duplicate request is handled only by the view model whose plan id matches. Work is
        /// dispatched because the event may arrive off the UI thread.
        /// </summary>
        private void EventsHandler_DuplicateTestCaseEvent(object sender, CommonEventArgs e)
        {
            try
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Only the ids are compared, so a duplicate raised for a row of another plan
                    // is left to that plan's own view model.
                    if (((DataCompareModel)e.Data).TestplanId == TestPlan_Details.Id)
                    {
                        // After cloning, connections and source and target data are assigned again
                        // from the original, so the duplicate points to the same connection and
                        // data objects.
                        var Newmodel = ((DataCompareModel)e.Data).Clone();
                        Newmodel.BICONN_ID_ONE = ((DataCompareModel)e.Data).BICONN_ID_ONE;
                        Newmodel.BICONN_ID_TWO = ((DataCompareModel)e.Data).BICONN_ID_TWO;
                        Newmodel.DBCONN_ID_ONE = ((DataCompareModel)e.Data).DBCONN_ID_ONE;
                        Newmodel.DBCONN_ID_TWO = ((DataCompareModel)e.Data).DBCONN_ID_TWO;
                        Newmodel.Source_Data = ((DataCompareModel)e.Data).Source_Data;
                        Newmodel.Target_Data = ((DataCompareModel)e.Data).Target_Data;
                        // Duplicate_TestCaseAction receives the clone carrying the shared
                        // references. The row in e.Data is not changed here.
                        Duplicate_TestCaseAction(Newmodel);
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the event source never sees them.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Replaces text in one column of the selected grid rows after the user fills in the
        /// replace dialog. e.Name carries the header of the clicked column and e.Tag carries the
        /// plan name.
        /// </summary>
        private void EventsHandler_OnReplaceGridTextChanged(object sender, CommonEventArgs e)
        {
            // A null Tag or Name makes the calls below throw, and the catch then logs the
            // exception with nothing replaced.
            try
            {
                // Replace requests carry the plan name in Tag. Other open plans ignore the event,
                // comparing names without regard to case.
                if (!TestPlan_Details.Name.Equals(e.Tag.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                // The header is trimmed, so " Source Path " still matches. Every comparison below
                // upper-cases it, so "source path" matches too.
                string action = e.Name.Trim().ToString();

                // Only these eight column headers open the replace dialog. Other headers do
                // nothing.
                if (action.ToUpper() == "SOURCE PATH" || action.ToUpper() == "SOURCE" || action.ToUpper() == "SOURCE REPORT" || action.ToUpper() == "SOURCE PARAMETERS" || action.ToUpper() == "TARGET PATH" || action.ToUpper() == "TARGET" || action.ToUpper() == "TARGET REPORT" || action.ToUpper() == "TARGET PARAMETERS")
                {
                    // The dialog is given this view model as its DataContext, and FindWhat,
                    // ReplaceWith and MatchCase are read from this same view model after the
                    // dialog closes.
                    RadWindow Window = new RadWindow();

                    Window.Content = new TextReplace() { DataContext = this };
                    Window.Height = 300;
                    Window.Width = 440;
                    Window.ResizeMode = ResizeMode.NoResize;
                    Window.Header = "Replace Text";
                    Window.Owner = System.Windows.Application.Current.MainWindow;
                    Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    // ShowDialog blocks until the dialog closes, so DialogResult is read
                    // afterwards.
                    Window.ShowDialog();
                    Window.Closed += (object s, WindowClosedEventArgs f) =>
                    {
                    };

                    // DialogResult.Value throws if the dialog closed without a result being set.
                    if (Window.DialogResult.Value)
                    {
                        // FindWhat.ToString() throws when FindWhat is null, which ends the handler
                        // in the catch before any row is touched.
                        string replacetext = FindWhat.ToString();
                        string with = ReplaceWith.ToString();
                        // MatchCase picks Replacesensitive or ReplaceInsensitive for every field
                        // in whichever branch runs below.
                        bool casesensitive = MatchCase;

                        // Replacement applies only to selected rows. With none selected, nothing
                        // changes.
                        var select = DataCompareModel_Collection.Where(d => d.IsSelected == true).ToList();

                        // "SOURCE PATH" and "SOURCE" do the same work: both change the path and
                        // the Tableau content URL together.
                        if (action.ToUpper() == "SOURCE PATH")
                        {
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Source_Path = item.Source_Path.Replacesensitive(FindWhat, ReplaceWith);
                                    item.Source_tableau_content_url = item.Source_tableau_content_url.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Source_Path = item.Source_Path.ReplaceInsensitive(FindWhat, ReplaceWith);
                                    item.Source_tableau_content_url = item.Source_tableau_content_url.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                // Marking rows dirty makes SaveTestCases store them on the next
                                // save.
                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "SOURCE")
                        {
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Source_Path = item.Source_Path.Replacesensitive(FindWhat, ReplaceWith);
                                    item.Source_tableau_content_url = item.Source_tableau_content_url.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Source_Path = item.Source_Path.ReplaceInsensitive(FindWhat, ReplaceWith);
                                    item.Source_tableau_content_url = item.Source_tableau_content_url.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "SOURCE REPORT")
                        {
                            // For the report columns only the report name changes. Path and
                            // content URL stay as they are.
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Source_Name = item.Source_Name.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Source_Name = item.Source_Name.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "SOURCE PARAMETERS")
                        {
                            // Parameters are held as one string and replaced as a whole, so a
                            // match can span the boundary between two parameter pairs.
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Source_Parameters = item.Source_Parameters.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Source_Parameters = item.Source_Parameters.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "TARGET PATH")
                        {
                            // The target branches mirror the source branches field for field,
                            // working on the Target_ properties.
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Target_Path = item.Target_Path.Replacesensitive(FindWhat, ReplaceWith);
                                    item.Target_tableau_content_url = item.Target_tableau_content_url.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Target_Path = item.Target_Path.ReplaceInsensitive(FindWhat, ReplaceWith);
                                    item.Target_tableau_content_url = item.Target_tableau_content_url.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "TARGET")
                        {
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Target_Path = item.Target_Path.Replacesensitive(FindWhat, ReplaceWith);
                                    item.Target_tableau_content_url = item.Target_tableau_content_url.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Target_Path = item.Target_Path.ReplaceInsensitive(FindWhat, ReplaceWith);
                                    item.Target_tableau_content_url = item.Target_tableau_content_url.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "TARGET REPORT")
                        {
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Target_Name = item.Target_Name.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Target_Name = item.Target_Name.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                        else if (action.ToUpper() == "TARGET PARAMETERS")
                        {
                            foreach (var item in select)
                            {
                                if (casesensitive)
                                {
                                    item.Target_Parameters = item.Target_Parameters.Replacesensitive(FindWhat, ReplaceWith);
                                }
                                else
                                {
                                    item.Target_Parameters = item.Target_Parameters.ReplaceInsensitive(FindWhat, ReplaceWith);
                                }

                                item.IsDirty = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only. Rows already changed before the failure keep their new text and
                // their IsDirty flag.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves the plan's new and changed pages as test cases, then the plan itself.
        /// </summary>
        private async void SaveAction(string type = "")
        {
            // The two saves are awaited in order. New test case ids are appended to Run_Order in
            // SaveTestCases, and SaveTestPlanData then stores the plan with them. As async void,
            // SaveAction cannot be awaited by its caller, and both saves log their own exceptions.
            await SaveTestCases();
            await SaveTestPlanData();
        }

        /// <summary>
        /// Builds the link for the source side only, from BICONN_ID_ONE. For an unknown software
        /// type the result is empty.
        /// </summary>
        public string GetReportOrDashboardUrl(DataCompareModel model)
        {
            // Each handled software type starts from a connection URL and appends the source
            // page's path, name and parameters. The string is returned as built and is not checked
            // as a URI.
            string url = string.Empty;

            if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.OBIEE)
            {
                if (model.BICONN_ID_ONE.IsSeleniumConnection && model.BICONN_ID_ONE.UseCustomCredentials)
                {
                    // Everything from the first '?' on is dropped, so "base?x=1" becomes "base"
                    // before the OBIEE query is added.
                    url = model.BICONN_ID_ONE.Additional_url.Split('?').FirstOrDefault();
                }
                else
                {
                    url = model.BICONN_ID_ONE.Url.Split('?').FirstOrDefault();
                }

                // Source_Parameters is appended raw, without encoding, so it has to be in query
                // form already, such as "a=1&b=2".
                url = url + "?Go&Path=" + HttpUtility.UrlEncode(model.Source_Path) + "&" + model.Source_Parameters + "& Page = " + HttpUtility.UrlEncode(model.Source_Name) + "&Action=Navigate&format=csv&ReportType=Report";
            }
            else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                if (model.BICONN_ID_ONE.IsSeleniumConnection && model.BICONN_ID_ONE.UseCustomCredentials)
                {
                    // The base is the text before "BOE" or "InfoViewApp". Both markers are
                    // case-sensitive here, while the checks below upper-case the URL.
                    url = model.BICONN_ID_ONE.Additional_url.Split(new[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
                else
                {
                    // Split with RemoveEmptyEntries returns the non-empty pieces between markers,
                    // and only the first is kept. For "h/BOE/x" the base is "h/", and for a URL
                    // with neither marker the whole URL is kept.
                    url = model.BICONN_ID_ONE.Url.Split(new[] { "BOE", "InfoViewApp" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }

                // When neither marker is present, only the base is kept, and parameters may still
                // be appended.
                if (model.BICONN_ID_ONE.Url.ToUpper().Contains("INFOVIEWAPP"))
                {
                    // In the InfoView form the OpenDocument path goes straight after the base. The
                    // CUID and the path are trimmed and then escaped with Uri.EscapeDataString.
                    url = url + "OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + (Uri.EscapeDataString(model.Source_SAP_REPORT_CUID.Trim())) + "&ReportPath=" + (Uri.EscapeDataString(model.Source_Path.Trim())) + "&sRefresh=Y";
                }
                else if (model.BICONN_ID_ONE.Url.ToUpper().Contains("BOE"))
                {
                    // The BOE segment is written back here, because the split removed it from the
                    // base.
                    url = url + "BOE/OpenDocument/opendoc/openDocument.jsp?sIDType=CUID&iDocID=" + (Uri.EscapeDataString(model.Source_SAP_REPORT_CUID.Trim())) + "&ReportPath=" + (Uri.EscapeDataString(model.Source_Path.Trim())) + "&sRefresh=Y";
                }

                // Parameters are joined with '&' only when present, so an empty Source_Parameters
                // adds nothing to the URL.
                if (!string.IsNullOrEmpty(model.Source_Parameters))
                {
                    url = url + "&" + model.Source_Parameters;
                }
            }
            else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS)
            {
                // The whole Cognos connection URL is used as the base, including any query it
                // already has, and the cognosViewer query is appended after it.
                url = model.BICONN_ID_ONE.Url;

                // A Cognos path may carry "--" with a suffix, and only the first part goes into
                // the URL. Name and path are URL-encoded here.
                var reportpath = model.Source_Path.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];

                // Example: a Source_Path of "Team/Sales--2" is cut to "Team/Sales" and encoded as
                // "Team%2FSales". A path that is empty or made only of "--" leaves no piece, so
                // indexing with [0] throws.
                url = url + "?b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(reportpath) + "&ui.name=" + System.Net.WebUtility.UrlEncode(model.Source_Name) +
                                "&run.outputFormat=&ui.toolbar=false&ui.header=false";

                if (!string.IsNullOrEmpty(model.Source_Parameters))
                {
                    url = url + "&" + model.Source_Parameters;
                }
            }
            else if (model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Only the URL comes from BIModel_One. The choice between Additional_url and Url
                // still follows the flags on the model's own BICONN_ID_ONE.
                if (model.BICONN_ID_ONE.IsSeleniumConnection && model.BICONN_ID_ONE.UseCustomCredentials)
                {
                    // Tableau uses BIModel_One, the plan's connection, not the model's own
                    // BICONN_ID_ONE.
                    url = BIModel_One.Additional_url;
                }
                else
                {
                    url = BIModel_One.Url;
                }

                // The tableau_content_url query value is filled from Source_Tab_User_id.
                url = url + "?&PagePath=" + HttpUtility.UrlEncode(model.Source_Path) + "&model_type=" + HttpUtility.UrlEncode(model.Model_type.ToString()) + "&SAP_ITEM_CUID=" + HttpUtility.UrlEncode(model.Source_SAP_REPORT_CUID) + "&PageName=" + HttpUtility.UrlEncode(model.Source_Name) + "&tableau_content_url=" + HttpUtility.UrlEncode(model.Source_Tab_User_id) + "&Project_Id=" + model.Source_Project_Id + "&Workbook_id=" + model.Source_Workbook_id + "&Tab_User_id=" + model.Source_Tab_User_id + "&View_id=" + model.Source_View_id + "&SiteId=" + model.Source_SiteId + "&" + model.Source_Parameters;
            }

            // Any software type without a branch above, such as POWER_BI or SQLServer, returns the
            // empty string.
            return url;
        }

        /// <summary>
        /// Writes one URL per selected row to a text file in selection order. With nothing
        /// selected, an alert is shown and no file is written.
        /// </summary>
        private void ExportPageUrls()
        {
            try
            {
                // Rows are written in collection order, filtered by IsSelected.
                var selected = DataCompareModel_Collection.Where(d => d.IsSelected == true).ToList();

                if (selected.Count == 0)
                {
                    // The alert text is looked up by code in the shared message collection and
                    // wrapped at a width of 350.
                    RadWindow.Alert(new DialogParameters { Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString() }, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });

                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV030").ToString());
                    return;
                }

                // The busy state is set before the save dialog opens, so it stays on while the
                // user picks a file. The finally block clears it on every path, including a
                // cancelled dialog.
                Is_BusyModel.SetBusyIndicator(true, $"Exporting selected dashboards/reports..");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = true });
                Logger4Net.Write(LogLevel.Debug, $"Exporting selected dashboards/reports..");

                // The dialog filter offers only .txt files, and the user chooses the file name.
                var SaveFile = new SaveFileDialog
                {
                    DefaultExt = "*.txt|*.TXT",
                    Filter = ($"Documents ({".txt"})|*{".txt"}")
                };

                // ShowDialog returns false when the user cancels, and then no file is created.
                if (SaveFile.ShowDialog().Value)
                {
                    // FileMode.Create truncates an existing file that has the same name.
                    using (var fileStream = new FileStream(SaveFile.FileName, FileMode.Create, FileAccess.Write))
                    {
                        // The writer is flushed before the stream closes, otherwise buffered lines
                        // would be lost.
                        StreamWriter sw = new StreamWriter(fileStream);
                        foreach (var item in selected)
                        {
                            string line = string.Empty;
                            // Rows whose software type has no URL form write an empty line, so
                            // line n of the file still belongs to the nth selected row.
                            line = GetReportOrDashboardUrl(item);

                            sw.WriteLine(line);
                        }

                        sw.Flush();
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The early return for an empty selection also passes through here, so the
                // indicator is cleared even though it was never set.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }

        /// <summary>
        /// Returns false when no cancellation source exists.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            bool result = false;

            if (Task_Canceller != null)
            {
                // This turns true once OnTPClosed calls Cancel on the same source.
                return Task_Canceller.IsCancellationRequested;
            }

            return result;
        }

        /// <summary>
        /// Handles close only for this plan. Unsaved data asks the user; on application close,
        /// closing is refused and flagged so the caller can ask.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            // Events whose Data is not a TestPlan are ignored, and e.Close is left untouched for
            // them.
            if (e.Data != null && e.Data is TestPlan)
            {
                var TP = (TestPlan)e.Data;
                // Both id and name must match. An event with the same id but a different name
                // leaves this plan open.
                if (TestPlan_Details != null && TP.Id == TestPlan_Details.Id && TP.Name == TestPlan_Details.Name)
                {
                    // Close defaults to true, and the branches below can turn it off.
                    e.Close = true;
                    if (TestPlan_Details.Has_UnsavedData)
                    {
                        // A close of this plan alone asks the user now. An application close
                        // defers the question to the caller.
                        if (!e.isApplicationClose)
                        {
                            var Parameters = new DialogParameters();
                            Parameters.Owner = System.Windows.Application.Current.MainWindow;
                            Parameters.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            // The confirmation text is looked up by message code from the shared
                            // collection.
                            Parameters.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();

                            Parameters.Closed = (object s, WindowClosedEventArgs args) =>
                            {
                                // Only an explicit OK allows closing. Cancel or dismissing the
                                // dialog keeps the plan open with unsaved data.
                                if (args.DialogResult.GetValueOrDefault() && args.DialogResult.HasValue)
                                {
                                    e.Close = true;
                                    TestPlan_Details.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    TestPlan_Details.Has_UnsavedData = true;
                                }
                            };

                            // Confirm does not block, so the check of e.Close below runs before
                            // the user answers and sees the value set before the dialog.
                            RadWindow.Confirm(Parameters);
                        }
                        else
                        {
                            // No dialog is shown here. HasUnsavedData tells the caller that this
                            // plan blocked the close.
                            TestPlan_Details.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }

                    // Closing cancels running work first, then tears down data and disposes this
                    // view model.
                    if (e.Close)
                    {
                        // The null-conditional skips the cancel when no cancellation source was
                        // ever created.
                        Task_Canceller?.Cancel();
                        UnInitializeData();
                        // Dispose clears the row collection and disposes CurrentStep, so nothing
                        // may use this view model after it has closed.
                        this.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the managed cleanup and then suppresses finalization, because cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing twice skips the managed cleanup, but the base dispose is called each time.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Rows are cleared before CurrentStep is disposed.
                    DataCompareModel_Collection.Clear();
                    CurrentStep.Dispose();
                }
            }

            // The flag is set on every call, so only the first call with disposing true clears the
            // rows.
            disposed = true;
            base.Dispose(disposing);
        }

        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.TypeId == EventArgType.BusyIndicator_OFF)
                {
                    // The BusyIndicator_OFF event returns early unless it names this plan, and it
                    // does nothing more even when it does. Every other event type clears this
                    // plan's busy state.
                    if (string.IsNullOrEmpty(e.Name) || !TestPlan_Details.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                }
                else
                {
                    // Any event type other than BusyIndicator_OFF turns this plan's indicator and
                    // cursor off, whatever plan it names.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
                }
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async Task SaveTestCases()
        {
            // The whole loop runs on a thread-pool thread. The lambda contains no await, so the
            // returned task completes when the loop ends, and the events below are raised from
            // that thread.
            await Task.Run(async () =>
            {
                try
                {
                    // Only new or dirty rows are saved. When none match, nothing is stored and no
                    // event is raised.
                    var tcs = DataCompareModel_Collection.Where(e => (e.Id == 0) || (e.IsDirty)).ToList();
                    if (tcs.Count > 0)
                    {
                        // Each row is stored separately. A failure on one row raises an error
                        // event and the loop goes on with the next.
                        foreach (var DataCompare_Model in tcs)
                        {
                            // A row whose serialized string is null keeps it null. Only rows that
                            // already carry a string have it refreshed from the current
                            // Source_Data object.
                            if (DataCompare_Model.Source_Data_String != null)
                            {
                                var sourceData = DataCompare_Model.Source_Data;
                                DataCompare_Model.Source_Data_String = JsonConvert.SerializeObject(DataCompare_Model.Source_Data);
                            }

                            if (DataCompare_Model.Target_Data_String != null)
                            {
                                var targetData = DataCompare_Model.Target_Data;
                                DataCompare_Model.Target_Data_String = JsonConvert.SerializeObject(DataCompare_Model.Target_Data);
                            }

                            // An Id of 0 means the row has never been stored, so it is added. Any
                            // other id edits the stored test case.
                            if (DataCompare_Model.Id == 0)
                            {
                                // A null result from AddTestCase counts as a failed add.
                                var TestCaseResult = AddTestCase(DataCompare_Model);

                                if (TestCaseResult != null)
                                {
                                    // The row takes the new id, so the next save edits it instead
                                    // of adding it again.
                                    DataCompare_Model.Id = TestCaseResult.Id;
                                    // The new id is appended to the comma-separated run order.
                                    // Example: "" with id 42 gives "42", and "12,17" with id 42
                                    // gives "12,17,42".
                                    TestPlan_Details.Run_Order = TestPlan_Details.Run_Order != string.Empty && TestPlan_Details.Run_Order != null ? TestPlan_Details.Run_Order + "," + TestCaseResult.Id : TestCaseResult.Id.ToString();

                                    // Report_Count and the plan's Total_Count each go up by one
                                    // for every successful add or edit, including repeated edits
                                    // of the same row.
                                    DataCompare_Model.Report_Count = DataCompare_Model.Report_Count + 1;

                                    int count = DataCompare_Model.Report_Count;
                                    DataCompare_Model.Report_Count = count;
                                    TestPlan_Details.Total_Count = TestPlan_Details.Total_Count + 1;

                                    // Example: a stored name "Sales" with id 42 gives the display
                                    // name "Sales(42)".
                                    DataCompare_Model.TestcaseName = TestCaseResult.Name + "(" + TestCaseResult.Id + ")";
                                    DataCompare_Model.TestplanId = TestPlan_Details.Id;
                                    DataCompare_Model.TestplanName = TestPlan_Details.Name;
                                    // Null comparison values default to "[]", an empty JSON array.
                                    if (DataCompare_Model.Source_Value == null)
                                    {
                                        DataCompare_Model.Source_Value = "[]";
                                    }

                                    if (DataCompare_Model.Target_Value == null)
                                    {
                                        DataCompare_Model.Target_Value = "[]";
                                    }

                                    DataCompare_Model.IsDirty = false;

                                    // A RaiseOnChange with no Name is the success event. The
                                    // failure branches pass ERRORMESSAGE together with a message.
                                    EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model });
                                }
                                else
                                {
                                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007"));
                                    EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007") });
                                    // Each failing row also raises its own busy-off event, besides
                                    // the single one after the loop.
                                    EventsHandler.RaiseBusyIndicatorOnOff(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, IsBusy = false });
                                }
                            }
                            else
                            {
                                // EditTestCase returns false on failure, and the row then keeps
                                // IsDirty, so the next save tries it again.
                                if (EditTestCase(DataCompare_Model))
                                {
                                    DataCompare_Model.Report_Count = DataCompare_Model.Report_Count + 1;

                                    int count = DataCompare_Model.Report_Count;
                                    DataCompare_Model.Report_Count = count;
                                    TestPlan_Details.Total_Count = TestPlan_Details.Total_Count + 1;

                                    DataCompare_Model.IsDirty = false;
                                    EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model });
                                }
                                else
                                {
                                    EventsHandler.RaiseOnChange(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004").ToString() });
                                    EventsHandler.RaiseBusyIndicatorOnOff(DataCompare_Model, new CommonEventArgs { Data = DataCompare_Model, IsBusy = false });
                                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV004"));
                                }
                            }

                            // This info line is logged for every row, including rows whose add or
                            // edit failed.
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020").ToString());
                        }

                        // A null sender clears the busy indicator once after all rows.
                        EventsHandler.RaiseBusyIndicatorOnOff(null, new CommonEventArgs { Data = null, IsBusy = false });

                        // After saving, the pager is moved to the row with the lowest ordinal.
                        var Current_TC = DataCompareModel_Collection.OrderBy(c => c.Ordinal).FirstOrDefault();
                        // Null only when the collection has no rows at this point.
                        if (Current_TC != null)
                        {
                            EventsHandler.RaiseShowRelevantPageinPager(Current_TC, new CommonEventArgs { Data = Current_TC });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A throw escaping the per-row branches, for example from AddTestCase or
                    // EditTestCase, ends the loop. Later rows are not saved, and one error event
                    // with null data is raised.
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007"));
                    EventsHandler.RaiseOnChange(null, new CommonEventArgs { Data = null, Name = BIDataCompareConstants.ERRORMESSAGE, Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV007") });
                }
            });
        }

        private async Task SaveTestPlanData()
        {
            // Task.Run is started at once and awaited at the end, so the caller resumes only after
            // the plan is stored or the attempt fails.
            var result = Task.Run(() =>
            {
                try
                {
                    // Nothing is stored unless the plan is flagged as having unsaved data. The
                    // flag itself is not cleared here.
                    if (TestPlan_Details.Has_UnsavedData)
                    {
                        string JSonData = string.Empty;
                        // The plan is serialized before Description is normalised below, so the
                        // stored JSON still carries a null Description when it was null.
                        JSonData = JsonConvert.SerializeObject(this.TestPlan_Details, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.Objects,
                            TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
                        });

                        if (!string.IsNullOrEmpty(JSonData))
                        {
                            // Ensure Description is never NULL
                            if (string.IsNullOrEmpty(TestPlan_Details.Description))
                            {
                                TestPlan_Details.Description = string.Empty;
                            }

                            // The plan is stored in the repository; a failed update throws into
                            // the catch below.
                            Selvivik.Data.TestPlanManager.UpdateToDatabase(TestPlan_Details);
                            // The info message is logged only after UpdateToDatabase returns
                            // without throwing.
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, GlobalSharedData.Instance.InfoMessageCodeCollection.GetMessage("0xBIV020"));
                            // The "TestPlanSaved" event uses the plan name as its tag, the
                            // same key other handlers here compare to filter by plan.
                            EventsHandler.RaiseOnChange(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, Name = "TestPlanSaved", Tag = TestPlan_Details.Name });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });

            // Exceptions are caught inside the task, so awaiting it never throws here.
            await result;
        }

        private void BrowseAndAddPagesRed(object obj)
        {
            try
            {

                // Page control is shown only in mapping mode. The busy state is always cleared in
                // finally.
                if (Is_Mapping)
                {
                    // Is_PageControl is only ever set to true here and is not reset.
                    this.Is_PageControl = true;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Raising the change for the collection makes the bindings on
                // DataCompareModel_Collection read it again, on every path.
                this.OnPropertyChanged<DataCompareModelCollection>(() => DataCompareModel_Collection);

                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs { Data = TestPlan_Details, IsBusy = false });
            }
        }
        #endregion Private Methods
    }
}
