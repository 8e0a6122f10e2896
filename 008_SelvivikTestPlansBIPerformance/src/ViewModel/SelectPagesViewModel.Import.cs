/*
 * Imports dashboard and report links from a text file chosen by the user, one link per line, into
 * the plan's page collection. After a file is chosen, Import checks the BI session through the
 * service context that matches the platform type of this.BIModel. It then reads the file line by
 * line and parses each non-comment line with that platform's URL parser. OBIEE, BI Publisher,
 * Cognos and Tableau "views" links can produce PerformanceModel pages in a local collection, while
 * SAP BO lines, other Tableau links and MicroStrategy lines are handed to a service download call
 * instead. Only after the whole file is read are the pages added to PerformanceModel_Collection
 * and, when auto verify is on, refreshed or verified; a line missing its required key, or any
 * exception, ends the import with nothing added.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using Selvivik.CommonControls;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Helper;
using System.IO;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Data;
using Selvivik.Data.BIP_Service;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using System.Threading.Tasks;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Microsoft.Win32;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common;

#endregion // Using Directives

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// View model for selecting dashboard/report pages.
    /// </summary>
    public partial class SelectPagesViewModel : SchedulerViewModelBase , IViewModel
    {        
        #region Methods

        #region Import

        ///   <summary>
        /// For Import dashboard/report links from selected file.
        /// </summary>
        public async void Import()
        {
            // The method is async void, so callers cannot await it. Any failure is only logged by
            // the outer catch.
            try
            {
                // The dialog is the Microsoft.Win32 one, whose ShowDialog returns a nullable bool;
                // it opens with "Import" as the file name and lists only .txt files.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.FileName = "Import"; // Default file name
                ofd.DefaultExt = ".txt"; // Default file extension
                // With ".txt" substituted twice, the filter string becomes "Documents
                // (.txt)|*.txt": the label before the bar and the file pattern after it.
                ofd.Filter = string.Format("Documents ({0})|*{0}", ".txt"); // Filter files by extension

                // Show open file dialog box
                Nullable<bool> result = ofd.ShowDialog();
                // ShowDialog returns false when the user cancels, and then nothing is imported.
                if (result.Value)
                {
                    #region Validations
                    // The indicator is raised before the awaited session check, so the user sees
                    // progress while the platform service is contacted.
                    this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // TestPlan_Details is passed both as the event source and as the Data of the
                    // event arguments, with IsBusy true to switch the cursor to busy.
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs(){Data=this.TestPlan_Details, IsBusy = true });

                    // Starts as true, so a platform type not listed below skips the session check
                    // and continues with the import.
                    bool isSessionSuccess = true;
                    if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // The session is checked for the current model only, wrapped in a one-item
                        // list.
                        isSessionSuccess = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        // SAP BO sessions are checked through SAPBOServiceContext; as in the other
                        // branches, only the awaited boolean is kept and replaces the default
                        // true.
                        isSessionSuccess = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        isSessionSuccess = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        // Unlike the other platforms, the Tableau check passes a second argument,
                        // false, to CheckBISession.
                        isSessionSuccess = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel }, false);
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    {
                        isSessionSuccess = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    {
                        isSessionSuccess = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { BIModel });
                    }
                    
                    // A false result skips the whole import; the method then goes straight to the
                    // finally block, and no other message is raised here.
                    if (isSessionSuccess)
                    {
                        // Only BO4 needs per-user cookies before its pages are parsed and their
                        // prompts are fetched.
                        if (this.BIModel != null && this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // The cookie step is awaited, so it finishes before the file is
                            // opened. It uses the plan's Settings.TimeOut value and, like the
                            // session check, receives only the current BIModel in a one-item list.
                            await Cookie_Container.CreateUsersCookie(new List<BIModel>() { BIModel }, this.Settings.TimeOut, false);
                        }

                        // From here the indicator text changes from the connection check to the
                        // import phase, and it keeps this text until an abort, the verify phase or
                        // the finally block changes it.
                        this.Is_BusyModel.SetBusyIndicator(true, String.Format("Importing Dashboards/Reports"));
                        EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = true });
                        Logger4Net.Write(LogLevel.Info, "Importing dashboard/reports urls from the file.");

                        // The whole file is read once just to get the total line count for the
                        // log. The loop below reads the file again.
                        string[] lines = File.ReadAllLines(ofd.FileName);
                        // lineCount is only ever incremented, once per line read, and appears only
                        // in the abort and failure messages; the per-page log below divides by
                        // lines.Length instead.
                        int lineCount = 0;
                        // Pages are gathered in this local collection and only added to
                        // PerformanceModel_Collection after the last line has been read, so the
                        // plan never receives part of a file.
                        PerformanceModelCollection performanceCollection = new PerformanceModelCollection();
                        // Any exception while reading or parsing a line, including ones rethrown
                        // by the awaited Task.Run calls below, lands in the catch after this
                        // block, which logs it and ends the import without adding any page.
                        try
                        {
                            // The using block closes the reader on every exit, including the
                            // returns taken from inside the loop.
                            using (StreamReader sr = new StreamReader(ofd.FileName))
                            {
                                string line = string.Empty;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    
                                    lineCount++;
                                    // Blank lines and lines starting with "--" are skipped.
                                    // lineCount has already been incremented, so it counts
                                    // physical lines and the "Processed x/y" messages show how far
                                    // into the file reading got.
                                    if (string.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
                                        continue;

                                    KeyValCollection kvCollection;

                                    // The generic parser runs on every line before the platform
                                    // branch is chosen. SAP BO, Cognos, Tableau and MicroStrategy
                                    // replace its result, but if this call throws, the line still
                                    // ends the import through the catch below.
                                    kvCollection = HttpWebUtility.ParseUrl(line, true);

                                    // OBIEE and BI Publisher share one parsing path; the page kind
                                    // read from the first parsed value decides between a GO report
                                    // link and a DASHBOARD link.
                                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                    {
                                        #region BO Dashboard/Report Url parse
                                        // The page kind is the text between the first and second
                                        // '?' of the first parsed value. A trailing comma is
                                        // removed, and an empty result skips the line. Only GO and
                                        // DASHBOARD build pages; any other value adds nothing and
                                        // only writes the progress log.
                                        string dashboardUrl = kvCollection[0].Value.ToString().Split('?')[1].Trim();

                                        // The split above throws if the first value holds no '?',
                                        // which ends the import through the catch. For example, a
                                        // first value of "abc?Dashboard," yields "Dashboard,", and
                                        // the comma is removed here to leave "Dashboard".
                                        if (dashboardUrl.EndsWith(","))
                                            dashboardUrl = dashboardUrl.Substring(0, dashboardUrl.Length - 1);

                                        // A value such as "abc?," becomes empty once the comma is
                                        // removed, and such a line is skipped without producing a
                                        // page.
                                        if (string.IsNullOrEmpty(dashboardUrl.Trim()))
                                            continue;

                                        // The comparison upper-cases the value, so "Go", "go" and
                                        // "GO" all select this branch.
                                        if (dashboardUrl.ToUpper() == "GO")
                                        {
                                            // Each lookup takes the first entry whose key matches
                                            // exactly, case included; a missing key gives null,
                                            // and a repeated key keeps only its first value.
                                            string type = kvCollection.Where(m => m.Key == "type").Select(m => m.Value.ToString()).FirstOrDefault();
                                            // Format, modeltype and dablbl may all be missing, and
                                            // each has its own fallback below; only type is
                                            // required.
                                            string Selected_format = kvCollection.Where(m => m.Key == "format").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string modelType = kvCollection.Where(m => m.Key == "modeltype").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string name = kvCollection.Where(m => m.Key == "dablbl").Select(m => m.Value.ToString()).FirstOrDefault();

                                            // A link without a type aborts the whole import here,
                                            // not just this line. Pages parsed from earlier lines
                                            // are dropped because performanceCollection has not
                                            // been added to the plan yet. The finally block still
                                            // clears the busy indicator.
                                            if (string.IsNullOrEmpty(type))
                                            {
                                                // The count here is the number of pages collected so
                                                // far, including child prompt pages, while lineCount
                                                // is the physical line just read. Stopping on the
                                                // fifth line of the file after three pages shows
                                                // "Processed 3/5 lines." The text is set through the
                                                // dispatcher, on the UI thread.
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));
                                         
                                                });
                                                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                                return;
                                            }

                                            // A name from the dablbl key is always kept. Only when
                                            // it is missing or empty does the platform service
                                            // look one up from the type value, which is also used
                                            // as the page path.
                                            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                                            {
                                                if (string.IsNullOrEmpty(name))
                                                {
                                                    name = BIServiceContext.Instance.GetBIModelObjectName(BIModel, type);
                                                }
                                            }
                                            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                            {
                                                if (string.IsNullOrEmpty(name))
                                                {
                                                    // For BI Publisher the name comes from the catalog
                                                    // object's display name; when GetCatalogObject
                                                    // returns null, the name stays missing and the page
                                                    // is still built.
                                                    CatalogObjectInfo CatalogObject = BIPublisherServiceContext.Instance.GetCatalogObject(BIModel, type);
                                                    if (CatalogObject != null)
                                                        name = CatalogObject.displayName;
                                                }
                                            }

                                            // The page path is the type value from the link, the
                                            // parameters come from the parsed collection, and the
                                            // SLA time is copied from the plan settings for each
                                            // imported page.
                                            PerformanceModel importModel = new PerformanceModel()
                                            {
                                                #region Property Set

                                                PageName = name,
                                                PagePath = type,
                                                Parameters = kvCollection.DashboardParameters,                                                    
                                                BIModel = BIModel,
												SLA_Time = Convert.ToDouble(this.Settings.SLA_TIME),
                                                #endregion
                                            };

                                            try
                                            {
                                                // A missing modeltype makes ToString throw, and an
                                                // unknown name makes Enum.Parse throw. Both fall
                                                // back to WEBI, so a link never fails on its model
                                                // type.
                                                importModel.Model_type = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                            }
                                            catch
                                            {
                                                importModel.Model_type = BIModelType.WebI;
                                            }
                                            // The BIModel set in the initializer is replaced by
                                            // the first user in UserCollection with the same
                                            // platform type. The value becomes null if none
                                            // matches.
                                            importModel.BIModel = importModel.UserCollection.Where(m => m.BI_Type.softwareType == this.BIModel.BI_Type.softwareType).FirstOrDefault();

                                            try
                                            {
                                                // A format that is present but not in
                                                // FormatCollection falls back to PDF. A missing
                                                // format makes ToLower throw, and the catch uses the
                                                // session's BaseFormat instead. The format then
                                                // stays null if BaseFormat is not in the list
                                                // either.
                                                importModel.SelectedFormat = importModel.FormatCollection.Where(m => m.ToLower() == Selected_format.ToLower()).FirstOrDefault();
                                                // A format of "pdf" matches "PDF" in the list
                                                // without regard to case and keeps the list's own
                                                // spelling; "xyz" finds no match and becomes "PDF".
                                                if (string.IsNullOrEmpty(importModel.SelectedFormat))
                                                    importModel.SelectedFormat = "PDF";
                                            }
                                            catch
                                            {
                                                // If BaseFormat is itself null, this line throws
                                                // from inside the catch, and the exception goes on
                                                // to the catch around the line loop, ending the
                                                // import.
                                                importModel.SelectedFormat = importModel.FormatCollection.Where(m => m.ToLower() == this.BIModel.BaseFormat.ToLower()).FirstOrDefault();

                                            }


                                            // The parent page is added before its prompt pages are
                                            // fetched, so the duplicate check below also compares
                                            // each child with this parent and drops a child that
                                            // matches it.
                                            performanceCollection.Add(importModel);

                                            int drilldown = 0;
                                            // Prompt expansion starts at drilldown level 0 and
                                            // runs off the UI thread.
                                            PerformanceModelCollection temp = await Task.Run(() => ChildPerformanceModelsCollection.GetAllReportPrompts(importModel, drilldown, bimodel: this.BIModel));
                                            // Kept children go into this separate batch, which is
                                            // handed to performanceCollection.Add in one call
                                            // after the loop.
                                            PerformanceModelCollection tempcollection = new PerformanceModelCollection();
                                            // Parameter keys take no part in the comparison, only
                                            // values in order. Values "A","B" and "B","A" give
                                            // "A;B" and "B;A" and do not match, while two pages
                                            // whose keys differ but whose values agree count as
                                            // the same.
                                            foreach (var mdoel in temp)
                                            {
                                                // A child prompt page is kept only when no page
                                                // already collected matches all of these: path,
                                                // format, and parameter values joined with ';'. For
                                                // example, "A;B" equals another page whose values
                                                // are "A" and "B" in that order. Children are
                                                // compared only with pages already collected, not
                                                // with each other in the same batch.
                                                if (performanceCollection.Where(m => (m.PagePath.ToString() == mdoel.PagePath.ToString() && m.SelectedFormat == mdoel.SelectedFormat && string.Join(";", m.Parameters.Select(x => x.Value).ToArray()) == string.Join(";", mdoel.Parameters.Select(x => x.Value).ToArray()))).FirstOrDefault() == null)
                                                {
                                                    tempcollection.Add(mdoel);
                                                }
                                            }
                                            // The prompt lookup for one GO link is awaited before
                                            // the next line is read, so links are processed
                                            // strictly in file order.
                                            performanceCollection.Add(tempcollection);
                                        }
                                        else if (dashboardUrl.ToUpper() == "DASHBOARD")
                                        {
                                            #region Import Dashboard Page From HYPERION
                                            // This value is read but not used by this branch.
                                            string displayNameKey = Common.ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                                            // A PortalPath of "/shared/Sales" is stored as
                                            // "/shared/Sales/". When the key is missing, the
                                            // lookup gives null and EndsWith throws, which ends
                                            // the import through the catch around the loop.
                                            string portalPath = kvCollection.Where(m => m.Key == "PortalPath").Select(m => m.Value.ToString()).FirstOrDefault();
                                            // A trailing slash is appended so that the stored
                                            // portal path always ends with a separator.
                                            if (!portalPath.EndsWith("/"))
                                                portalPath = portalPath + @"/";

                                            if (string.IsNullOrEmpty(portalPath))
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() => 
                                                {
                                                    this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));
                                                  
                                                });
                                                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                                return;
                                            }

                                            // The display name comes from the Page key and is not
                                            // checked, so a link without Page builds a page whose
                                            // name is null.
                                            string name = kvCollection.Where(m => m.Key == "Page").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string Selected_format = kvCollection.Where(m => m.Key == "format").Select(m => m.Value.ToString()).FirstOrDefault();

                                            // Dashboard pages are fixed to the DASH model type
                                            // and, unlike GO links, get no prompt expansion.
                                            PerformanceModel hyperionDashboardModel = new PerformanceModel()
                                            {

                                                #region Property Set
                                                PageName = name,
                                                PagePath = portalPath,
                                                BIModel = BIModel,
                                                Parameters = kvCollection.DashboardParameters,
                                                Model_type = BIModelType.DASH,
                                               SLA_Time = Convert.ToDouble(this.Settings.SLA_TIME),
                                                #endregion
                                            };
                                            try
                                            {
                                                // Format selection follows the GO branch: a
                                                // case-insensitive match against FormatCollection,
                                                // "PDF" when nothing matches, and the session's
                                                // BaseFormat when the format key is missing.
                                                hyperionDashboardModel.SelectedFormat = hyperionDashboardModel.FormatCollection.Where(m => m.ToLower() == Selected_format.ToLower()).FirstOrDefault();
                                                if (string.IsNullOrEmpty(hyperionDashboardModel.SelectedFormat))
                                                    hyperionDashboardModel.SelectedFormat = "PDF";

                                            }
                                            catch
                                            {
                                                hyperionDashboardModel.SelectedFormat = hyperionDashboardModel.FormatCollection.Where(m => m.ToLower() == this.BIModel.BaseFormat.ToLower()).FirstOrDefault();
                                            }

                                            // No duplicate check is made for dashboard pages or
                                            // for GO parent pages, so a link that appears twice in
                                            // the file yields two pages.
                                            performanceCollection.Add(hyperionDashboardModel);
                                            #endregion
                                        }
                                        // The denominator is the total number of lines in the
                                        // file, including comment and blank lines.
                                        Logger4Net.Write(LogLevel.Info, String.Format("Processed {0}/{1} dashboard pages.", performanceCollection.Count, lines.Length));
                                        #endregion

                                    }
                                    else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                    {
                                        // SAP BO links use their own parser, and the generic parse
                                        // done above is discarded.
                                        kvCollection = SAPHttpWebUtility.ParseUrl(line, true);

                                        // The SAP BO values are read from the keys docId,
                                        // sid_type, report_type, r_path and lsX_outputFormat. A
                                        // missing key is passed on as null, except docId, which is
                                        // checked below.
                                        string docId = kvCollection.Where(m => m.Key == "docId").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string sid_type = kvCollection.Where(m => m.Key == "sid_type").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string report_type = kvCollection.Where(m => m.Key == "report_type").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string r_path = kvCollection.Where(m => m.Key == "r_path").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string Selected_format = kvCollection.Where(m => m.Key == "lsX_outputFormat").Select(m => m.Value.ToString()).FirstOrDefault();


                                        // A line without docId ends the whole import, not just
                                        // this line. Pages parsed so far are discarded.
                                        if (string.IsNullOrEmpty(docId))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));
                                               
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                            return;
                                        }

                                        // The download runs on a worker thread. Nothing from this
                                        // call is added to performanceCollection in this method.
                                        await Task.Run(() =>
                                        {
                                            // The parsed values travel to the service in a
                                            // SAPHttpWebUtility object, and the awaited call
                                            // finishes before the next line is read.
                                            SAPHttpWebUtility httpUtil = new SAPHttpWebUtility()
                                            {
                                                docId = docId,
                                                sid_type = sid_type,
                                                report_type = report_type,
                                                r_path = r_path,
                                                Selected_format = Selected_format
                                            };
                                            SAPBOServiceContext.Instance.GetReportDownloadFile(BIModel, httpUtil);
                                        });
                                    }
                                    else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                                    {
                                        // Cognos lines are parsed again with the Cognos parser.
                                        // Only docId is required, and the output format is read
                                        // from ui_outputFormat further down.
                                        kvCollection = CognosHttpWebUtility.ParseUrl(line, true);

                                        string docId = kvCollection.Where(m => m.Key == "docId").Select(m => m.Value.ToString()).FirstOrDefault();
                                        // A missing docId aborts the remaining lines and discards
                                        // pages parsed so far.
                                        if (string.IsNullOrEmpty(docId))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));
                                            
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                            return;
                                        }
                                        // Only the prompt pages returned for this report are
                                        // collected, using the same path, format and parameter
                                        // duplicate check as the GO branch. reportModel itself is
                                        // never added.
                                        PerformanceModel reportModel = new PerformanceModel();
                                        // The same empty reportModel is handed first to the
                                        // download call and then to prompt expansion, so whatever
                                        // the download call sets on it is what GetAllReportPrompts
                                        // starts from.
                                        string Selected_format = kvCollection.Where(m => m.Key == "ui_outputFormat").Select(m => m.Value.ToString()).FirstOrDefault();
                                        await Task.Run(() =>
                                        {
                                            CognosServiceContext.Instance.GetReportDownloadFile(this.BIModel, reportModel, docId, Selected_format);
                                        });
                                        int drilldown = 0;

                                        // Prompt expansion starts at drilldown level 0 on a worker
                                        // thread, only after the download call has returned.
                                        var novemodellist = await Task.Run(() => ChildPerformanceModelsCollection.GetAllReportPrompts(reportModel, drilldown, bimodel: this.BIModel));
                                        var tempnomelist = novemodellist;
                                        var newperformanceCollection = new PerformanceModelCollection();
                                        foreach (var mdoel in tempnomelist)
                                        {
                                            if (performanceCollection.Where(m => (m.PagePath.ToString() == mdoel.PagePath.ToString() && m.SelectedFormat == mdoel.SelectedFormat && string.Join(";", m.Parameters.Select(x => x.Value).ToArray()) == string.Join(";", mdoel.Parameters.Select(x => x.Value).ToArray()))).FirstOrDefault() == null)
                                            {
                                                newperformanceCollection.Add(mdoel);
                                            }
                                        }
                                        // The kept prompt pages are added as one batch; a report
                                        // whose prompts all match earlier pages adds nothing.
                                        performanceCollection.Add(newperformanceCollection);
                                    }
                                    else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                                    {
                                        // For Tableau links that contain "views", the generic
                                        // parse result is discarded and a new collection is filled
                                        // by hand with only the Page and PortalPath keys.
                                        kvCollection = new KeyValCollection();
                                        // The split uses the literal text "views" and drops empty
                                        // pieces. A line such as
                                        // "prefix/site/s1/views/Wb/Sheet?a=1" splits into
                                        // "prefix/site/s1/" and "/Wb/Sheet?a=1". If "views"
                                        // appears more than once, only the first two pieces are
                                        // used.
                                        var viewParts = line.ToString().Split(new[] { "views" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (viewParts.Length > 1)
                                        {
                                            var url = viewParts[0].ToString();
                                            // The site name is whatever follows "site" in the part
                                            // before "views"; with the example above it is "/s1/".
                                            // When there is no "site" text, the site stays empty.
                                            var urllDomain = url.Split(new[] { "site" }, StringSplitOptions.RemoveEmptyEntries);
                                            // Splitting "prefix/site/s1/" on "site" gives
                                            // "prefix/" and "/s1/", and only the second piece is
                                            // used. With no site, the path starts directly with
                                            // the namespace.
                                            string site = string.Empty;
                                            if (urllDomain.Length > 1)
                                            {
                                                site = urllDomain[1];
                                            }
                                            var url1 = viewParts[1];
                                            // The query string is cut off and trailing slashes are
                                            // trimmed. The result is prefixed with
                                            // Bi_namespace_display and then with the site. The
                                            // example gives "/s1/" + namespace + "//Wb/Sheet".
                                            var url2 = url1.Split(new[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                            // The doubled slash between the namespace and the
                                            // workbook is kept. Only trailing slashes and
                                            // backslashes are trimmed, so "/Wb/Sheet/" also ends
                                            // as "/Wb/Sheet".
                                            var path = BIModel.Bi_namespace_display + @"/" + url2.TrimEnd('/').TrimEnd('\\');
                                            path = site + path;
                                            var temppath = path;
                                            // A "sheets" segment is inserted before the last
                                            // segment: ".../Wb/Sheet" becomes
                                            // ".../Wb/sheets/Sheet". The sheet name then stays the
                                            // final segment, which later becomes the page name and
                                            // View_id.
                                            var temppathparts = temppath.Split(new string[] { "/" }, StringSplitOptions.None);
                                            // Tracing "/s1/NS//Wb/Sheet": splitting on "/" keeps
                                            // empty pieces and gives six, namely "", "s1", "NS",
                                            // "", "Wb" and "Sheet". The array grows to seven,
                                            // "Sheet" moves to the last slot and "sheets" takes
                                            // its place, so the join yields
                                            // "/s1/NS//Wb/sheets/Sheet".
                                            var index = temppathparts.Length + 1;
                                            Array.Resize(ref temppathparts, index);
                                            temppathparts[index - 1] = temppathparts[index - 2];
                                            temppathparts[index - 2] = "sheets";


                                            var parhts = String.Join("/", temppathparts);
                                            var viewSeparators = string.Empty;
                                            try
                                            {
                                                // GetFileName returns the text after the last
                                                // separator, "Sheet" in the example. If it throws,
                                                // the Page key is never added and the display name
                                                // below becomes null, but the page is still built.
                                                viewSeparators = Path.GetFileName(parhts);
                                                kvCollection.Add(new KeyVal() { Key = "Page", Value = viewSeparators });
                                            }
                                            catch
                                            {
                                            }
                                            // PortalPath is added in every case, so the lookup
                                            // below always finds a value.
                                            kvCollection.Add(new KeyVal() { Key = "PortalPath", Value = parhts });

                                            string displayNameKey = Common.ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                                            string portalPath = kvCollection.Where(m => m.Key == "PortalPath").Select(m => m.Value.ToString()).FirstOrDefault() + "/";

                                            string displayName = kvCollection.Where(m => m.Key == "Page").Select(m => m.Value.ToString()).FirstOrDefault();
                                            if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                                            {
                                                // The slash added just above is removed again for
                                                // this platform, so PagePath and tableau_content_url
                                                // end without a separator.
                                                portalPath = portalPath.TrimEnd('/').TrimEnd('\\'); 
                                            }
                                            // This model only serves as the template read by the
                                            // loop below; in the example its PagePath is
                                            // "/s1/NS//Wb/sheets/Sheet".
                                            PerformanceModel reportModel = new PerformanceModel()
                                            {
                                                #region Property Set
                                                PageName = displayName,
                                                PagePath = portalPath,
                                                BIModel = BIModel,
                                                Model_type = BIModelType.DASH,
                                                Parameters = kvCollection.DashboardParameters,
                                                #endregion
                                            };

                                            if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                                            {
                                                reportModel.SelectedLoad = "TableauView";
                                                reportModel.Model_type = BIModelType.TableauView;
                                            }

                                            PerformanceModelCollection reportperformanceCollection = new PerformanceModelCollection();
                                            reportperformanceCollection.Add(reportModel);
                                            PerformanceModelCollection templiscostcreate = new PerformanceModelCollection();
                                            // Only one model is ever in this collection. Each
                                            // entry is rebuilt as a TableauView page with the
                                            // plan's default format and SLA time.
                                            foreach (var temtab in reportperformanceCollection)
                                            {
                                                var tabModel = temtab;

                                                // The session model is cloned so that only LabelId
                                                // is read from it. The page's BIModel is then
                                                // re-resolved from UserCollection by that LabelId,
                                                // and stays null if no user matches.
                                                var modelr = (BIModel)tabModel.BIModel.Clone();

                                                // The page that reaches the plan is this new model,
                                                // not reportModel. The path, names and parameters
                                                // are copied, while the format and SLA time come
                                                // from the plan settings.
                                                PerformanceModel newmodel = new PerformanceModel();
                                                newmodel.PagePath = tabModel.PagePath;
                                                newmodel.BIModel = modelr;
                                                newmodel.Name = tabModel.Name;
                                                newmodel.PageName = tabModel.PageName;
                                                newmodel.Parameters = tabModel.Parameters;
                                                newmodel.Model_type = BIModelType.TableauView;
                                                // The content URL is the same string as the page
                                                // path, such as "/s1/NS//Wb/sheets/Sheet".
                                                newmodel.tableau_content_url = tabModel.PagePath;
												newmodel.SLA_Time = Convert.ToDouble(this.Settings.SLA_TIME);

                                                // View_id is the last non-empty path segment, which
                                                // is the sheet name from the example, "Sheet".
                                                var urlparts = newmodel.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                // Splitting that path on "//" and "/" without empty
                                                // pieces gives "s1", "NS", "Wb", "sheets" and
                                                // "Sheet", so View_id is "Sheet". A path made only
                                                // of slashes gives no pieces and leaves View_id
                                                // unset.
                                                if (urlparts.Length > 0)
                                                {
                                                    newmodel.View_id = urlparts[urlparts.Length - 1];
                                                }



                                                newmodel.BIModel = newmodel.UserCollection.Where(m => m.LabelId == modelr.LabelId).FirstOrDefault();
                                                // The format ignores the link, whose query string
                                                // was cut off earlier; the plan's DefaultFormat is
                                                // used for every Tableau view page.
                                                newmodel.SelectedFormat = this.Settings.DefaultFormat;                                                                                                
                                                // BITab_runtype is fixed to View for every page made
                                                // from a "views" link.
                                                newmodel.BITab_runtype = BITableauRunType.View;
                                                templiscostcreate.Add(newmodel);
                                            }
                                            // Tableau view pages are added without any duplicate
                                            // check, so the same view listed twice gives two
                                            // pages.
                                            foreach (var item in templiscostcreate)
                                            {
                                                performanceCollection.Add(item);
                                            }

                                        }
                                        else
                                        {
                                            // Links without "views" are parsed into named
                                            // parameters instead of path segments.
                                            kvCollection = TableauHttpWebUtility.ParseUrl(line, true);

                                            // These keys come from the Tableau parser. Only
                                            // pagePath is required, and any other missing key is
                                            // passed on to the service as null.
                                            string pagePath = kvCollection.Where(m => m.Key == "pagePath").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string tableauContenturl = kvCollection.Where(m => m.Key == "tableauContenturl").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string projectid = kvCollection.Where(m => m.Key == "projectid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string workbookid = kvCollection.Where(m => m.Key == "workbookid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string tabuserid = kvCollection.Where(m => m.Key == "tabuserid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string viewid = kvCollection.Where(m => m.Key == "viewid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string siteid = kvCollection.Where(m => m.Key == "siteid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string sap_item_cuid = kvCollection.Where(m => m.Key == "sap_item_cuid").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string report_type = kvCollection.Where(m => m.Key == "report_type").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string pageName = kvCollection.Where(m => m.Key == "pageName").Select(m => m.Value.ToString()).FirstOrDefault();
                                            string Selected_format = kvCollection.Where(m => m.Key == "lsX_outputFormat").Select(m => m.Value.ToString()).FirstOrDefault();
                                            try
                                            {
                                                // The page name falls back to the last path segment.
                                                // A null pagePath throws here and is swallowed, and
                                                // the empty-path check below then ends the import.
                                                if (string.IsNullOrEmpty(pageName))
                                                {
                                                    pageName = System.IO.Path.GetFileName(pagePath.TrimEnd('/').TrimEnd('\\'));
                                                }
                                            }
                                            catch
                                            {

                                            }
                                            // A line without a pagePath ends the whole import, not
                                            // just this line. Earlier pages are discarded as well.
                                            if (string.IsNullOrEmpty(pagePath))
                                            {
                                                ApplicationDispatcher.Instance.Dispatch(() =>
                                                {
                                                    this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));

                                                });
                                                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                                return;
                                            }
                                            // As with SAP BO, the values go to the service in a
                                            // utility object, and the awaited call completes
                                            // before the next line is read.
                                            await Task.Run(() =>
                                            {
                                                TableauHttpWebUtility httpUtil = new TableauHttpWebUtility()
                                                {
                                                    pagePath = pagePath,
                                                    tableauContenturl = tableauContenturl,
                                                    projectid = projectid,
                                                    workbookid = workbookid,
                                                    tabuserid = tabuserid,
                                                    viewid = viewid,
                                                    siteid = siteid,
                                                    sap_item_cuid = sap_item_cuid,
                                                    report_type = report_type,
                                                    pageName = pageName,
                                                    Selected_format = Selected_format
                                                };
                                                TableauServiceContext.Instance.GetReportDownloadFile(BIModel, httpUtil);
                                            });
                                        }
                                    }
                                    else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                    {
                                        // MicroStrategy links use their own parser. The same
                                        // parameter names are read as in the Tableau fallback.
                                        kvCollection = MicroHttpWebUtility.ParseUrl(line, true);


                                        // The MicroStrategy result is read with the same key names
                                        // as the Tableau fallback, and pagePath is again the only
                                        // required value.
                                        string pagePath = kvCollection.Where(m => m.Key == "pagePath").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string tabuserid = kvCollection.Where(m => m.Key == "tabuserid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string viewid = kvCollection.Where(m => m.Key == "viewid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string report_type = kvCollection.Where(m => m.Key == "report_type").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string tableauContenturl = kvCollection.Where(m => m.Key == "tableauContenturl").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string projectid = kvCollection.Where(m => m.Key == "projectid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string siteid = kvCollection.Where(m => m.Key == "siteid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string sap_item_cuid = kvCollection.Where(m => m.Key == "sap_item_cuid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string workbookid = kvCollection.Where(m => m.Key == "workbookid").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string pageName = kvCollection.Where(m => m.Key == "pageName").Select(m => m.Value.ToString()).FirstOrDefault();
                                        string Selected_format = kvCollection.Where(m => m.Key == "lsX_outputFormat").Select(m => m.Value.ToString()).FirstOrDefault();
                                        try
                                        {
                                            if (string.IsNullOrEmpty(pageName))
                                            {
                                                // For a pagePath of "Folder/Report/", the trailing
                                                // slash is trimmed and GetFileName returns "Report".
                                                // A null pagePath throws here and is ignored, and
                                                // the check below then ends the import.
                                                pageName = System.IO.Path.GetFileName(pagePath.TrimEnd('/').TrimEnd('\\'));
                                            }
                                        }
                                        catch
                                        {

                                        }
                                        // A missing pagePath aborts the remaining lines and
                                        // discards pages parsed so far.
                                        if (string.IsNullOrEmpty(pagePath))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} lines.", performanceCollection.Count, lineCount));
                                              
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                                            return;
                                        }
                                        await Task.Run(() =>
                                        {
                                            MicroHttpWebUtility httpUtil = new MicroHttpWebUtility()
                                            {
                                                pagePath = pagePath,
                                                tabuserid = tabuserid,
                                                viewid = viewid,
                                                report_type = report_type,
                                                tableauContenturl = tableauContenturl,
                                                projectid = projectid,
                                                siteid = siteid,
                                                sap_item_cuid = sap_item_cuid,
                                                workbookid = workbookid,
                                                pageName = pageName,
                                                Selected_format = Selected_format
                                            };
                                            // The awaited download completes before the next line
                                            // is read, and nothing it returns is added to the
                                            // collected pages here.
                                            MicroStrategyServiceContext.Instance.GetReportDownloadFile(BIModel, httpUtil);
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The failure message counts the pages collected before the error
                            // against the lines read so far. The exception is logged after the
                            // dispatcher call, and the method returns with nothing added to the
                            // plan.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                this.Is_BusyModel.SetBusyIndicator(true, String.Format("Processed {0}/{1} dashboard pages.", performanceCollection.Count, lineCount));
                              
                            });
                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                            Logger4Net.WriteException(ex);
                            return;
                        }

                        // When nothing was collected, the session model is cleared on the
                        // dispatcher and nothing is added or verified.
                        if (performanceCollection.Count <= 0)
                        {
                            // SAP BO lines, Tableau links without "views" and MicroStrategy lines
                            // add no pages in this method. A file made only of those, or only of
                            // blank and "--" lines, therefore ends here.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                this.BIModel = null;
                            });
                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
                            return;
                        }


                        // The busy text moves to the verify phase before the pages are added to
                        // the plan.
                        this.Is_BusyModel.SetBusyIndicator(true, String.Format("Verifying Imported dashboard/report pages..."));
                        EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = true });
                        Logger4Net.Write(LogLevel.Info, "Verifying Imported dashboard/report pages...");

                        // Culture settings are applied before the plan is updated and verification
                        // starts.
                        ConfigurationHelper.SetCultureSettings();

                        // Pages join the plan before verification, so they remain in the plan even
                        // when verification later throws.
                        this.PerformanceModel_Collection.Add(performanceCollection);
                        // The change notification passes an expression naming
                        // PerformanceModel_Collection, so bindings to that property refresh after
                        // the batch is added.
                        base.OnPropertyChanged(() => this.PerformanceModel_Collection);
                        // When the TreeModelData flag is not true, the imported pages are added to
                        // the plan but neither refreshed nor verified.
                        if (TreeModelData.Instance.AutoBenchmarkOrVerify == true)
                        {
                            if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // With a degree of one, views are refreshed strictly one at a
                                // time, and this call returns only after all of them finish.
                                Parallel.ForEach(performanceCollection.ToList(),
                                   new ParallelOptions { MaxDegreeOfParallelism = 1 },
                                 model =>
                                 {
                                     // Parallel.ForEach returns only after every item is done, so
                                     // the calling thread waits here. Each page is refreshed with
                                     // RefreshModelIndividual and the fixed arguments 0, 0 and
                                     // false.
                                     RefreshModelIndividual(model, 0, 0, false);
                                 });
                            }
                            else
                            {
                                #region Start Original Verify
                                // Other platforms are verified together in one awaited call.
                                await this.Verify(performanceCollection.ToList(), false);
                                #endregion
                            }
                            // The count logged is the number of pages imported, whichever path
                            // verified them.
                            Logger4Net.Write(LogLevel.Info, string.Format("verified {0} dashboard/report pages.", performanceCollection.Count));

                        }
                        // The progress section visibility is updated off the UI thread after
                        // import and any verification.
                        await Task.Run(this.LoadingProgressBarSectionVisibility);
                    }

                    #endregion


                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the user sees only the busy indicator being
                // cleared.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Always clears the busy state, including after every early return above.
                this.Is_BusyModel.SetBusyIndicator(false);
                // The cursor event is sent with IsBusy false after the indicator is lowered,
                // matching the events with IsBusy true raised earlier.
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan_Details, new CommonEventArgs() { Data = this.TestPlan_Details, IsBusy = false });
            }
        }
        #endregion

        #endregion Methods


    }
}
