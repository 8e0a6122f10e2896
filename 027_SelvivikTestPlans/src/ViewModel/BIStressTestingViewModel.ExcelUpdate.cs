/*
 * Imports stress-test report definitions from a comma-separated text file into the scheduler's
 * report collection. HandleUpdateReportFromExcel either hands off to the advanced path or asks the
 * user for a file. It then reads the header, turns each data row into a StressModel with the help
 * of SplitCsvLine, and collects the results before it touches any existing state.
 * IsNedToAddNewReports decides between two modes: the new models are appended, or
 * RemoveExistingReportsBeforeCurrentRun runs first and matching earlier Tableau reports are
 * dropped from Workspace.This.Master.BIModelList before the new models are added. Every created
 * model shares the BIModel of one ResultValidationsModel that is filled from the ramp-up setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Data;
using System.Web;
using Selvivik.Lib;
using System.IO;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;

using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.Model.Validate;
using Selvivik.Common.Data;

using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Entry point for the import command; the command parameter is not read. Because the
        /// method is async void, an exception that escapes it is not returned to the caller, so the
        /// parsing is wrapped in try/catch blocks that log errors and stop.
        /// </summary>
        private async void HandleUpdateReportFromExcel(object commandParameter)
        {
			// With advanced scheduling on, the whole import belongs to
			// HandleUpdateReportFromExcelAdvanced, and none of the steps below run.
			if(IsAdvancedSchedulingEnabled){
                await HandleUpdateReportFromExcelAdvanced();
                return;
            }
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel (.csv)|*.csv" + "|Excel Files (*.xls)|*.xls";
            dialog.DefaultExt = "csv, .xls";
            // The shared IsOpenDialogInUse flag keeps a second file dialog from opening while one
            // is shown; a repeated command is ignored rather than queued.
            if (WindowUtil.IsOpenDialogInUse == true)
            {
                return;
            }
            // The flag is set just before the modal ShowDialog call and cleared as soon as it
            // returns, so it is true only while the dialog is open.
            WindowUtil.IsOpenDialogInUse = true;
            var treeViewBidesigns = dialog.ShowDialog(WindowUtil.GetActiveWindow());
            WindowUtil.IsOpenDialogInUse = false;
            if (treeViewBidesigns == true)
            {
                var defaultReportFileName = string.Empty;
                // These per-type lists are snapshots taken before the import changes anything.
                // Later lookups and removals work from these lists, not from the live BIModelList.
                List<BIModel> rawData_prev_runs = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.TABLEAU_STRESS_MODEL).ToList();
                List<BIModel> rawData_jasper = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.JASPER_STRESS_MODEL).ToList();
                List<BIModel> rawData_pbi = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.PBI_STRESS_MODEL).ToList();
                List<BIModel> rawData_bex = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.BW_STRESS_MODEL).ToList();
                List<BIModel> rawData_cognos = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.COGNOS_STRESS_MODEL).ToList();
                List<BIModel> rawData_qlikview = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.QLIKVIEW_STRESS_MODEL).ToList();
                List<BIModel> rawData_qliksense = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.QLIKSENSE_STRESS_MODEL).ToList();
                List<BIModel> rawData_other = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.UNKNOWN_BI_STRESS_MODEL).ToList();
                List<BIModel> rawData_SAPHana = Workspace.This.Master.BIModelList.Where(p => p.BIModelType == BIModelType.SAPHANA_STRESS_MODEL).ToList();
                // Append mode is the default; when IsNedToAddNewReports gives a value, that value
                // chooses between appending (true) and replacing (false).
                bool addNewReports = true;
                if (IsNedToAddNewReports() != null)
                {
                    addNewReports = IsNedToAddNewReports();
                }
                List<BIModel> models = new List<BIModel>();
                try
                {
                List<string> lines = File.ReadAllLines(dialog.FileName).ToList();
                // The first line is the header; columns are looked up by name, so their order in
                // the file may vary. The header is split on plain commas; rows keep commas that
                // stand inside quoted values.
                List<string> header = lines[0].Split(',').ToList();
                // A file that lacks a required column is refused whole, before anything is removed.
                if (new[] { "Page_path", "tableau_content_url", "projectid", "workbookid", "tabUserId", "viewId", "siteId", "sap_item_cuid" }.Any(c => !header.Contains(c)))
                {
                    throw new InvalidDataException("A required column is missing.");
                }
                // One ramp-up model is built per import, and its BIModel is handed to every
                // StressModel created below.
                ResultValidationsModel rampUpModel = new ResultValidationsModel();
                UpdateRampUpModel(rampUpModel, BITestPlanViewModel.PropStringType.RampUpTime.ToString());
                // The header is removed only after it has been captured and checked, so the loop
                // sees data rows alone. An empty file has no lines[0], so it fails earlier, in the
                // outer catch, with nothing changed.
                lines.RemoveAt(0);
                foreach (string line in lines)
                {
                    // Per-row guard: a bad row is logged and skipped, and the remaining rows are
                    // still read.
                    try
                    {
                    List<string> words = SplitCsvLine(line);
                    BIStressTestingViewModel.ParameterObj kv = new BIStressTestingViewModel.ParameterObj();
                    // These columns are required (checked at the header); a short row throws here,
                    // so the row is logged and skipped.
                    string pagePath = words[header.IndexOf("Page_path")].Trim();
                    string pageName = string.Empty;
                    // Page_Name is optional; it is read only when the column exists after the
                    // first position and the row is long enough, and otherwise the name stays
                    // empty.
                    if (header.IndexOf("Page_Name") > 0 && words.Count > header.IndexOf("Page_Name"))
                    {
                        pageName = words[header.IndexOf("Page_Name")].Trim();
                    }
                    string tableauContenturl = words[header.IndexOf("tableau_content_url")].Trim();
                    // SplitCsvLine keeps the quote characters of quoted fields, so these two ids
                    // have them stripped here. The other fields keep any quotes they carry.
                    string projectid = words[header.IndexOf("projectid")].Trim().Replace("\"", "");
                    string workbookid = words[header.IndexOf("workbookid")].Trim().Replace("\"", "");
                    string tabuserid = words[header.IndexOf("tabUserId")].Trim();
                    string viewid = words[header.IndexOf("viewId")].Trim();
                    string siteid = words[header.IndexOf("siteId")].Trim();
                    string sap_item_cuid = words[header.IndexOf("sap_item_cuid")].Trim();
                    // Format and report type are optional columns with defaults. When a column
                    // exists but the row is too short for it, the lookup throws and the row is
                    // skipped.
                    string Selected_format = "Html";
                    if (header.Contains("format"))
                    {
                        Selected_format = words[header.IndexOf("format")].Trim();
                    }
                    string report_type = "TABLEAU_STRESS_MODEL";
                    if (header.Contains("report_type"))
                    {
                        report_type = words[header.IndexOf("report_type")].Trim();
                    }
                    
                    string parameter_json_str = string.Empty;
                    // When the JSON sits in a quoted CSV field, its inner quotes arrive doubled
                    // (""); they are collapsed to single quotes before parsing. The surrounding
                    // quotes of the field remain.
                    if (header.IndexOf("parameter_json") > 0 && words.Count > header.IndexOf("parameter_json"))
                    {
                        parameter_json_str = words[header.IndexOf("parameter_json")];
                        parameter_json_str = parameter_json_str.Replace("\"\"", "\"");
                    }
                        // kv is filled from the JSON here; both branches below read its
                        // TableauParameters. An empty string is passed when the row has no
                        // parameter_json.
                        SortAndGetJson(kv, parameter_json_str);
                        // The match is exact and case-sensitive: only the literal
                        // TABLEAU_STRESS_MODEL takes the Tableau branch, and any other text,
                        // including an empty cell, takes the default branch.
                        switch (report_type)
                        {
                            case "TABLEAU_STRESS_MODEL":
                                StressModel sm = new StressModel
                                {
                                    PagePath = pagePath,
                                    BIModel = rampUpModel.BIModel,
                                    PageName = pageName,

                                    Parameters = kv.TableauParameters,
                                    Project_Id = projectid,
                                    Workbook_id = workbookid,
                                    Tab_User_id = tabuserid,
                                    View_id = viewid,
                                    SiteId = siteid,
                                    SAP_REPORT_CUID = sap_item_cuid,
                                    tableau_content_url = tableauContenturl,

                                };
                                try
                                {
                                    sm.Model_type = (BIModelType)Enum.Parse(typeof(BIModelType), report_type.ToString());
                                }
                                catch
                                {
                                    sm.Model_type = BIModelType.TABLEAU_STRESS_MODEL;
                                }
                                if (sm.Model_type != BIModelType.UNKNOWN_BI_STRESS_MODEL)
                                {
                                    // The check uses the URL-decoded, lower-cased parameters, so
                                    // an encoded or upper-case ":size" also counts. For example,
                                    // "Region=East" becomes "Region=East&:size=" plus the
                                    // configured TableauResolution.
                                    if (!HttpUtility.UrlDecode(sm.Parameters).ToLower().Contains(":size"))
                                    {
                                        string resolution = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                        sm.Parameters = sm.Parameters + "&:size=" + resolution;
                                    }
                                    // A toolbar setting is added only when the decoded parameters
                                    // do not already mention "toolbar", so a value given in the
                                    // file is kept.
                                    if (!HttpUtility.UrlDecode(sm.Parameters).ToLower().Contains("toolbar"))
                                    {
                                        sm.Parameters += "&toolbar = no";
                                    }
                                }
                                try
                                {
                                    // The requested format is used only if it appears exactly in
                                    // FormatCollection; otherwise Tableau rows fall back to
                                    // "Html". If the lookup throws, the fallback is looked up in
                                    // the collection instead.
                                    sm.SelectedFormat = sm.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                    if (string.IsNullOrEmpty(sm.SelectedFormat))
                                    {
                                        sm.SelectedFormat = "Html";
                                    }
                                }
                                catch
                                {
                                    sm.SelectedFormat = sm.FormatCollection.Where(f => f.Equals("Html")).FirstOrDefault();
                                }
                                models.Add(sm);
                                break;
                            default:
                                // Unlike the Tableau branch, other report types store their
                                // parameters URL-decoded, and no size or toolbar settings are
                                // added.
                                StressModel sm_others = new StressModel
                                {
                                    PagePath = pagePath,
                                    BIModel = rampUpModel.BIModel,
                                    PageName = pageName,

                                    Parameters = HttpUtility.UrlDecode(kv.TableauParameters),
                                    Project_Id = projectid,
                                    Workbook_id = workbookid,
                                    Tab_User_id = tabuserid,
                                    View_id = viewid,
                                    SiteId = siteid,
                                    SAP_REPORT_CUID = sap_item_cuid,
                                    tableau_content_url = tableauContenturl,

                                };
                                try
                                {
                                    // A report_type that is not a BIModelType name makes
                                    // Enum.Parse throw, and such rows are typed as Cognos.
                                    sm_others.Model_type = (BIModelType)Enum.Parse(typeof(BIModelType), report_type.ToString());
                                }
                                catch
                                {
                                    sm_others.Model_type = BIModelType.COGNOS_STRESS_MODEL;
                                }
                                try
                                {
                                    sm_others.SelectedFormat = sm_others.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                    if (string.IsNullOrEmpty(sm_others.SelectedFormat))
                                    {
                                        // Non-Tableau rows fall back to "PDF" rather than "Html"
                                        // when the requested format is not offered.
                                        sm_others.SelectedFormat = "PDF";
                                    }
                                }
                                catch
                                {
                                    sm_others.SelectedFormat = sm_others.FormatCollection.Where(f => f.Equals("PDF")).FirstOrDefault();
                                }
                                models.Add(sm_others);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("ERROR IN HandleUpdateReportFromExcel " + e.ToString());
                    }
                }
                }
                catch (Exception ex)
                {
                    // A failure outside the per-row guard (unreadable file, empty file, missing
                    // column) ends the import here. Because nothing has been removed or added yet,
                    // earlier reports stay untouched.
                    Log.Error("ERROR IN HandleUpdateReportFromExcel " + ex.ToString());
                    return;
                }
                // In replace mode earlier reports are removed after the file is read, so the new
                // rows are added on top of the cleaned list.
                if (!addNewReports)
                {
                    await RemoveExistingReportsBeforeCurrentRun(rawData_prev_runs, addNewReports
                        , rawData_jasper, rawData_pbi, rawData_bex, rawData_cognos
                        , rawData_qlikview, rawData_qliksense, rawData_other, rawData_SAPHana);
                }
                // Append mode only adds: the rows are added to the collection whether or not
                // matching reports already exist.
                if (addNewReports)
                {
                    Log.Message("");
                    Log.Message("Number of Reports : " + models.Count);
                    Log.Message("");
                    Log.Message("");

                    foreach (BIModel model in models)
                    {
                        // Dispatcher.CurrentDispatcher belongs to the thread that runs this line,
                        // so Invoke runs the add synchronously on that same thread. The cast holds
                        // because both branches of the parser add StressModel instances only.
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            collection.Add((StressModel)model);
                        });
                    }
                }
                else
                {
                    Log.Message("");
                    Log.Message("Number of Report to Rerun : " + models.Count);
                    Log.Message("");
                    Log.Message("");

                    foreach (BIModel model in models)
                    {
                        // Only the snapshot of Tableau reports is searched for a report that this
                        // import replaces. Each match is removed from the shared BIModelList.
                        var replaceReport = IsReportExit(rawData_prev_runs, model);
                        if (replaceReport!=null)
                        {
                            Workspace.This.Master.BIModelList.Remove(replaceReport);
                        }
                    }
                    // All removals finish before any new model is added, so a newly added model is
                    // never matched and removed by the loop above.
                    foreach (BIModel model in models)
                    {
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            collection.Add((StressModel)model);
                        });
                    }
                }
                if (IsNedToAddNewReports() == null)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Splits one CSV row on commas that lie outside double quotes. For a,"x,y",b the result is
        /// a, "x,y" (quotes kept) and b. An empty line yields one empty field, and a trailing comma
        /// yields an empty last field.
        /// </summary>
        private static List<string> SplitCsvLine(string line)
        {
            List<string> fields = new List<string>();
            bool inQuotes = false;
            int start = 0;
            for (int i = 0; i < line.Length; i++)
            {
                // Each quote flips the state, so a doubled quote ("") inside a quoted value flips
                // twice and leaves the row inside quotes.
                if (line[i] == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (line[i] == ',' && !inQuotes)
                {
                    fields.Add(line.Substring(start, i - start));
                    start = i + 1;
                }
            }
            // The text after the last separating comma is added as the final field, which is why a
            // row with n such commas gives n + 1 fields.
            fields.Add(line.Substring(start));
            return fields;
        }
    }

}
