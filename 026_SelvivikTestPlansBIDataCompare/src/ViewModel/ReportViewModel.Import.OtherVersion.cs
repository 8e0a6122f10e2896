/*
 * Imports one report definition from a user-chosen text file into the shared DataCompare_Model as
 * the target side of a comparison, using the BI connection BIModel_Two. The click handler first
 * checks that connection's session with the service for its platform, then reads the file line by
 * line, skips blank and "--" lines, and gives the first usable line to a platform-specific URL
 * parser whose key/value pairs fill the Target_* properties. Most branches add the filled model to
 * a local collection; if it stays empty the user is told and the handler stops, otherwise
 * SetProperties runs on a worker thread. Progress is reported both through Is_BusyModel's
 * indicator text and through EventsHandler busy-cursor events carrying Test_Plan, and every early
 * return raises that event with IsBusy false.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;
using Selvivik.Common.Logging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Threading;
using Selvivik.Controls.Browser;
using System.Collections.Generic;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System.Web;
using System.Windows;
using Selvivik.Data;
using Selvivik.Common;
using System.Security.Policy;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.ChartView;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.DataCompare;
using System.Web.UI.WebControls;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    #region << Class ReportViewModel >>
    /// <summary>
    /// Class that is a ViewModel for Report.
    /// </summary>
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {

        #region Events

        /// <summary>
        /// Being async void, this handler cannot be awaited by whoever raises the click, and each
        /// part after an await runs as a continuation. Failures while reading and parsing the file
        /// are turned into a message by the outer catch further down instead of being thrown.
        /// </summary>
        private async void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            // Only .txt files are offered, and the dialog opens with "Import" as the suggested
            // file name.
            OpenFileDialog dialog = new OpenFileDialog { FileName = "Import", DefaultExt = ".txt", Filter = $"Documents ({".txt"})|*{".txt"}" };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog gives false
            // or null and the handler ends before any busy state is set.
            if (result == true)
            {
                // The busy indicator text changes at each stage (checking, processing, loading),
                // so the user can see which await the handler is waiting on.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var testPlan = this.Test_Plan;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                bool checkstatus = true;
                // The session check is chosen by the target platform and checks BIModel_Two. A
                // platform with no branch here keeps checkstatus = true and goes on without a check.
                if (BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    var response = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two });
                    checkstatus = response;
                }
                else if (BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    var response = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two });
                    checkstatus = response;
                }
                else if (BIModel_Two.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    var response = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two });
                    checkstatus = response;
                }
                else if (BIModel_Two.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    var response = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two }, false);
                    checkstatus = response;
                }
                else if (BIModel_Two.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                {
                    var response = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two});
                    checkstatus = response;
                }
                else if (BIModel_Two.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                {
                    var response = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel_Two});
                    checkstatus = response;
                }
                // When the session check fails, nothing below runs and the busy state set above is
                // cleared in the else branch.
                if (checkstatus)
                {

                    if (BIModel_Two != null)
                    {
                        if (BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            // The cookie set-up is awaited before the file is opened, so the later
                            // loading step starts with the OBIEE user's cookies already created
                            // for Settings.TimeOut.
                            await Entities.Cookie_Container.CreateUsersCookie(new List<BIModel>() { BIModel_Two }, Settings.TimeOut);
                        }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                    var testPlan1 = this.Test_Plan;
                    EventsHandler.RaiseOnBusyCursorChanged(testPlan1, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });
                    // In the code here the collection is only counted after the loop, to decide
                    // whether anything was imported. It holds the shared DataCompare_Model
                    // instance itself, which each branch fills in place.
                    DataCompareModelCollection collection = new DataCompareModelCollection();
                    int lineCount = 0;
                    try
                    {
                        // A missing or locked file throws here, before any line is parsed, and the
                        // handler ends in the outer catch's message.
                        var lines = File.ReadAllLines(dialog.FileName);
                        using (StreamReader file = new StreamReader(dialog.FileName))
                        {
                            string line = string.Empty;
                            while ((line = file.ReadLine()) != null)
                            {
                                lineCount++;
                                // A line is skipped when it is empty after trimming or when its
                                // trimmed text starts with "--", such as "   -- old report". A
                                // "--" later in a line does not skip it.
                                if (string.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
                                    continue;

                                KeyValCollection kv_collection = new KeyValCollection();

                                // OBIEE and BI Publisher lines share one parser and one set of
                                // rules.
                                if (BIModel_Two.BI_Type.softwareType == BISoftware.OBIEE || BIModel_Two.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    kv_collection = HttpWebUtility.ParseUrl(line);

                                    // The key is the text after the first '?' in the first parsed
                                    // value, trimmed. For example, "abc?Go," gives "Go," and then
                                    // "Go" once the trailing comma is removed. A value without '?'
                                    // makes the index [1] throw, which ends the import in the
                                    // outer catch.
                                    string key = kv_collection[0].Value.ToString().Split('?')[1].Trim();
                                    if (key.EndsWith(","))
                                        key = key.Substring(0, key.Length - 1);

                                    // Lines whose key is not "GO" (any casing) are skipped with
                                    // continue, so the loop keeps reading until it finds one that
                                    // matches.
                                    if (string.IsNullOrEmpty(key.Trim()) || !key.ToUpper().Equals("GO", StringComparison.InvariantCultureIgnoreCase))
                                        continue;


                                    // Each lookup lowercases the parsed key and takes the value of
                                    // the first match; a key that is absent gives null.
                                    string docId = kv_collection.Where(kv => kv.Key.ToLower() == "document_id")?.Select(kv => kv.Value).FirstOrDefault();

                                    string reportType = kv_collection.Where(kv => kv.Key.ToLower() == "type")?.Select(kv => kv.Value).FirstOrDefault();
                                    string title = kv_collection.Where(kv => kv.Key.ToLower() == "title")?.Select(kv => kv.Value).FirstOrDefault();

                                    // An empty document id stops the whole import instead of
                                    // skipping the line, and the message names the line.
                                    if (string.IsNullOrEmpty(docId))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Document ID should not be empty {lineCount}"));
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                                        return;
                                    }
                                    DataCompare_Model.Target_Path = docId;

                                    // The name is the last path segment once trailing '/' and '\'
                                    // characters are removed. For example, "/shared/Sales/Q1/"
                                    // becomes "/shared/Sales/Q1", which gives "Q1".
                                    DataCompare_Model.Target_Name = Path.GetFileName(docId.ToString().TrimEnd('/').TrimEnd('\\'));

                                    DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
                                    // This overwrites the assignment above with the element of
                                    // UserCollection_Two that compares equal to BIModel_Two, or
                                    // with null when there is none.
                                    DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_Two.Where(p=>p==BIModel_Two).FirstOrDefault();
                                    // When BICONN_ID_TWO is null the first assignment throws and
                                    // the empty catch swallows it, so the session values are
                                    // simply not copied.
                                    try
                                    {
                                        DataCompare_Model.BICONN_ID_TWO.SessionId = BIModel_Two.SessionId;
                                        DataCompare_Model.BICONN_ID_TWO.wSession = BIModel_Two.wSession;
                                    }
                                    catch
                                    {

                                    }
                                    // DashboardParameters from the parsed line become the target
                                    // parameters as they are, with no decoding.
                                    DataCompare_Model.Target_Parameters = kv_collection.DashboardParameters;
                                    collection.Add(DataCompare_Model);
                                    // The loop ends here, so this is the only line imported and
                                    // any later lines in the file are never read. The same break
                                    // ends every platform branch below.
                                    break;
                                }
                                else if (BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    // Business Objects lines use their own parser, and only
                                    // document_id is checked before the work is handed on.
                                    kv_collection = SAPHttpWebUtility.ParseUrl(line);

                                    string docId = kv_collection.Where(kv => kv.Key.ToLower() == "document_id")?.Select(kv => kv.Value).FirstOrDefault();

                                    string sid_type = kv_collection.Where(kv => kv.Key.ToLower() == "sid_type")?.Select(kv => kv.Value).FirstOrDefault();
                                    string report_type = kv_collection.Where(kv => kv.Key.ToLower() == "report_type")?.Select(kv => kv.Value).FirstOrDefault();
                                    string r_path = kv_collection.Where(kv => kv.Key.ToLower() == "r_path")?.Select(kv => kv.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(docId))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Report ID should not be empty {lineCount}"));
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                                        return;
                                    }

                                    // sAPHttpWebUtility runs on a thread-pool thread and is
                                    // awaited before the loop ends. This branch does not call
                                    // collection.Add itself.
                                    await Task.Run(() => sAPHttpWebUtility());
                                    break;
                                }
                                else if (BIModel_Two.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    kv_collection = CognosHttpWebUtility.ParseUrl(line);

                                    string docId = kv_collection.Where(kv => kv.Key.ToLower() == "document_id")?.Select(kv => kv.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(docId))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Report ID should not be empty {lineCount}"));
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                                        return;
                                    }

                                    // cognoshttpWebUtility finishes on a thread-pool thread before
                                    // the shared model is added to the collection.
                                    await Task.Run(() => cognoshttpWebUtility());
                                    collection.Add(DataCompare_Model);
                                    break;
                                }
                                else if (BIModel_Two.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    kv_collection = TableauHttpWebUtility.ParseUrl(line);

                                    // For Tableau the document_id value is treated as the report
                                    // URL. Every lookup below follows the same rule: lowercase
                                    // key, first match, null when absent.
                                    string url = kv_collection.Where(kv => kv.Key.ToLower() == "document_id")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string content_url = kv_collection.Where(kv => kv.Key.ToLower() == "contenturl")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string projectid = kv_collection.Where(kv => kv.Key.ToLower() == "target_project_id")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    // The "type" key is read twice. The same value becomes
                                    // Target_Workbook_id and is also parsed into the model type
                                    // below.
                                    string wook_book = kv_collection.Where(kv => kv.Key.ToLower() == "type")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string userid = kv_collection.Where(kv => kv.Key.ToLower() == "uid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string viewid = kv_collection.Where(kv => kv.Key.ToLower() == "objid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string siteId = kv_collection.Where(kv => kv.Key.ToLower() == "siteid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string seid = kv_collection.Where(kv => kv.Key.ToLower() == "seid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string model_type = kv_collection.Where(kv => kv.Key.ToLower() == "type")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string workbook_Name = kv_collection.Where(kv => kv.Key.ToLower() == "obj_name")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    // When the URL is null, ToString throws inside this try and
                                    // the name stays empty. The empty-URL check that follows then
                                    // stops the import.
                                    try
                                    {
                                        if (String.IsNullOrEmpty(workbook_Name))
                                        {
                                            // Falls back to the last URL segment. For example,
                                            // "views/Sales/Overview/" gives "Overview".
                                            workbook_Name = Path.GetFileName(url.ToString().TrimEnd('/').TrimEnd('\\'));
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    if (string.IsNullOrEmpty(url))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Report ID should not be empty {lineCount}"));
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                                        return;
                                    }
                                    DataCompare_Model.Target_Path = url;
                                    // Data_ResultSet is taken from the current Settings at import
                                    // time.
                                    DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
                                    DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
                                    DataCompare_Model.Target_Name = workbook_Name;
                                    DataCompare_Model.Target_Parameters = kv_collection.TableauParameters;
                                    // The parsed Tableau ids are spread over the shared Target_*
                                    // fields. The MicroStrategy branch reuses the same fields for
                                    // its own keys.
                                    DataCompare_Model.Target_Project_Id = projectid;
                                    DataCompare_Model.Target_Workbook_id = wook_book;
                                    DataCompare_Model.Target_Tab_User_id = userid;
                                    DataCompare_Model.Target_View_id = viewid;
                                    DataCompare_Model.Target_SiteId = siteId;
                                    DataCompare_Model.Target_SAP_REPORT_CUID = seid;
                                    DataCompare_Model.Target_tableau_content_url = content_url;

                                    // The check runs on the URL-decoded, lowercased parameters, so
                                    // ":SIZE" or "%3Asize" also count as present. Only when none
                                    // is found is the configured TableauResolution appended as
                                    // "&:size=...".
                                    if (!System.Web.HttpUtility.UrlDecode(DataCompare_Model.Target_Parameters).ToLower().Contains(":size".ToLower()))
                                    {
                                        var tableauResolution = ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                        DataCompare_Model.Target_Parameters += $"&:size={tableauResolution}";
                                    }


                                    // Works the same way for "toolbar". For example,
                                    // "&Region=East" ends as "&Region=East&:size=<configured
                                    // value>&toolbar = no", with the spaces kept exactly as in the
                                    // literal.
                                    if (!System.Web.HttpUtility.UrlDecode(DataCompare_Model.Target_Parameters).ToLower().Contains("toolbar".ToLower()))
                                    {
                                        DataCompare_Model.Target_Parameters += "&toolbar = no";
                                    }

                                    // BICONN_ID_TWO is replaced with the matching element of
                                    // UserCollection_One, which is null when no element compares
                                    // equal to BIModel_Two.
                                    DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_One.Where(p=>p==BIModel_Two).FirstOrDefault();

                                    BIModelType modeltype = BIModelType.UnKnown;
                                    // Enum.Parse is case-sensitive and also accepts numeric
                                    // strings. "DataAlert" parses to BIModelType.DataAlert, while
                                    // "dataalert", a missing value (null) or any unknown name
                                    // throws, and the catch then gives UnKnown.
                                    try
                                    {
                                        modeltype = (BIModelType)Enum.Parse(typeof(BIModelType), model_type.ToString());
                                    }
                                    catch
                                    {
                                        modeltype = BIModelType.UnKnown;
                                    }
                                    // The same parsed type is stored both as the model type and as
                                    // the target model type.
                                    DataCompare_Model.Model_type = modeltype;
                                    DataCompare_Model.Target_ModelType = modeltype;
                                    collection.Add(DataCompare_Model);
                                    break;
                                }

                                else if (BIModel_Two.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    // MicroStrategy lines use their own parser. Each lookup below
                                    // is a lowercase key match that takes the first value, or null
                                    // when the key is absent.
                                    kv_collection = MicroHttpWebUtility.ParseUrl(line);

                                    string document_id = kv_collection.Where(kv => kv.Key.ToLower() == "document_id")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string groupbyUnit = kv_collection.Where(kv => kv.Key.ToLower() == "target_group_by_unit")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string projectid = kv_collection.Where(kv => kv.Key.ToLower() == "target_page_no")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string type = kv_collection.Where(kv => kv.Key.ToLower() == "type")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string zSt = kv_collection.Where(kv => kv.Key.ToLower() == "zst")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string objid = kv_collection.Where(kv => kv.Key.ToLower() == "objid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string pg = kv_collection.Where(kv => kv.Key.ToLower() == "target_proj_id")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string dosId = kv_collection.Where(kv => kv.Key.ToLower() == "documentid")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    // The "zst" key is read twice. One copy becomes
                                    // Target_Tab_User_id and the other decides below whether the
                                    // report is imported at all.
                                    string model_type = kv_collection.Where(kv => kv.Key.ToLower() == "zst")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string report_Name = kv_collection.Where(kv => kv.Key.ToLower() == "report_name")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    string r_path = kv_collection.Where(kv => kv.Key.ToLower() == "r_path")?
                                    .Select(kv => kv.Value).FirstOrDefault();

                                    // When document_id is null, ToString throws and the empty
                                    // catch leaves the name empty. The empty-id check then stops
                                    // the import.
                                    try
                                    {
                                        if (String.IsNullOrEmpty(report_Name))
                                        {
                                            report_Name = Path.GetFileName(document_id.ToString().TrimEnd('/').TrimEnd('\\'));
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    if (String.IsNullOrEmpty(document_id))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Document ID should not be empty {lineCount}"));
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                                        return;
                                    }
                                    DataCompare_Model.Target_Path = document_id;
                                    DataCompare_Model.BICONN_ID_TWO = BIModel_Two;
                                    DataCompare_Model.Target_Name = report_Name;
                                    // Unlike the Tableau branch, these parameters are stored
                                    // URL-decoded. For example, "Region%3DEast" is stored as
                                    // "Region=East".
                                    DataCompare_Model.Target_Parameters = System.Web.HttpUtility.UrlDecode(kv_collection.TableauParameters);
                                    // The keys fill these fields exactly as written here:
                                    // target_page_no goes to Target_Project_Id and target_proj_id
                                    // goes to Target_SiteId.
                                    DataCompare_Model.Target_Project_Id = projectid;
                                    DataCompare_Model.Target_Workbook_id = type;
                                    DataCompare_Model.Target_Tab_User_id = zSt;
                                    DataCompare_Model.Target_View_id = objid;
                                    DataCompare_Model.Target_SiteId = pg;
                                    DataCompare_Model.Target_SAP_REPORT_CUID = dosId;
                                    DataCompare_Model.Target_tableau_content_url = groupbyUnit;

                                    DataCompare_Model.BICONN_ID_TWO = DataCompare_Model.UserCollection_One.Where(p=>p==BIModel_Two).FirstOrDefault();

                                    // A zst value of "DataAlert" or "DataDriven" (exact match)
                                    // ends the loop without adding the model. The collection then
                                    // stays empty and the user gets the "Not imported" message.
                                    if (model_type == BIModelType.DataAlert.ToString() || model_type == BIModelType.DataDriven.ToString())
                                        break;
                                    collection.Add(DataCompare_Model);
                                    break;
                                }
                            }
                        }

                        // Reached when the file held only blank or comment lines, when no OBIEE
                        // line had the GO key, or when a branch ended without adding the model.
                        if (collection.Count <= 0)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Not imported any reports in txt, Please upload correct file"));
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            return;
                        }

                        try
                        {
                            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            var testPlan2 = this.Test_Plan;
                            EventsHandler.RaiseOnBusyCursorChanged(testPlan2, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = true });

                            // The model flags are set and SetProperties is called on a thread-pool
                            // thread. The await keeps the handler from finishing until the loading
                            // is done.
                            await Task.Run(() =>
                            {
                                this.DataCompare_Model.LineSelected = true;
                                this.DataCompare_Model.Is_Bar_Chart = true;
                                this.DataCompare_Model.Data_ResultSet = this.Settings.Data_ResultSet;

                                SetProperties(DataCompare_Model);
                            });

                        }
                        catch (OperationCanceledException ex)
                        {
                            Logger4Net.Write(LogLevel.Warn, $"{this.Test_Plan.Name} Query Execution Aborted");
                            Logger4Net.WriteException(ex);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                        finally
                        {
                            // Raised in finally, so bindings to DataCompare_Model refresh whether
                            // loading succeeded, was cancelled or failed.
                            this.OnPropertyChanged(() => DataCompare_Model);
                        }

                    }
                    catch (Exception)
                    {
                        // The hint is built from the SAP report-type and action-mode enum names,
                        // and it ends with the number of the last line read.
                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show($"Document ID Should be ID={((object)SAP_Document_ReportModelType.WebI).ToString()}&iObjectId=Object_ID&iDocId=Report_ID&mode={((object)SAP_ActionMode.Refresh).ToString()}or ID={((object)SAP_Document_ReportModelType.FullClient).ToString()}&iObjectId=Object_ID&iDocId=Report_ID&mode=Refresh or ID={((object)SAP_Document_ReportModelType.CrystalReports).ToString()}&iObjectId=Object_ID&RPath=C://reports.rpt&mode={((object)SAP_ActionMode.Refresh).ToString()} {lineCount}"));
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                    }
                }
                else
                {
                    // When the session check fails, the busy indicator is cleared directly and the
                    // busy-cursor event is raised with IsBusy false.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                }
            }
        }
        #endregion
    }
    #endregion
}
