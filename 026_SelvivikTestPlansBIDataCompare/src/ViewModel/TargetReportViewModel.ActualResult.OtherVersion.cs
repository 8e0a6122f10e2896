/*
 * Loads the target ("actual") report definition for a data comparison from a text file the user
 * picks. It first checks the session of the BI server described by BIModel_Two. It then reads the
 * file line by line, skips blank lines and lines starting with "--", and parses each line with the
 * URL parser for that server's software type. The first line that passes the parser's checks ends
 * the loop, and its path, name, ids and parameters are copied onto the shared DataCompare_Model.
 * Each early exit while reading, and the outer catch, writes the same error text to the model's
 * Message_window through the dispatcher and raises the busy-cursor event with IsBusy false. When
 * at least one entry was collected, Get_Varaibles_Info runs on a worker thread and PropertyChanged
 * is raised for DataCompare_Model.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Win32;
using Selvivik.Data;
using Selvivik.Controls;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using Selvivik.Common;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Runs when the user asks to load the actual result. Because it is async void, it returns
        /// to the caller at the first await and cannot be awaited, and any exception not caught
        /// inside it is raised on the caller's synchronization context. It reads BIModel_Two,
        /// Settings, Test_Plan and DataCompare_Model from the rest of the class and writes its
        /// results into DataCompare_Model.
        /// </summary>
        public async void Get_Actual_Result() {

            OpenFileDialog source_dialog = new OpenFileDialog();
            // The dialog suggests a file named Import and shows only .txt files; the filter text
            // built below is "Documents (.txt)|*.txt".
            source_dialog.FileName = "Import";
            source_dialog.DefaultExt = ".txt";
            source_dialog.Filter = string.Format("Documents ({0})|*{0}", ".txt");
            // ShowDialog returns a nullable bool, and only an explicit true, meaning a file was
            // chosen, goes on. Cancelling or closing the dialog leaves everything untouched.
            Nullable<System.Boolean> source_result_Get_Actual_Result = source_dialog.ShowDialog();
            if (source_result_Get_Actual_Result == true)
            {
                var isConnectionavailable_actual = true;
                // The busy text and the busy-cursor event are raised together here and at each
                // later stage, so the UI shows both a message and a wait cursor.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                // Each branch checks BIModel_Two, whose type chooses the branch. If the type matches
                // none of these branches, the flag stays true and processing goes on without a
                // session check.
                if (this.BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    // Each CheckBISession overload takes a list, so the single connection is
                    // wrapped in a one-element list, and the returned bool becomes the connection
                    // flag.
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    isConnectionavailable_actual = await BIServiceContext.Instance.CheckBISession(searchUserCollection);
                }
                else if (this.BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    isConnectionavailable_actual = await SAPBOServiceContext.Instance.CheckBISession(searchUserCollection);
                }
                else if (this.BIModel_Two.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    isConnectionavailable_actual = await CognosServiceContext.Instance.CheckBISession(searchUserCollection);
                }
                else if (this.BIModel_Two.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    // Tableau's session check takes an extra false argument that the other
                    // services' checks do not.
                    isConnectionavailable_actual = await TableauServiceContext.Instance.CheckBISession(searchUserCollection, false);
                }
                else if (this.BIModel_Two.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    isConnectionavailable_actual = await BIPublisherServiceContext.Instance.CheckBISession(searchUserCollection);
                }
                else if (this.BIModel_Two.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    List<BIModel> searchUserCollection = new List<BIModel>();
                    searchUserCollection.Add(this.BIModel_Two);

                    isConnectionavailable_actual = await MicroStrategyServiceContext.Instance.CheckBISession(searchUserCollection);
                }
                // When the check fails, the busy state is cleared and nothing is loaded.
                if (isConnectionavailable_actual)
                {
                    //Create cookies
                    if (this.BIModel_Two != null && this.BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        // For OBIEE only, user cookies are created for the connection with the
                        // configured TimeOut. The call is awaited, so it finishes before the file
                        // is read.
                        List<BIModel> list = new List<BIModel>();
                        list.Add(this.BIModel_Two);
                        await Cookie_Container.CreateUsersCookie(list, this.Settings.TimeOut, false);
                    }

                    // Switches the busy text from the connection stage to the processing stage.
                    Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                    // Gathers the models to load. It stays local and serves only to tell, after
                    // the loop, whether any line produced a usable entry.
                    DataCompareModelCollection collection = new DataCompareModelCollection();
                    String[] columns = File.ReadAllLines(source_dialog.FileName);
                    Int32 lineCount = 0;
                    try
                    {
                        // Reopens the chosen file for streaming. The using block closes it whether
                        // the loop ends by break, by return or by an exception.
                        using (StreamReader sr = new StreamReader(source_dialog.FileName))
                        {
                            String line = string.Empty;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Counts every line read, blank and comment lines included.
                                lineCount++;
                                String target_url = string.Empty; String name = string.Empty;
                                // Lines that are empty or whitespace after trimming, and lines
                                // whose trimmed text starts with "--", are skipped, so the file
                                // can hold comments and spacing before the report line.
                                if (!string.IsNullOrEmpty(line.ToString().Trim()) && !(line.ToString().Trim().StartsWith("--")))
                                {
                                    // A fresh key/value holder is made for each line. Each branch
                                    // replaces its collection with its own parser's output, so no
                                    // values carry over between lines.
                                    KVPair Kv_Collection = new KVPair();
                                    Kv_Collection.kvCollection = new KeyValCollection();

                                    // OBIEE and BI Publisher lines share one parser and the same
                                    // handling. Only the first matching branch matters, since each
                                    // branch ends in break, continue or return.
                                    if (this.BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel_Two.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                    {
                                        Kv_Collection.kvCollection = HttpWebUtility.ParseUrl(line, true);

                                        // The action is the text between the first and second '?'
                                        // of the first parsed value. For a first value of
                                        // "saw.dll?Go," the split gives "Go,", the trailing comma
                                        // is removed, and "GO" passes the check below. A value
                                        // with no '?' makes index 1 out of range, which the outer
                                        // catch turns into the error message.
                                        String action = Kv_Collection.kvCollection[0].Value.ToString().Split('?')[1].Trim();
                                        if (action.EndsWith(","))
                                        {
                                            action = action.Substring(0, action.Length - 1);
                                        }
                                        // A line whose action is empty or is not GO, in any letter
                                        // case, is skipped without error, and the loop reads the
                                        // next line.
                                        if (string.IsNullOrEmpty(action.Trim()) || action.ToUpper() != "GO")
                                        {
                                            continue;
                                        }

                                        // FirstOrDefault gives null when the line has no url
                                        // parameter, which leads to the error exit below.
                                        target_url = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "url").Select(y => y.Value).FirstOrDefault();

                                        if (string.IsNullOrEmpty(target_url))
                                        {
                                            // The message window is bound to the UI, so it is
                                            // cleared and written through the dispatcher. The
                                            // busy-cursor event is then raised with IsBusy false
                                            // before returning.
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.DataCompare_Model.Message_window.Clear();
                                                this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                            return;
                                        }
                                        // The report name is the last path segment of the URL
                                        // after trailing slashes and backslashes are trimmed:
                                        // "/shared/Sales/Revenue/" becomes "/shared/Sales/Revenue"
                                        // and then "Revenue".
                                        name = Path.GetFileName(target_url.TrimEnd('/').TrimEnd('\\'));
                                        DataCompare_Model.Target_Path = target_url;
                                        // Target_Path keeps the full URL, and Target_Name keeps
                                        // only the derived segment.
                                        DataCompare_Model.Target_Name = name;
                                        DataCompare_Model.BICONN_ID_TWO = this.BIModel_Two;
                                        // The connection assigned just above is replaced by the
                                        // entry in UserCollection_Two with the same Id.
                                        // FirstOrDefault gives null when no entry matches.
                                        DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_Two.Where(bI => bI.Id == this.BIModel_Two.Id).FirstOrDefault();
                                        // Copies the live session values of BIModel_Two onto the
                                        // matched entry. If no entry matched, the null reference
                                        // throws, and the empty catch lets processing go on
                                        // without the copy.
                                        try
                                        {
                                            DataCompare_Model.BICONN_ID_TWO.SessionId = this.BIModel_Two.SessionId;
                                            DataCompare_Model.BICONN_ID_TWO.wSession = this.BIModel_Two.wSession;
                                        } catch(Exception) { }
                                        // OBIEE and BI Publisher keep the parser's dashboard
                                        // parameters as the target parameters.
                                        DataCompare_Model.Target_Parameters = Kv_Collection.kvCollection.DashboardParameters;
                                        // Adding and breaking here means only the first line with
                                        // a GO action is used; later lines in the file are not
                                        // read.
                                        collection.Add(DataCompare_Model);
                                        break;
                                    }
                                    if (this.BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                    {
                                        // Business Objects lines carry DocumentId, sIDType,
                                        // reportType and path parameters. Only DocumentId is
                                        // required; missing ones stay null.
                                        Kv_Collection.kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
                                        Kv_Collection.docId = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "DocumentId").Select(y => y.Value).FirstOrDefault();
                                        Kv_Collection.sid_type = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "sIDType").Select(y => y.Value).FirstOrDefault();
                                        Kv_Collection.report_type = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "reportType").Select(y => y.Value).FirstOrDefault();
                                        Kv_Collection.r_path = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "path").Select(y => y.Value).FirstOrDefault();
                                        // A missing DocumentId takes the same error exit as a
                                        // missing URL in the other branches.
                                        if (string.IsNullOrEmpty(Kv_Collection.docId))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.DataCompare_Model.Message_window.Clear();
                                                this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                            return;
                                        }
                                        // The report variables are fetched on a thread-pool thread
                                        // from the parsed values, the shared model and Settings.
                                        // The call is awaited, so the UI thread stays free while
                                        // the loop waits for it.
                                        await System.Threading.Tasks.Task.Run(() =>
                                        {
                                            SAPBOServiceContext.Instance.Get_Actual_Report_Variables_BOJ(Kv_Collection, this.DataCompare_Model, this.Settings);
                                        });
                                        break;
                                    }
                                    if (this.BIModel_Two.BI_Type.softwareType == BISoftware.COGNOS)
                                    {
                                        // Cognos lines must carry a UserId parameter, which is
                                        // stored as docId and checked in the same way as the
                                        // Business Objects document id.
                                        Kv_Collection.kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
                                        Kv_Collection.docId = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "UserId").Select(y => y.Value).FirstOrDefault();
                                        if (string.IsNullOrEmpty(Kv_Collection.docId))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.DataCompare_Model.Message_window.Clear();
                                                this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                            return;
                                        }
                                        await System.Threading.Tasks.Task.Run(() =>
                                        {
                                            // Runs on a thread-pool thread; the model is added to
                                            // the collection only after this await completes.
                                            CognosServiceContext.Instance.Get_Actual_Report_Variables_Cognos(Kv_Collection, this.DataCompare_Model, this.Settings);
                                        });
                                        collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                    if (this.BIModel_Two.BI_Type.softwareType == BISoftware.TABLEAU)
                                    {
                                        // Tableau lines carry the report URL plus project,
                                        // workbook, user, view, site, CUID, content URL, actual
                                        // type and name parameters. Each lookup gives null when
                                        // its parameter is missing.
                                        Kv_Collection.kvCollection = TableauHttpWebUtility.ParseUrl(line, true);

                                        target_url = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "url").Select(y => y.Value).FirstOrDefault();
                                        String targetReportProject_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportProject_ID").Select(y => y.Value).FirstOrDefault();
                                        String targetReportWorkbook_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportWorkbook_ID").Select(y => y.Value).FirstOrDefault();
                                        String targetReportTabUser_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportTabUser_ID").Select(y => y.Value).FirstOrDefault();
                                        String targetReportView_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportView_ID").Select(y => y.Value).FirstOrDefault();
                                        String targetReportSiteID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportSiteID").Select(y => y.Value).FirstOrDefault();
                                        String targetReportCUID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportCUID").Select(y => y.Value).FirstOrDefault();
                                        String target_tableau_content_url = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetTableauContentURL").Select(y => y.Value).FirstOrDefault();
                                        String report_type = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportActualType").Select(y => y.Value).FirstOrDefault();
                                        name = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportName").Select(y => y.Value).FirstOrDefault();
                                    
                                        // When no TargetReportName is given, the name is taken
                                        // from the last URL segment, as in the OBIEE branch. A
                                        // null URL makes TrimEnd throw; the catch swallows that,
                                        // and the null URL then takes the error exit below.
                                        try
                                        {
                                            if (string.IsNullOrEmpty(name))
                                            {
                                                name = target_url.TrimEnd('/').TrimEnd('\\');
                                                name = Path.GetFileName(name.TrimEnd('/').TrimEnd('\\'));
                                            }
                                        }
                                        catch { }
                                        
                                        if (string.IsNullOrEmpty(target_url))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.DataCompare_Model.Message_window.Clear();
                                                this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                            return;
                                        }
                                        DataCompare_Model.Target_Path = target_url;
                                        // Unlike the other branches, the Tableau branch also
                                        // copies Data_ResultSet from Settings onto the model.
                                        DataCompare_Model.Data_ResultSet = this.Settings.Data_ResultSet;
                                        DataCompare_Model.BICONN_ID_TWO = this.BIModel_Two;
                                        DataCompare_Model.Target_Name = name;
                                        DataCompare_Model.Target_Parameters = Kv_Collection.kvCollection.TableauParameters;
                                        // The ids are copied as parsed, so each one is null where
                                        // its parameter was absent from the line.
                                        DataCompare_Model.Target_Project_Id = targetReportProject_ID;
                                        DataCompare_Model.Target_Workbook_id = targetReportWorkbook_ID;
                                        DataCompare_Model.Target_Tab_User_id = targetReportTabUser_ID;
                                        DataCompare_Model.Target_View_id = targetReportView_ID;
                                        DataCompare_Model.Target_SiteId = targetReportSiteID;
                                        DataCompare_Model.Target_SAP_REPORT_CUID = targetReportCUID;
                                        DataCompare_Model.Target_tableau_content_url = target_tableau_content_url;

                                        //setting the default value
                                        //Makes the tableau workbook embeded with params
                                        if (!(HttpUtility.UrlDecode(this.DataCompare_Model.Target_Parameters).ToLower().Contains(":size".ToLower())))
                                        {
                                            String tableauresolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                            DataCompare_Model.Target_Parameters = this.DataCompare_Model.Target_Parameters + "&:size=" + tableauresolution;
                                        }
                                        // The same decoded, lowercased check is made for
                                        // "toolbar"; when it is absent, the literal text shown is
                                        // appended as written.
                                        if (!(HttpUtility.UrlDecode(this.DataCompare_Model.Target_Parameters).ToLower().Contains(("toolbar").ToLower())))
                                        {
                                            DataCompare_Model.Target_Parameters = this.DataCompare_Model.Target_Parameters + "&toolbar = no";
                                        }
                                        // The connection assigned above is replaced by the entry
                                        // with the same Id in UserCollection_One, or by null when
                                        // none matches.
                                        DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_One.Where(bI => bI.Id == this.BIModel_Two.Id).FirstOrDefault();
                                        // The model type comes from the TargetReportActualType
                                        // parameter, parsed by name into BIModelType. A missing
                                        // parameter (null, so ToString throws) or a name that is
                                        // not a member falls back to TABLEAU_ACTUAL.
                                        BIModelType Report_type = BIModelType.TABLEAU_ACTUAL;
                                        try { Report_type = (BIModelType)Enum.Parse(typeof(BIModelType), report_type.ToString()); }
                                        catch { Report_type = BIModelType.TABLEAU_ACTUAL; }

                                        // The model type and the target model type always get the
                                        // same value.
                                        this.DataCompare_Model.Model_type = Report_type;
                                        this.DataCompare_Model.Target_ModelType = Report_type;

                                        collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                    if (this.BIModel_Two.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                    {
                                        // MicroStrategy lines use their own parser but read the
                                        // same parameter names as the Tableau branch, except that
                                        // the URL and project id are looked up as "URL" and
                                        // "targetReportProject_ID".
                                        Kv_Collection.kvCollection = MicroHttpWebUtility.ParseUrl(line, true);
                                        string Url = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "URL").Select(y => y.Value).FirstOrDefault();
                                        string projectID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "targetReportProject_ID").Select(y => y.Value).FirstOrDefault();
                                        string TargetTableauContentURL = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetTableauContentURL").Select(y => y.Value).FirstOrDefault();
                                        string targetReportSiteID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportSiteID").Select(y => y.Value).FirstOrDefault();
                                        string targetReportWorkbook_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportWorkbook_ID").Select(y => y.Value).FirstOrDefault();
                                        string targetReportTabUser_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportTabUser_ID").Select(y => y.Value).FirstOrDefault();
                                        string targetReportView_ID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportView_ID").Select(y => y.Value).FirstOrDefault();
                                        string targetReportCUID = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportCUID").Select(y => y.Value).FirstOrDefault();
                                        string targetReportName = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportName").Select(y => y.Value).FirstOrDefault();
                                        string TargetReportActualType = Kv_Collection.kvCollection.Where(x => x.Parameter_Name == "TargetReportActualType").Select(y => y.Value).FirstOrDefault();
                                        // The name falls back to the last URL segment, as in the
                                        // Tableau branch. A null Url throws inside the try, and
                                        // the code then takes the error exit below.
                                        try
                                        {
                                            if (string.IsNullOrEmpty(targetReportName))
                                            {
                                                targetReportName = Url.TrimEnd('/').TrimEnd('\\');
                                                targetReportName = Path.GetFileName(targetReportName.TrimEnd('/').TrimEnd('\\'));
                                            }
                                        }
                                        catch { }
                                        if (string.IsNullOrEmpty(Url))
                                        {
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                                this.DataCompare_Model.Message_window.Clear();
                                                this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                            });
                                            EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                            return;
                                        }
                                        DataCompare_Model.Target_Path = Url;
                                        DataCompare_Model.BICONN_ID_TWO = this.BIModel_Two;
                                        DataCompare_Model.Target_Name = targetReportName;
                                        // Here the parameters are stored URL-decoded. The Tableau
                                        // branch stores them as parsed and also adds size and
                                        // toolbar values, which this branch does not.
                                        DataCompare_Model.Target_Parameters = HttpUtility.UrlDecode(Kv_Collection.kvCollection.TableauParameters);
                                        DataCompare_Model.Target_Project_Id = projectID;
                                        DataCompare_Model.Target_Workbook_id = targetReportWorkbook_ID;
                                        DataCompare_Model.Target_Tab_User_id = targetReportTabUser_ID;
                                        DataCompare_Model.Target_View_id = targetReportView_ID;
                                        DataCompare_Model.Target_SiteId = targetReportSiteID;
                                        DataCompare_Model.Target_SAP_REPORT_CUID = targetReportCUID;
                                        DataCompare_Model.Target_tableau_content_url = TargetTableauContentURL;
                                        // As in the Tableau branch, the connection is replaced by
                                        // the matching UserCollection_One entry, or by null.
                                        DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_One.Where(bI => bI.Id == this.BIModel_Two.Id).FirstOrDefault();
                                        // The model joins the collection unless its actual type is
                                        // MICROSTRATEGY_ACTUAL or SAPBW_ACTUAL. A missing type
                                        // (null) compares unequal to both, so the model is added.
                                        // Either way the loop ends here.
                                        if (TargetReportActualType != BIModelType.MICROSTRATEGY_ACTUAL.ToString() && TargetReportActualType != BIModelType.SAPBW_ACTUAL.ToString()) collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                }
                            }                            
                            // Reached after the loop ends by break or by running out of lines. An
                            // empty collection gives the error message and stops before loading,
                            // for example when the file holds only blank and "--" lines or only
                            // non-GO OBIEE lines.
                            if (collection.Count <= 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    this.DataCompare_Model.Message_window.Clear();
                                    this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                                });
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                                return;
                            }
                        }
                        try 
                        {
                            // Loading runs only when the collection has at least one entry. The
                            // variables are fetched into the shared model on a thread-pool thread
                            // and awaited.
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                            await System.Threading.Tasks.Task.Run(() => { this.DataCompare_Model.Get_Varaibles_Info(); });
                        }
                        catch (OperationCanceledException ex)
                        {
                            // A cancelled load is logged at Info level as an aborted query for the
                            // test plan's name, together with the exception. No message is shown
                            // in the window.
                            Logger4Net.Write(LogLevel.Info, string.Format("{0} Query Execution Aborted", this.Test_Plan.Name));
                            Logger4Net.WriteException(ex);
                        }
                        catch (Exception ex)
                        {
                            // Any other failure during loading is only logged, and the method
                            // still reaches the finally block.
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Raised on every outcome of the load, so bindings re-read
                            // DataCompare_Model whether or not the variables were fetched.
                            this.OnPropertyChanged(() => DataCompare_Model);
                        }
                    }
                    catch (Exception)
                    {
                        
                        // Catches failures from opening or parsing the file, such as a first value
                        // with no '?', and reports them with the same error text and a cleared
                        // busy cursor. Exceptions from the load stage are caught by the inner
                        // handlers and do not reach here.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            this.DataCompare_Model.Message_window.Clear();
                            this.DataCompare_Model.Message_window.Add("Error: Source Report name is not loaded or not properly provided");
                        });
                        EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    }
                    finally { }
                }
                else
                {
                    // A failed session check clears both the busy indicator and the busy cursor,
                    // and the chosen file is never opened.
                    Is_BusyModel.SetBusyIndicator(false, string.Empty);
                    EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }            
        }
    }
}
