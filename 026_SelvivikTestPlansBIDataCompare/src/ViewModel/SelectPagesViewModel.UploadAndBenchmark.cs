/*
 * Adds pages to the plan's data-compare list in two ways: from a text file of page entries, or
 * from one item chosen in the browse tree. The upload path counts the file's non-blank lines,
 * parses every line on a pool thread in the format for the first connection's model type, and adds
 * the results after awaiting that work. The benchmark path runs BenchmarkAsync on a pool thread,
 * which builds at most one page model. Both paths append to DataCompareModel_Collection, mark the
 * plan as unsaved, store a step parameter and clear the busy indicator in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.Data;
using System.Runtime.CompilerServices;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Lets the user pick a .txt file and turns each of its lines into a DataCompareModel. It
        /// is async void, so the exceptions it catches are only logged and the caller never sees
        /// them.
        /// </summary>
        private async void SelectPages_UploadList()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = ".txt",
                Filter = "Text files (*.txt)|*.txt"
            };
            bool? result = dlg.ShowDialog();
            // Nothing happens unless the dialog returns true; a cancelled or closed dialog gives
            // false or null.
            if (result == true)
            {
                string[] arr = dlg.FileName.Split('.');
                // The text between the first and second dot of the chosen path must be exactly
                // txt, otherwise the method returns silently. For C:\plans\list.txt, arr[1] is
                // "txt".
                if (arr[1] != "txt") return;
                string input = dlg.FileName;
                // This reader is used only for the line count below; it is closed inside the parse
                // task that runs, and that task opens the file again with File.ReadAllLines.
                System.IO.StreamReader sr = new System.IO.StreamReader(input);
                string tLine;
                int lineCount = 0;
                // A fresh collection whose CognosParameters, SAPParameters or TableauParameters
                // are given to every model built from the file, depending on the branch.
                Selvivik.Common.Helper.KeyValCollection kvCollection = new Selvivik.Common.Helper.KeyValCollection();

                while ((tLine = sr.ReadLine()) != null)
                {
                    // Blank and whitespace-only lines are not counted toward the limit. The parse
                    // tasks still read them, but such a line has no segments, so indexing it
                    // throws and it is logged and skipped.
                    if (string.IsNullOrWhiteSpace(tLine))
                        continue;

                    lineCount++;

                }
                // A file with more than 256 non-blank lines is refused before any parsing. With
                // 300 lines, the 0xBIV031 message is formatted with 300, shown and logged, and no
                // busy indicator is set.
                if (lineCount > 256)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString());
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Fetching paths from the file...");
                // The task of the model type fills this collection; its pages then join the plan's
                // test cases, stored with the plan's next save.
                var collection = new DataCompareModelCollection();
                // parse stays null when the plan is not a DataCompare plan or the model type has
                // no branch below. The collection then stays empty, nothing is added, and the busy
                // indicator is simply cleared.
                Task parse = null;
                if (TestPlan_Details.TestType == TPType.DataCompare)
                {
                    if (BIModel_One.ModelType == BIModelType.Cognos_Report)
                    {

                        // The task is awaited below; an exception outside the per-line try
                        // block is logged there.
                        parse = Task.Run(() =>
                        {
                            string[] lines = File.ReadAllLines(dlg.FileName);
                            foreach (string line in lines)
                            {
                                try
                                {
                                    // Only the text before the first "::" is used as the path; a
                                    // line without "::" is used whole. Both the CUID and the
                                    // report name are then looked up through the Cognos service
                                    // for that path.
                                    string docId = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[0];

                                    var reportModel = new DataCompareModel();
                                    reportModel.Source_Path = docId;
                                    reportModel.Source_SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(BIModel_One, docId);
                                    reportModel.Source_Name = CognosServiceContext.Instance.GetReportName(BIModel_One, docId);
                                    reportModel.BICONN_ID_ONE = BIModel_One;
                                    reportModel.Source_Parameters = kvCollection.CognosParameters;
                                    collection.Add(reportModel);

                                }
                                catch (Exception ex)
                                {
                                    // A failing line is logged and skipped, so the rest of the
                                    // file is still parsed.
                                    Logger4Net.WriteException(ex);
                                }
                            }
                            sr.Close();
                        });
                    }


                    else if (BIModel_One.ModelType == BIModelType.SSAS_REPORT)
                    {
                        parse = Task.Run(() =>
                        {
                            string[] lines = File.ReadAllLines(dlg.FileName);
                            foreach (string line in lines)
                            {
                                try
                                {
                                    // sid_type is the first segment when splitting on single
                                    // colons, and docId is the second segment when splitting on
                                    // "::". A line with fewer segments throws here and is skipped.
                                    string sid_type = line.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    string docId = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[1];

                                    string r_path = line;

                                    var m = new DataCompareModel();

                                    // If the first segment is CUID (case and spaces ignored),
                                    // docId is taken as the CUID and the path is looked up.
                                    // Otherwise docId is taken as the path and the CUID is looked
                                    // up.
                                    if (sid_type.Trim().ToUpper() == "CUID")
                                    {
                                        m.Source_SAP_REPORT_CUID = docId;
                                        m.Source_Path = SAPBOServiceContext.Instance.GetReportID(BIModel_One, m.Source_SAP_REPORT_CUID);
                                    }
                                    else
                                    {
                                        m.Source_Path = docId;
                                        m.Source_SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(BIModel_One, docId);
                                    }

                                    // The part of the line before the first "--" is split on
                                    // underscores, and the second piece is appended to the path.
                                    // For a line starting ID::101_v2--, r_path_1 is ID::101_v2, so
                                    // "_v2" is appended.
                                    string r_path_1 = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    string[] seprator_arra = new string[] { "_" };
                                    string[] Source_Save_Name = r_path_1.Split(seprator_arra, StringSplitOptions.RemoveEmptyEntries);
                                    if (Source_Save_Name.Count() > 1)
                                    {
                                        m.Source_Path = m.Source_Path + "_" + Source_Save_Name[1];
                                    }

                                    m.BICONN_ID_ONE = BIModel_One;
                                    // The name lookup uses the CUID set above, so it must come
                                    // after the CUID/path branch.
                                    m.Source_Name = SAPBOServiceContext.Instance.GetReportName(m.BICONN_ID_ONE, m.Source_SAP_REPORT_CUID);
                                    m.Source_Parameters = kvCollection.SAPParameters;
                                    string rep_path = string.Empty;
                                    try
                                    {
                                        // The second "--" segment of the line is used as the
                                        // report path. A line without "--" throws
                                        // IndexOutOfRangeException, which is caught so that the
                                        // path is fetched from the service instead.
                                        rep_path = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                        if (string.IsNullOrEmpty(rep_path))
                                            rep_path = SAPBOServiceContext.Instance.GetReportPath(m.BICONN_ID_ONE, m.Source_SAP_REPORT_CUID);
                                    }
                                    catch (Exception)
                                    {
                                        rep_path = SAPBOServiceContext.Instance.GetReportPath(m.BICONN_ID_ONE, m.Source_SAP_REPORT_CUID);
                                    }

                                    // The report path is joined to Source_Path with "--", the same
                                    // separator that BenchmarkAsync uses for SSAS paths.
                                    if (!string.IsNullOrEmpty(rep_path))
                                        m.Source_Path = m.Source_Path + "--" + rep_path;

                                    collection.Add(m);

                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                            sr.Close();
                        });
                    }

                    else if (BIModel_One.ModelType == BIModelType.Tableau_Dashboard || BIModel_One.ModelType == BIModelType.TableauPage)
                    {

                        parse = Task.Run(() =>
                        {
                            string[] lines = File.ReadAllLines(dlg.FileName);
                            foreach (string line in lines)
                            {
                                try
                                {
                                    // Each line must hold eight "::"-separated fields in this
                                    // order: page path, project id, workbook id, user id, view id,
                                    // site id, CUID and page name. A line with fewer fields throws
                                    // and is skipped. RemoveEmptyEntries drops empty fields, so a
                                    // blank field moves the later ones left by one.
                                    string pagePath = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                    string projectid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                    string workbookid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[2];
                                    string tabuserid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[3];
                                    string viewid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[4];
                                    string siteid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[5];
                                    string sap_item_cuid = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[6];
                                    string pageName = line.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[7];

                                    var m = new DataCompareModel()
                                    {
                                        Source_Path = pagePath,
                                        BICONN_ID_ONE = BIModel_One,
                                        Source_Name = pageName,
                                        Source_Parameters = kvCollection.TableauParameters,
                                        Source_Project_Id = projectid,
                                        Source_Workbook_id = workbookid,
                                        Source_Tab_User_id = tabuserid,
                                        Source_View_id = viewid,
                                        Source_SiteId = siteid,
                                        Source_SAP_REPORT_CUID = sap_item_cuid
                                    };
                                    collection.Add(m);
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                            }
                            sr.Close();
                        });
                    }

                }
                try
                {
                    // Awaiting returns control to the UI thread, so the collection is read and the
                    // bound properties are changed only after all lines are parsed.
                    if (parse != null)
                    {
                        await parse;
                    }
                    if (collection.Count > 0)
                    {
                        // Each parsed model is passed through WithPlanConnections, and the results
                        // are added as one new batch.
                        DataCompareModel_Collection.Add(new DataCompareModelCollection(collection.Select(WithPlanConnections)));
                        OnPropertyChanged(() => DataCompareModel_Collection);
                        // Has_UnsavedData and the step parameter let the added pages be saved with
                        // the plan.
                        TestPlan_Details.Has_UnsavedData = true;
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                finally
                {
                    // Runs on success, on failure and when nothing was parsed, so the indicator
                    // set earlier is always cleared.
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        /// <summary>
        /// Method to Benchmark the selected Pages in List Grid.
        /// Benchmarks the pages, i.e., will add all the latest version of selected pages to the Benchmark collection.
        /// </summary>
        /// <param name="model"></param>
        private async void SelectPages_Benchmark(BIModel model)
        {
            // Benchmarks the given tree item on a pool thread and appends the resulting page. Both
            // the view-model busy indicator and the busy-cursor event are switched on here and off
            // in the finally block.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs
            {
                Data = TestPlan_Details,
                IsBusy = true
            });
            try
            {
                // Task.Run unwraps the Task returned by BenchmarkAsync, so collection is the
                // finished result. BenchmarkAsync does not await anything, so all of its work runs
                // on the pool thread.
                DataCompareModelCollection collection = await Task.Run(() => BenchmarkAsync(model));
                if (collection != null && collection.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Info, string.Format("Found : {0} pages.", collection.Count));
                    DataCompareModel_Collection.Add(collection);
                    OnPropertyChanged(() => DataCompareModel_Collection);
                    Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", collection.Count));
                    TestPlan_Details.Has_UnsavedData = true;
                    // Unlike the upload path, this stores the whole test plan as the step
                    // parameter rather than the page collection.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan_Details);
                    Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0} pages.", collection.Count));
                }
                else
                {
                    // An empty result, for example from a root, server or folder item or from a
                    // failure inside BenchmarkAsync, shows and logs the 0xBIV027 message instead.
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                }
            }
            catch (OperationCanceledException ex)
            {
                // A cancellation is logged as an aborted run of this plan before the exception
                // itself is logged.
                Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", TestPlan_Details.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The property change is raised again here, so bindings refresh even when an
                // exception stopped the code above.
                OnPropertyChanged(() => DataCompareModel_Collection);
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan_Details, new CommonEventArgs
                {
                    Data = TestPlan_Details,
                    IsBusy = false
                });
            }
        }

        /// <summary>
        /// Builds a collection with at most one page model for the given tree item. It returns an
        /// empty collection for container items, for types not listed below and after any logged
        /// exception.
        /// </summary>
        private async Task<DataCompareModelCollection> BenchmarkAsync(BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();
            DataCompareModelCollection collection = new DataCompareModelCollection();

            try
            {
                // Root, server and folder items hold no page themselves, so nothing is benchmarked
                // for them.
                if (model.ModelType == BIModelType.Root || model.ModelType == BIModelType.Server || model.ModelType == BIModelType.Folder)
                {
                    return collection;
                }

                if (model.ModelType == BIModelType.Cognos_Report || model.ModelType == BIModelType.SSRS_REPORT || model.ModelType == BIModelType.BOBJ_REPORT
                    || model.ModelType == BIModelType.SSAS_REPORT || model.ModelType == BIModelType.Tableau_Dashboard || model.ModelType == BIModelType.TableauPage)
                {
                    var reportModel = new DataCompareModel()
                    {
                        Source_Path = model.Paths,
                        Source_SAP_REPORT_CUID = model.sap_item_CUID,
                        Source_Name = model.Name,
                        BICONN_ID_ONE = model
                    };
                    // The connection set in the initializer is replaced by the entry in
                    // UserCollection_One whose ActualUserName matches the item's. If none matches,
                    // the session copies below throw and are ignored, and the later softwareType
                    // checks throw into the outer catch, so the collection is returned empty.
                    reportModel.BICONN_ID_ONE = reportModel.UserCollection_One.Where(u => u.ActualUserName == model.ActualUserName).FirstOrDefault();
                    try
                    {
                        reportModel.BICONN_ID_ONE.SessionId = model.SessionId;
                        reportModel.BICONN_ID_ONE.wSession = model.wSession;
                    }
                    catch
                    {
                    }


                    //Path includes the parent path so separate that with --
                    if (reportModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.SSAS)
                    {
                        // For SSAS, the parent path is appended after "--". With Paths "P" and
                        // Parent_Paths "/M", the result is "P--/M". If the item has no
                        // Parent_Paths but its parent has "/M", the result is "P--/M//N", where N
                        // is the item's Name.
                        if (String.IsNullOrEmpty(model.Parent_Paths))
                        {
                            if (model.Parent != null)
                            {
                                if (!string.IsNullOrEmpty(model.Parent.Parent_Paths))
                                    reportModel.Source_Path = reportModel.Source_Path + "--" + model.Parent.Parent_Paths + "//" + model.Name;
                            }
                        }
                        else
                            reportModel.Source_Path = reportModel.Source_Path + "--" + model.Parent_Paths;
                    }

                    //Added for cognos
                    if (reportModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS && !String.IsNullOrEmpty(reportModel.Source_Path) && String.IsNullOrEmpty(reportModel.Source_Project_Id))
                    {
                        // For Cognos, the CUID is looked up from the path, but only when a path
                        // exists and no project id is set.
                        reportModel.Source_SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(reportModel.BICONN_ID_ONE, reportModel.Source_Path);
                    }
                    if (reportModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // For Tableau, the path becomes the content URL, and the item's workbook,
                        // project, view, worksheet, site and user ids are copied. These are the
                        // same fields that the upload file fills for Tableau pages.
                        reportModel.Source_Path = model.tableau_content_url;
                        reportModel.Source_tableau_content_url = model.tableau_content_url;
                        reportModel.Source_Workbook_id = model.Workbook_id;
                        reportModel.Source_Project_Id = model.Project_Id;
                        reportModel.Source_View_id = model.View_id;
                        reportModel.Source_worksheet_id = model.Worksheet_Id;
                        reportModel.Source_SiteId = model.SiteId;
                        reportModel.Source_Tab_User_id = model.Tab_UserId;
                    }
                    if (reportModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.SAP_FioriDesign)
                    {
                        // For SAP Fiori, the item's name is used as the path.
                        reportModel.Source_Path = model.Name;
                    }
                    collection.Add(reportModel);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return collection;
        }
    }
}
