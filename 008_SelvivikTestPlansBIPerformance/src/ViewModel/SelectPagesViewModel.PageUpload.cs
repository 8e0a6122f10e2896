/*
 * Handles the upload-pages button: once a BI server is selected, it asks the user for a file and
 * either passes it to the Excel loaders or reads it as delimited text, with one page entry per
 * row. When lastEditedDocumentType is UNKNOWN, the header row is normalised into the shared
 * columnsNames list, and those names decide whether the rows describe reports or dashboards and
 * which field feeds which property. Otherwise the last edited document type makes that choice, and
 * each row's first field is used. Report rows branch by platform (SAP Crystal/WebI, Cognos-like
 * servers, Tableau), each building a PerformanceModel appended to reportBindingCollection. Any
 * exception ends the handler and is only written to the log.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Report;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using Selvivik.TestPlans.BIPerformance.View;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ResponsePDFModel = Selvivik.Entities.ResponsePDFModel;

using Window = System.Windows.Window;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The handler leaves early when no server is selected, when the dialog is not confirmed,
        /// or when Excel mode applies. Rows are read in one pass, and each accepted row adds
        /// entries to reportBindingCollection as it goes, so rows before a failing row stay added.
        /// </summary>
        private async void btnUploadPages_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every later branch reads SelectedBIModel's type, category and settings, so
                // nothing can be built without it.
                if (SelectedBIModel == null)
                {
                    CustomMessageBox.Show(Constants.SELECT_VALID_SERVER);
                    return;
                }

                // No file filter is set. ShowDialog returns a nullable bool, and only an explicit
                // true (OK) continues; cancel or close gives false or null and the handler ends
                // silently.
                OpenFileDialog dlg = new OpenFileDialog();
                bool? result = dlg.ShowDialog();
                if (result == true)
                {

                    // IsExcelLoad is checked before IsKeyColumn, so if both are set only the page
                    // loader runs. Neither Excel path opens the text reader.
                    if (IsExcelLoad)
                    {
                        LoadPagesFromExcelSheet(dlg.FileName);
                        return;
                    }

                    if (IsKeyColumn)
                    {
                        LoadColumnsFromExcelSheet(dlg.FileName);
                        return;
                    }

                    // These flags pick the report or dashboard loop below. If neither is set, no
                    // data rows are read and the reader is just closed.
                    bool isReportPage = false;
                    bool isErrorReportToBeDisplayed = true;
                    bool isDashboardPage = false;
                    // The reader is read line by line by the header step and by whichever loop
                    // runs, and it is closed after both loops.
                    StreamReader reader = new System.IO.StreamReader(dlg.FileName);
                    string line = null;
                    string[] items = null;
                    string[] columns = null;
                    int rowNumber = 0;
                    List<BIModel> lstBIModelAllInfo = new List<BIModel>();
                    List<BIModel> lstBIModelSugesstInfo = new List<BIModel>();

                    // warningMessage holds the latest validation message from the dashboard loop.
                    // A non-empty value changes what happens after each loop.
                    string warningMessage = "";
                    // These ids are declared outside the row loops, so a value set by one row
                    // carries into later rows that leave the matching column empty or lack it.
                    string documentID = "";
                    string documentSAPCUID = "";
                    string projectID = "";
                    string workbookID = "";
                    string tableauSiteID = "";
                    string tableauContentUrl = "";
                    PerformanceModelCollection bindingModels = new PerformanceModelCollection();
                    PerformanceModelCollection temp = new PerformanceModelCollection();

                    // UNKNOWN means the file's own header row decides the column roles and the
                    // page kind.
                    if (lastEditedDocumentType == ReportDocumentType.UNKNOWN)
                    {
                        //Get  column names
                        line = reader.ReadLine();
                        // ReadLine returns null only at end of stream, so a null here means the
                        // file has no lines at all.
                        if (line == null)
                        {
                            CustomMessageBox.Show("Given file is empty !", "Invalid File", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        // The header is split on SplitDelimiter, and data rows are split on the
                        // same character, so field i lines up with columnsNames[i].
                        columns = line.Split(new char[] { SplitDelimiter });
                        for (int i = 0; i < columns.Length; i++)
                        {
                            // Any header containing a known key is renamed to that key, e.g. "
                            // sap_report_id" becomes "REPORT_ID". No canonical name contains a
                            // later key, so the first match in this order wins. Other headers stay
                            // trimmed and upper-cased, so REPORT_TYPE, R_PATH, FORMAT, PAGE_NAME,
                            // SITE_ID, SLA_TIME and SELECTED_FORMAT must match exactly.
                            string column = columns[i].Trim().ToUpper();
                            if (column.Trim().ToUpper().Contains("REPORT_PATH"))
                                column = "REPORT_PATH";
                            if (column.Trim().ToUpper().Contains("REPORT_ID"))
                                column = "REPORT_ID";
                            if (column.Trim().ToUpper().Contains("DASHBOARD_PATH"))
                                column = "DASHBOARD_PATH";
                            if (column.Trim().ToUpper().Contains("DASHBOARD_ID"))
                                column = "DASHBOARD_ID";
                            if (column.Trim().ToUpper().Contains("PAGE_PATH"))
                                column = "PAGE_PATH";
                            if (column.Trim().ToUpper().Contains("PAGE_ID"))
                                column = "PAGE_ID";
                            if (column.Trim().ToUpper().Contains("TABLEAU_CONTENT_URL"))
                                column = "TABLEAU_CONTENT_URL";
                            if (column.Trim().ToUpper().Contains("PROJECT_ID"))
                                column = "PROJECT_ID";
                            if (column.Trim().ToUpper().Contains("WORKBOOK_ID"))
                                column = "WORKBOOK_ID";

                            // Names are appended, and the row loops look them up by position i.
                            // That relies on columnsNames holding no earlier entries when this
                            // header is read.
                            columnsNames.Add(column);
                        }

                        // This check runs after the names were added. A single-column header such
                        // as "REPORT_PATH" is rejected here even though it would have been
                        // recognised.
                        if (columns.Length < 2)
                        {
                            CustomMessageBox.Show("Columns are not shown correctly", "Column format issue", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // Report columns are tested first, so a header with both report and
                        // dashboard columns is treated as a report file.
                        if (columnsNames.Contains("REPORT_ID") ||
                            columnsNames.Contains("REPORT_PATH") ||
                            columnsNames.Contains("PAGE_ID") ||
                            columnsNames.Contains("PAGE_PATH"))
                            isReportPage = true;
                        else if (columnsNames.Contains("DASHBOARD_ID") ||
                            columnsNames.Contains("DASHBOARD_PATH"))
                            isDashboardPage = true;
                    }
                    else
                    {
                        // Without a header, only Reports_Report means reports, and only the two
                        // dashboard types mean dashboards. Any other type reads no rows.
                        isReportPage = lastEditedDocumentType == ReportDocumentType.Reports_Report;
                        isDashboardPage = (lastEditedDocumentType == ReportDocumentType.Dashboards_Rest || lastEditedDocumentType == ReportDocumentType.Dashboards_Report);
                    }


                    if (isReportPage)
                    {
                        List<string> listOfIdOrPaths = new List<string>();
                        int docIndex = -1;
                        List<string> mapped_docs = new List<string>();
                        String mapped_doc_id = "";
                        List<BIModel> dup_lstBIModelAllInfo = new List<BIModel>();

                        // Each pass handles one data line. rowNumber counts data rows read,
                        // including the ones skipped later.
                        while ((line = reader.ReadLine()) != null)
                        {
                            rowNumber++;
                            items = line.Split(new char[] { SplitDelimiter });
                            // Per-row defaults: ids are treated as paths unless an ID column fills
                            // them, and the format falls back to "PDF" when the settings give
                            // none.
                            var sid_type = "path";
                            var report_type = "";
                            var r_path = "";

                            var Selected_format = ConfigSharedData.Instance.Settings.DefaultFormat;
                            Selected_format = (Selected_format == null) ? "PDF" : Selected_format;
                            var item = "";

                            if (lastEditedDocumentType == ReportDocumentType.UNKNOWN)
                            {
                                // A row whose field count differs from the header is dropped
                                // without notice. For example, with a three-column header, a row
                                // with a trailing delimiter splits into four fields and is
                                // skipped.
                                if (items.Length != columns.Length)
                                    continue;

                                // With several id/path columns, the rightmost one sets item, even
                                // when it is blank. sid_type turns to "cuid" once a non-empty
                                // REPORT_ID or PAGE_ID field is seen.
                                for (int i = 0; i < columns.Length; i++)
                                {
                                    if (columnsNames[i] == "REPORT_ID" || columnsNames[i] == "REPORT_PATH" || columnsNames[i] == "PAGE_ID" || columnsNames[i] == "PAGE_PATH")
                                    {
                                        item = items[i].Trim();
                                        if (!String.IsNullOrEmpty(item))
                                        {
                                            if (columnsNames[i] == "REPORT_ID" || columnsNames[i] == "PAGE_ID")
                                                sid_type = "cuid";
                                        }
                                    }

                                    else if (columnsNames[i] == "REPORT_TYPE")
                                    {
                                        if (!String.IsNullOrEmpty(items[i]))
                                            report_type = items[i].Trim();
                                    }
                                    else if (columnsNames[i] == "R_PATH")
                                    {
                                        if (!String.IsNullOrEmpty(items[i]))
                                            r_path = items[i].Trim();
                                    }
                                    else if (columnsNames[i] == "FORMAT")
                                    {
                                        if (!String.IsNullOrEmpty(items[i]))
                                        {
                                            // "SERVERDEFAULT" is compared case-insensitively and
                                            // replaced by the configured default format, or by the
                                            // row's current default when that is null.
                                            if (items[i].ToUpper() == "SERVERDEFAULT")
                                                items[i] = ConfigSharedData.Instance.Settings.DefaultFormat ?? Selected_format;
                                            Selected_format = items[i].Trim();
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Without a header, the first field is the id or path, and the
                                // template type last chosen supplies the report type. The format
                                // is the configured default even if null; a null format matches
                                // nothing in FormatCollection, so "PDF" is chosen later.
                                item = items[0].Trim();
                                report_type = lastSelectedReportTemplateType;

                                Selected_format = ConfigSharedData.Instance.Settings.DefaultFormat;
                            }

                            // Unless ProcessYesOption is set, each SAP Crystal or WebI id is
                            // checked on the server, and rows whose object is not found are
                            // skipped. mapped_docs is passed by reference across all rows.
                            if (!ProcessYesOption)
                            {
                                if (SelectedBIModel.BIModelType == BIModelType.CrystalReport || SelectedBIModel.BIModelType == BIModelType.WebI)
                                {
                                    string[] docId_arry = { item };
                                    if (!SAPBOServiceContext.Instance.CheckSAPObjectExists(SelectedBIModel, docId_arry, ref mapped_docs))
                                        continue;
                                }

                            }
                            // Rows without an id or path are skipped after the existence check, so
                            // empty items still reach that check first.
                            if (string.IsNullOrEmpty(item))
                            {
                                continue;
                            }

                            // SAP branch: the single-element array yields exactly one model for
                            // this row.
                            if (SelectedBIModel.BIModelType == BIModelType.CrystalReport || SelectedBIModel.BIModelType == BIModelType.WebI)
                            {                                
                                // One entry is built for the row's id or path value.
                                foreach (var docId in new[] { item })
                                {                                    
                                    var performanceModel = new PerformanceModel();
                                    // Whichever of CUID or path the row gave, the other is looked
                                    // up on the server through SAPBOServiceContext using the
                                    // BIModel field.
                                    if (sid_type.Trim().ToUpper() == "CUID")
                                    {
                                        performanceModel.SAP_REPORT_CUID = docId;
                                        performanceModel.PagePath =  SAPBOServiceContext.Instance.GetReportID(BIModel, performanceModel.SAP_REPORT_CUID);
                                    }
                                    else
                                    {
                                        performanceModel.PagePath = docId;
                                        performanceModel.SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(BIModel, docId);
                                    }
                                    // R_PATH has the form "id--path". The part after the first "_"
                                    // in the id is appended to PagePath, and the text after "--"
                                    // is appended after a "--" separator. For example, with r_path
                                    // "A_7--Sales/Q1", PagePath P becomes "P_7--Sales/Q1". An
                                    // empty R_PATH adds no id suffix.
                                    string id = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
                                    string[] temp_ = id.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                                    // The id suffix is added only when the id part of R_PATH has
                                    // at least two "_"-separated pieces. "A" alone adds nothing.
                                    if (temp_.Count() > 1)
                                    {
                                        performanceModel.PagePath = performanceModel.PagePath + "_" + temp_[1];
                                    }
                                    // CrystalReport is only a starting value. The parse below
                                    // replaces it when report_type names a BIModelType member.
                                    performanceModel.Model_type = BIModelType.CrystalReport;
                                    performanceModel.BIModel = BIModel;

                                    performanceModel.PageName = SAPBOServiceContext.Instance.GetReportName(performanceModel.BIModel, performanceModel.SAP_REPORT_CUID);
                                    performanceModel.Parameters = kvCollection.SAPParameters;
                                    try
                                    {
                                        // Enum.Parse is case-sensitive here and throws on an empty
                                        // or unknown name, so a missing REPORT_TYPE column leads
                                        // to CrystalReport.
                                        performanceModel.Model_type = (BIModelType)System.Enum.Parse(typeof(BIModelType), report_type.ToString());
                                    }
                                    catch
                                    {
                                        performanceModel.Model_type = BIModelType.CrystalReport;
                                    }
                                    string path = "";
                                    // The text after "--" in R_PATH is used as the display path.
                                    // When R_PATH has no second part, indexing [1] throws and the
                                    // server path is used instead. For example, R_PATH "" makes
                                    // PagePath "P--" followed by the server path.
                                    try { path = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1]; if (string.IsNullOrEmpty(path)) { path = SAPBOServiceContext.Instance.GetReportPath(performanceModel.BIModel, performanceModel.SAP_REPORT_CUID); } }
                                    catch { path = SAPBOServiceContext.Instance.GetReportPath(performanceModel.BIModel, performanceModel.SAP_REPORT_CUID); };
                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        // With a path found, PagePath becomes "<id or
                                        // path>[_suffix]--<path>", for example "P_7--Sales/Q1".
                                        performanceModel.PagePath = performanceModel.PagePath + "--" + path;
                                    }
                                    try
                                    {
                                        if (performanceModel.Model_type == BIModelType.CrystalReport)
                                        {
                                            // For Crystal reports the server name is replaced by
                                            // the last slash- or backslash-separated segment of
                                            // PagePath. For example, "P_7--Sales/Q1" gives "Q1".
                                            // An exception here keeps the server name.
                                            performanceModel.PageName = performanceModel.PagePath.Split(new String[] {"//", "/", @"\"}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                                        }
                                    }
                                    catch { }
                                    // The SLA threshold comes from the shared Settings, the same
                                    // for every row.
                                    performanceModel.SLA_Time = Settings.SLA_TIME;

                                    try
                                    {
                                        // The row's format must equal a FormatCollection entry
                                        // exactly, so a value that differs only in case does not
                                        // match. No match falls back to "PDF". If the lookup
                                        // throws, the configured default is looked up instead.
                                        performanceModel.SelectedFormat = performanceModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                        if(string.IsNullOrEmpty(performanceModel.SelectedFormat))
                                            performanceModel.SelectedFormat = "PDF";
                                    }
                                    catch { performanceModel.SelectedFormat = performanceModel.FormatCollection.Where(f => f.Equals(Settings.DefaultFormat)).FirstOrDefault(); }
                                    // The model is added only after all its fields are set.
                                    reportBindingCollection.Add(performanceModel);
                                }
                            }
                            else if (SelectedBIModel.Model_type == BIModelType.Cognos ||
                            SelectedBIModel.Model_type == BIModelType.WEBFOCUS || SelectedBIModel.BIModelCategory == BIModelCategory.POWERBI_REPORTSERVER ||
                            SelectedBIModel.Model_type == BIModelType.PowerBIReportServer || SelectedBIModel.Model_type == BIModelType.LOOKERSTUDIO || SelectedBIModel.BIModelCategory == BIModelCategory.LOOKERSTUDIO || SelectedBIModel.BIModelCategory == BIModelCategory.POWERBI_REPORTSERVER)
                            {
                                PerformanceModel reportModel = new PerformanceModel();
                                reportModel.PagePath = item;
                                reportModel.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(BIModel, item);
                                reportModel.Model_type = BIModelType.CrystalReport;
                                reportModel.PageName = CognosServiceContext.Instance.GetReportName(BIModel, item);
                                reportModel.BIModel = BIModel;
                                reportModel.Parameters = kvCollection.CognosParameters;
                                reportModel.SLA_Time = Settings.SLA_TIME;
                                // Only rows with exactly seven fields carry drill-down data, in
                                // the seventh field as "level;config". Other lengths add the model
                                // without drill-down.
                                if (items.Length == 7)
                                {
                                    // The level is the part before ";". An empty part counts as 0,
                                    // and a non-numeric part throws, which ends the whole upload
                                    // through the outer catch.
                                    var drillDownLevel = (string.IsNullOrEmpty(items[6].Split(';')[0]) ? 0 : Convert.ToInt32(items[6].Split(';')[0]));
                                    // Level 0 means no drill-down, so the config is cleared. For
                                    // example, "0;abc" keeps no config.
                                    if (drillDownLevel == 0)
                                    {
                                        reportModel.DrilldownConfig = "";
                                    }
                                    else
                                    {
                                        // Trace for "2;abc": the level is 2 and DrilldownConfig is
                                        // "abc". For "2" there is no second part, so the config
                                        // stays "".
                                        var y = items[6].Split(new char[] { ';' });
                                        {
                                            drillDownLevel = (string.IsNullOrEmpty(y[0]) ? 0 : Convert.ToInt32(y[0]));
                                            reportModel.DrilldownConfig = "";
                                            if (y.Length > 1)
                                            {
                                                reportModel.DrilldownConfig = (string.IsNullOrEmpty(y[1]) ? "" : y[1]);
                                                drillDownLevel = (string.IsNullOrEmpty(y[0]) ? 0 : Convert.ToInt32(y[0]));
                                            }
                                        }
                                    }
                                    // GetDrillDownReports receives the model and the parsed level,
                                    // and the model is then added to the collection.
                                    var task = GetDrillDownReports(reportModel.BIModel, reportModel, drillDownLevel);                                    
                                    reportBindingCollection.Add(reportModel);
                                }
                                else
                                    reportBindingCollection.Add(reportModel);
                                // The format is set after the model is already in the collection,
                                // and it acts on that same object.
                                try
                                {
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                    if(string.IsNullOrEmpty(reportModel.SelectedFormat))
                                        reportModel.SelectedFormat = "PDF";
                                }
                                catch { reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Settings.DefaultFormat)).FirstOrDefault(); }
                                
                            }
                            else if (SelectedBIModel.Model_type == BIModelType.Tableau)
                            {
                                projectID = items[0].Trim();
                                workbookID = items[1].Trim();
                                tableauSiteID = items[2].Trim();
                                tableauContentUrl = items[3].Trim();
                                string tableauViewName = (items.Length > 4) ? items[4].Trim() : "";

                                // REST integration is chosen either by the integration type or by
                                // the TABLEAU_REST category.
                                if (SelectedBIModel.BIModelIntegrationType == BIModelIntegrationType.REST || SelectedBIModel.BIModelCategory == BIModelCategory.TABLEAU_REST)
                                {
                                    // documentID is only set in the dashboard loop, so here
                                    // PagePath and View_id get the empty string it started with,
                                    // as does SAP_REPORT_CUID from documentSAPCUID.
                                    item = documentID;

                                    PerformanceModel reportModel = new PerformanceModel()
                                    {
                                        PagePath = item,
                                        BIModel = BIModel,
                                        PageName = tableauViewName,
                                        Parameters = kvCollection.TableauParameters,
                                        Project_Id = projectID,
                                        Workbook_id = workbookID,
                                        Tab_User_id = SelectedBIModel.ActualUserName,
                                        View_id = documentID,
                                        SiteId = tableauSiteID,
                                        SAP_REPORT_CUID = documentSAPCUID,
                                        tableau_content_url = tableauContentUrl
                                    };

                                    try
                                    {
                                        // Unparsable or empty report types fall back to
                                        // TABLEAU_WORKBOOK_REST in this branch.
                                        reportModel.Model_type = (BIModelType)System.Enum.Parse(typeof(BIModelType), report_type.ToString());
                                    }
                                    catch
                                    {
                                        reportModel.Model_type = BIModelType.TABLEAU_WORKBOOK_REST;
                                    }
                                    // Extract-refresh models keep their parameters unchanged.
                                    // Other types get a size and a toolbar setting unless the
                                    // URL-decoded, lower-cased parameters already mention them.
                                    // For example, with TableauResolution R, "x=1" becomes
                                    // "x=1&:size=R&toolbar = no".
                                    if (reportModel.Model_type != BIModelType.TABLEAU_WORKBOOK_SCHEDULE_EXTRACT_REFRESH_REST)
                                    {
                                        if (!HttpUtility.UrlDecode(reportModel.Parameters).ToLower().Contains((":size").ToLower()))
                                        {
                                            // The resolution is read from the shared
                                            // ConfigSettings dictionary under the key
                                            // "TableauResolution".
                                            string resolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                            reportModel.Parameters = reportModel.Parameters + "&:size=" + resolution;
                                        }

                                        if (!HttpUtility.UrlDecode(reportModel.Parameters).ToLower().Contains(("toolbar").ToLower()))
                                        {
                                            reportModel.Parameters = reportModel.Parameters + "&toolbar = no";
                                        }
                                    }
                                    try
                                    {
                                        reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                        if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                                            reportModel.SelectedFormat = "PDF";
                                    }
                                    catch { reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Settings.DefaultFormat)).FirstOrDefault(); }
                                    reportModel.SLA_Time = Settings.SLA_TIME;
                                    // Only the REST branch marks the model to run as a
                                    // visualisation.
                                    reportModel.BITab_runtype = BITableauRunType.VIZ;
                                    reportBindingCollection.Add(reportModel);
                                }
                                else
                                {
                                    // Non-REST Tableau uses URL-decoded parameters with no size or
                                    // toolbar additions, and an unparsable type falls back to
                                    // CrystalReport.
                                    item = documentID;
                                    PerformanceModel reportModel = new PerformanceModel()
                                    {
                                        PagePath = item,
                                        BIModel = BIModel,
                                        PageName = tableauViewName,
                                        Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters),
                                        Project_Id = projectID,
                                        Workbook_id = workbookID,
                                        Tab_User_id = SelectedBIModel.ActualUserName,
                                        View_id = documentID,
                                        SiteId = tableauSiteID,
                                        SAP_REPORT_CUID = documentSAPCUID,
                                        tableau_content_url = tableauContentUrl
                                    };

                                    try
                                    {
                                        reportModel.Model_type = (BIModelType)System.Enum.Parse(typeof(BIModelType), report_type.ToString());
                                    }
                                    catch
                                    {
                                        reportModel.Model_type = BIModelType.CrystalReport;
                                    }
                                    try
                                    {
                                        reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                        if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                                            reportModel.SelectedFormat = "PDF";
                                    }
                                    catch { reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Settings.DefaultFormat)).FirstOrDefault(); }
                                    reportModel.SLA_Time = Settings.SLA_TIME;
                                    reportBindingCollection.Add(reportModel);
                                }
                            }
                        }

                        // A non-empty warning shows in the page-id error panel and leaves the
                        // handler at once.
                        if (warningMessage != "")
                        {
                            PageIdErrorTextBlock.Text = "Warning: " + warningMessage;
                            PageIDErrorPanel.Visibility = Visibility.Visible;
                            return;
                        }
                    }
                    else if (isDashboardPage)
                    {
                        // Dashboard branch: the same file reader continues after the header row.
                        while ((line = reader.ReadLine()) != null)
                        {
                            rowNumber++;
                            items = line.Split(new char[] { SplitDelimiter });

                            // Each row starts from the configured default format and a blank
                            // report type, item, page name and SLA. report_type is not read from
                            // any column in this loop.
                            string Selected_format = ConfigSharedData.Instance.Settings.DefaultFormat;
                            string report_type = "";

                            string item = "";
                            string pageName = "";
                            string slaTime = "";

                            if (lastEditedDocumentType == ReportDocumentType.UNKNOWN)
                            {

                                // When isAllColumnsAvailable is true, the field loop is skipped,
                                // item stays empty, and every row with a header is dropped at the
                                // empty-item check.
                                if (!isAllColumnsAvailable)
                                {
                                    if (items.Length != columns.Length)
                                        continue;

                                    for (int i = 0; i < columns.Length; i++)
                                    {

                                        // WORKBOOK_ID sets both documentID and the row item. A
                                        // later dashboard column to its right can replace item.
                                        if (columnsNames[i].ToUpper() == "WORKBOOK_ID")
                                        {
                                            documentID = items[i].Trim();
                                            item = documentID;
                                        }
                                        // The first non-empty DASHBOARD_ID or DASHBOARD_PATH ends
                                        // the field loop, so columns to its right are not read.
                                        // For example, with header "DASHBOARD_ID,PAGE_NAME",
                                        // pageName stays the dashboard id.
                                        if (columnsNames[i] == "DASHBOARD_ID" || columnsNames[i] == "DASHBOARD_PATH")
                                        {
                                            item = items[i].Trim();
                                            if (!String.IsNullOrEmpty(item))
                                            {
                                                if (columnsNames[i] == "DASHBOARD_ID")
                                                {
                                                    pageName = item;
                                                    // A dashboard id is used as documentID only when the
                                                    // file has no WORKBOOK_ID column.
                                                    if (!columnsNames.Contains("WORKBOOK_ID"))
                                                        documentID = item;
                                                }
                                                break;
                                            }
                                        }

                                        if (columnsNames[i] == "PAGE_NAME")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                pageName = items[i].Trim();
                                        }

                                        if (columnsNames[i] == "TABLEAU_CONTENT_URL")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                tableauContentUrl = items[i].Trim();
                                        }

                                        if (columnsNames[i] == "PROJECT_ID")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                projectID = items[i].Trim();
                                        }

                                        if (columnsNames[i] == "WORKBOOK_ID")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                workbookID = items[i].Trim();
                                        }

                                        if (columnsNames[i] == "SITE_ID")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                tableauSiteID = items[i].Trim();
                                        }
                                        if (columnsNames[i] == "SLA_TIME")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                                slaTime = items[i].Trim();
                                        }
                                        // This loop reads the format from SELECTED_FORMAT, whereas
                                        // the report loop reads FORMAT.
                                        if (columnsNames[i] == "SELECTED_FORMAT")
                                        {
                                            if (!String.IsNullOrEmpty(items[i]))
                                            {
                                                // "SERVERDEFAULT" in any case becomes the configured
                                                // default format, or "PDF" when none is set.
                                                if (items[i].ToUpper() == "SERVERDEFAULT")
                                                    items[i] = ConfigSharedData.Instance.Settings.DefaultFormat ?? "PDF";
                                                Selected_format = items[i].Trim();
                                            }

                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without a header, the first field only becomes pageName. item
                                // stays empty, so the row is skipped just below.
                                pageName = items[0].Trim();
                            }
                            // A row without a dashboard path or id adds nothing.
                            if (string.IsNullOrEmpty(item))
                            {
                                continue;
                            }

                            item = item.Replace("\\", "/");

                            if (item.IndexOf("://") == -1)
                                item = this.BaseURL + "/" + item;

                            // With ProcessNoOption, documentID is validated on the server before
                            // the row is accepted. Failing rows are skipped, and only the last
                            // failure's message is kept.
                            if (ProcessNoOption)
                            {
                                documentID = documentID.Trim();
                                // Power BI ids wrapped in square brackets, such as "[abc]", are
                                // skipped without validation.
                                if (SelectedBIModel.BIModelType == BIModelType.PowerBI)
                                {
                                    //check Power BI mode []
                                    if ((documentID.StartsWith("[") && (documentID.EndsWith("]"))))
                                    {
                                        continue;
                                    }

                                }
                                String[] sql = new string[] { documentID };
                                string errorMessage;
                                bool isError = false;
                                // Tableau ids go through document-id validation, and every other
                                // platform goes through dashboard-id validation, each returning
                                // false with a message on failure.
                                if (SelectedBIModel.BIModelType == BIModelType.Tableau)
                                    isError = !SelectedBIModel.ValiadteDocIDs(sql, out errorMessage);
                                else
                                    isError = !SelectedBIModel.ValiadteDashBoardIDs(sql, out errorMessage);

                                if (isError)
                                {
                                    warningMessage = errorMessage;

                                    continue;
                                }
                            }

                            // Unlike the report branch, the model points at SelectedBIModel.
                            // Tableau parameters, URL-decoded, are used for every dashboard
                            // platform.
                            PerformanceModel reportModel = new PerformanceModel()
                            {
                                PagePath = item,
                                BIModel = SelectedBIModel,
                                PageName = pageName,
                                Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters),
                                Project_Id = projectID,
                                Workbook_id = workbookID,
                                Tab_User_id = SelectedBIModel.ActualUserName,
                                View_id = documentID,
                                SiteId = tableauSiteID,
                                SAP_REPORT_CUID = documentSAPCUID,
                                tableau_content_url = tableauContentUrl
                            };

                            // report_type stays empty in this loop, so Enum.Parse throws and
                            // Model_type ends up as Tableau.
                            try
                            {
                                reportModel.Model_type = (BIModelType)System.Enum.Parse(typeof(BIModelType), report_type.ToString());
                            }
                            catch
                            {
                                reportModel.Model_type = BIModelType.Tableau;
                            }

                            try
                            {
                                // The format is matched exactly against FormatCollection, and no
                                // match gives "PDF". If the lookup throws, the selected server's
                                // own default format is tried.
                                reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                                if(string.IsNullOrEmpty(reportModel.SelectedFormat))
                                    reportModel.SelectedFormat = "PDF";
                            }
                            catch { reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(SelectedBIModel.Settings.DefaultFormat)).FirstOrDefault(); }
                            // SLA comes from the selected server's settings, not from the shared
                            // Settings used by the report loop.
                            reportModel.SLA_Time = SelectedBIModel.Settings.SLA_TIME;
                            reportBindingCollection.Add(reportModel);
                        }

                        // After the loop, a validation warning is recorded as a placeholder entry
                        // whose path marks the file as not loaded, with the message in
                        // WebiParameters.
                        if (warningMessage != "")
                        {
                            BIModel errorModel = new BIModel
                            {
                                PagePath = "**** File not loaded ****",
                                ActualUserName = "",
                                PageName = "",
                                WebiParameters = warningMessage
                            };
                            lstBIModelAllInfo.Add(errorModel);
                        }
                    }

                    // Reached after either loop finishes, unless the report loop returned early
                    // with a warning.
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, and the user gets no message. Rows added before the
                // failure stay in reportBindingCollection.
                Logger.Instance.ErrorLog(ex.ToString());
            }
        }
    }
}
