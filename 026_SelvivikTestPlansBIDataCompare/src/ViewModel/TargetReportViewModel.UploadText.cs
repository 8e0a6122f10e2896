/*
 * Imports one source report from a user-chosen text file into the data-compare model. After a file
 * is picked, the connection's session is checked by its BI software type, and the file is read
 * line by line until one line is taken. That line is parsed by the matching URL helper into
 * key/value pairs, and their values fill the report's path, name, parameters and ids. If a report
 * was taken, a background task clears DataCompare_Model.Collection and refills it from the member
 * collection, in batches set by Item_Load_Options. Progress and failures are reported through
 * Is_BusyModel, busy-cursor events, message boxes and the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls;
using System.Web;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// The parameter is never read. Nothing is returned, so every outcome is visible only
        /// through the busy indicator, the busy-cursor events, the message boxes, the log and the
        /// property-changed notification at the end.
        /// </summary>
        private async void UploadText_Click(object paramter)
        {
            // The filter formats to "Documents (.txt)|*.txt", so the dialog lists only .txt files
            // and suggests "Import" as the file name.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                FileName = "Import",
                DefaultExt = ".txt",
                Filter = String.Format("Documents ({0})|*{0}", ".txt")
            };

            // The dialog gives true only when the user confirms a file. On cancel the method ends
            // without touching any state.
            bool? Result = openFileDialog.ShowDialog();
            if (Result.Value)
            {
                // Starts as true, so a software type with no session check below lets the import
                // go on without one.
                bool result = true;
                // The busy indicator is set before the session check. Every early return below
                // clears the busy cursor.
                this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var sender = this.Test_Plan;
                // The busy-cursor event carries the test plan both as sender and as Data. Every
                // later stage raises the same shape of event, with IsBusy true or false.
                Common.Events.CommonEventArgs e = new Common.Events.CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = true
                };
                Common.Events.EventsHandler.RaiseOnBusyCursorChanged(sender, e);
                // Only one service context is asked, chosen by the connection's software type, and
                // it gets a one-item list holding BIModel_One. The Tableau call also passes false.
                if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                    result = await Data.BIServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One });
                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    result = await Data.SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One });
                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
                    result = await Data.CognosServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One });
                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                    result = await Data.TableauServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One }, false);
                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    result = await Data.BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One });
                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    result = await Data.MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { this.BIModel_One });
                // When the session check fails, the busy state is cleared and the import stops
                // before the file is read.
                if (!result)
                {
                    this.Is_BusyModel.SetBusyIndicator(false);
                    Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                    return;
                }
                
                // For OBIEE the user's cookie is built with the configured timeout after the
                // session check passes and before any line is parsed.
                if (this.BIModel_One != null)
                {
                    if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE)
                      await Cookie_Container.CreateUsersCookie(new List<BIModel> { this.BIModel_One }, this.Settings.TimeOut, false);
                }
                // The indicator text changes to "Processing ..." while the file is parsed.
                this.Is_BusyModel.SetBusyIndicator(true, "Processing ...");
                var sender_loader = this.Test_Plan;
                Common.Events.CommonEventArgs e_loader = new Common.Events.CommonEventArgs()
                {
                    Data = this.Test_Plan,
                    IsBusy = true
                };
                Common.Events.EventsHandler.RaiseOnBusyCursorChanged(sender_loader, e_loader);

                // This local list gets at most one report, because every branch that adds to it
                // then breaks out of the read loop. After the loop it only decides whether the
                // load step runs.
                var collection = new Selvivik.CommonControls.Model.DataCompare.DataCompareModelCollection();
                string[] lines = File.ReadAllLines(openFileDialog.FileName);
                int lineCount = 0;

                // Any exception thrown while reading or parsing goes to the catch at the end. That
                // catch reports the current lineCount as the bad line, for example on an index
                // error from a URL with no '?'.
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(openFileDialog.FileName))
                    {
                        String readerLine = string.Empty;
                        while ((readerLine = sr.ReadLine()) != null)
                        {
                            lineCount++;

                            // Lines that are empty after trimming, or whose trimmed text starts
                            // with "--", are treated as comments and skipped. They are still
                            // counted.
                            if (string.IsNullOrEmpty(readerLine.ToString().Trim()) || readerLine.ToString().Trim().StartsWith("--"))
                                continue;

                                var kvCollection = new Common.Helper.KeyValCollection();

                                string columnData;

                                // OBIEE and BI Publisher share one parser and one set of rules.
                                // Only these two types need a GO column before a line is accepted.
                                if (this.BIModel_One.BI_Type.softwareType == BISoftware.OBIEE || this.BIModel_One.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                                {
                                    kvCollection = Common.Helper.HttpWebUtility.ParseUrl(readerLine, true);

                                    // The first pair's value must contain '?'. Column data is the
                                    // text after the first '?', up to any second one. Without a
                                    // '?' the index [1] throws and the outer catch reports this
                                    // line.
                                    columnData = kvCollection[0].Value.ToString().Split('?')[1].Trim();

                                    // Drops one trailing comma, so "go," becomes "go" and still
                                    // passes the check below.
                                    if (columnData.EndsWith(","))
                                        columnData = columnData.Substring(0, columnData.Length - 1);

                                    // Only a line whose column data is GO, in any letter case, is
                                    // imported. Any other line falls through, and the loop reads
                                    // the next line.
                                    if (!string.IsNullOrEmpty(columnData.Trim()) && columnData.ToUpper() == "GO")
                                    {
                                        // The report id is the value of the first pair whose
                                        // lower-cased key contains any of these names. Because
                                        // matching is by substring, longer keys that embed a name
                                        // match as well. A null result means no key matched.
                                        string docId = kvCollection.Where(k => k.Key.ToLower().Contains("docId".ToLower()) || k.Key.ToLower().Contains("parentFolderId".ToLower()) || k.Key.ToLower().Contains(":renderOBJ.objectId".ToLower()) || k.Key.ToLower().Contains("iViewerObj_ObjectID".ToLower()) || k.Key.ToLower().Contains("document_id")).Select(s => s.Value).FirstOrDefault();

                                        string sid_type = kvCollection.Where(k => k.Key.ToLower().Contains("sid_type") || k.Key.ToLower().Contains("logonSourceType".ToLower()) || k.Key.ToLower().Contains("sourceType".ToLower()) || k.Key.ToLower().Contains("docSourceType".ToLower())).Select(s => s.Value).FirstOrDefault();

                                        string report_type = kvCollection.Where(k => k.Key.ToLower().Contains("report_type".ToLower()) || k.Key.ToLower().Contains("outputFormat".ToLower())
                                        || k.Key.ToLower().Contains("format".ToLower())).Select(s => s.Value).FirstOrDefault();

                                        // A missing id ends the whole import at this line. A
                                        // message names the line, the busy-cursor event is raised
                                        // with IsBusy false, and nothing is loaded.
                                        if (string.IsNullOrEmpty(docId))
                                        {
                                            // Message boxes in this method are shown through
                                            // ApplicationDispatcher rather than directly.
                                            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                                            {
                                                System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                                            }));

                                            Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                                            {
                                                Data = this.Test_Plan,
                                                IsBusy = false
                                            });
                                            return;
                                        }
                                        else
                                        {
                                            this.DataCompare_Model.Source_Path = docId;
                                            // The name is the last path segment once trailing
                                            // slashes are trimmed. For example,
                                            // "/shared/Sales/Revenue/" gives "Revenue".
                                            this.DataCompare_Model.Source_Name = System.IO.Path.GetFileName(docId.TrimEnd('/').TrimEnd('\\'));
                                            // The connection is set to BIModel_One and then
                                            // replaced by the UserCollection_One entry with the
                                            // same ID. That entry is null when none matches.
                                            this.DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                            this.DataCompare_Model.BICONN_ID_ONE = this.DataCompare_Model.UserCollection_One.Where(w => w.ID == this.BIModel_One.ID).FirstOrDefault();
                                            // With no matching entry, the session copy throws and
                                            // the empty catch skips it. The report is still added,
                                            // only without the session id and web session.
                                            try
                                            {
                                                this.DataCompare_Model.BICONN_ID_ONE.SessionId = this.BIModel_One.SessionId;
                                                this.DataCompare_Model.BICONN_ID_ONE.wSession = this.BIModel_One.wSession;
                                            }
                                            catch
                                            {

                                            }
                                            // Parameters for these two types come from the
                                            // parser's DashboardParameters.
                                            this.DataCompare_Model.Source_Parameters = kvCollection.DashboardParameters;

                                            // The shared DataCompare_Model object itself goes into
                                            // the list, and the break stops reading after this
                                            // first accepted line.
                                            collection.Add(this.DataCompare_Model);
                                            break;
                                        }
                                    }
                                }
                                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    // Business Objects lines use the SAP parser. The id keys are
                                    // the same as for OBIEE, but no GO column is required, so the
                                    // first non-comment line decides the outcome.
                                    kvCollection = Common.Helper.SAPHttpWebUtility.ParseUrl(readerLine, true);

                                    string docId = kvCollection.Where(k => k.Key.ToLower().Contains("docId".ToLower()) || k.Key.ToLower().Contains("parentFolderId".ToLower()) || k.Key.ToLower().Contains(":renderOBJ.objectId".ToLower()) || k.Key.ToLower().Contains("iViewerObj_ObjectID".ToLower()) || k.Key.ToLower().Contains("document_id")).Select(s => s.Value).FirstOrDefault();

                                    string sid_type = kvCollection.Where(k => k.Key.ToLower().Contains("sid_type") || k.Key.ToLower().Contains("logonSourceType".ToLower()) || k.Key.ToLower().Contains("sourceType".ToLower()) || k.Key.ToLower().Contains("docSourceType".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    string report_type = kvCollection.Where(k => k.Key.ToLower().Contains("report_type".ToLower()) || k.Key.ToLower().Contains("outputFormat".ToLower())
                                    || k.Key.ToLower().Contains("format".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    // Here docId only decides whether the line is accepted. The
                                    // stored path and name come from r_path.
                                    string r_path = kvCollection.Where(k => k.Key.ToLower().Contains("r_path".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(docId))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                                        {
                                            System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                                        }));

                                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                                        {
                                            Data = this.Test_Plan,
                                            IsBusy = false
                                        });
                                        return;
                                    }
                                    else
                                    {
                                        // Unlike the other branches, this one builds a new
                                        // DataCompareModel, on a worker thread. If r_path is
                                        // absent, TrimEnd throws inside the task, the await
                                        // rethrows it, and the outer catch reports the line.
                                        await Task.Run(() =>
                                        {
                                            Selvivik.CommonControls.Model.DataCompare.DataCompareModel data_Model = new Selvivik.CommonControls.Model.DataCompare.DataCompareModel();
                                            data_Model.Source_Path = r_path;
                                            data_Model.Data_ResultSet = this.Settings.Data_ResultSet;
                                            data_Model.BICONN_ID_ONE = this.BIModel_One;
                                            data_Model.Source_Name = System.IO.Path.GetFileName(r_path.TrimEnd('/').TrimEnd('\\'));
                                            // Data_ResultSet is copied from the settings, and the
                                            // parameters come from the parser's BOParameters.
                                            data_Model.Source_Parameters = kvCollection.BOParameters;

                                            collection.Add(data_Model);
                                        });
                                        break;
                                    }
                                }
                                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.COGNOS)
                                {
                                    // Cognos lines use their own parser and need only a report id.
                                    // Only the path and the connection are set on the shared
                                    // model, so its name and parameters are left as they were.
                                    kvCollection = Common.Helper.CognosHttpWebUtility.ParseUrl(readerLine, true);

                                    string docId = kvCollection.Where(k => k.Key.ToLower().Contains("docId".ToLower()) || k.Key.ToLower().Contains("parentFolderId".ToLower()) || k.Key.ToLower().Contains(":renderOBJ.objectId".ToLower()) || k.Key.ToLower().Contains("iViewerObj_ObjectID".ToLower()) || k.Key.ToLower().Contains("document_id")).Select(s => s.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(docId))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                                        {
                                            System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                                        }));

                                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                                        {
                                            Data = this.Test_Plan,
                                            IsBusy = false
                                        });
                                        return;
                                    }
                                    else
                                    {
                                        // The two assignments run on a worker thread. The add and
                                        // the break happen after the await, in this method.
                                        await Task.Run(() =>
                                        {
                                            this.DataCompare_Model.Source_Path = docId;
                                            this.DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                        });

                                        collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                }
                                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    // Tableau lines are parsed with the Tableau helper. Here
                                    // r_path is the required key, and all the ids looked up below
                                    // may be missing.
                                    kvCollection = Common.Helper.TableauHttpWebUtility.ParseUrl(readerLine, true);

                                    string docId = kvCollection.Where(k => k.Key.ToLower().Contains("docId".ToLower()) || k.Key.ToLower().Contains("parentFolderId".ToLower()) || k.Key.ToLower().Contains(":renderOBJ.objectId".ToLower()) || k.Key.ToLower().Contains("iViewerObj_ObjectID".ToLower()) || k.Key.ToLower().Contains("document_id")).Select(s => s.Value).FirstOrDefault();

                                    string sid_type = kvCollection.Where(k => k.Key.ToLower().Contains("sid_type") || k.Key.ToLower().Contains("logonSourceType".ToLower()) || k.Key.ToLower().Contains("sourceType".ToLower()) || k.Key.ToLower().Contains("docSourceType".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    string report_type = kvCollection.Where(k => k.Key.ToLower().Contains("report_type".ToLower()) || k.Key.ToLower().Contains("outputFormat".ToLower())
                                    || k.Key.ToLower().Contains("format".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    string r_path = kvCollection.Where(k => k.Key.ToLower().Contains("r_path".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    string projectId = kvCollection.Where(k => k.Key.ToLower().Contains("projectId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string workbookId = kvCollection.Where(k => k.Key.ToLower().Contains("workbookId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string tabUserId = kvCollection.Where(k => k.Key.ToLower().Contains("TabUserId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string viewId = kvCollection.Where(k => k.Key.ToLower().Contains("viewId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string siteId = kvCollection.Where(k => k.Key.ToLower().Contains("siteId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    // The tableau_content_url value feeds two model fields further
                                    // down.
                                    string contentUrl = kvCollection.Where(k => k.Key.ToLower().Contains("tableau_content_url".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(r_path))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                                        {
                                            System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                                        }));

                                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                                        {
                                            Data = this.Test_Plan,
                                            IsBusy = false
                                        });
                                        return;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // When no siteId key is present, the last segment of
                                            // r_path is used both as site id and as report name.
                                            // For example, "sites/finance/" gives "finance". If
                                            // Path.GetFileName throws, the empty catch leaves
                                            // siteId unset.
                                            if (string.IsNullOrEmpty(siteId))
                                            {
                                                var tempPath = r_path.TrimEnd('/').TrimEnd('\\');

                                                siteId = Path.GetFileName(tempPath.TrimEnd('/').TrimEnd('\\'));
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        this.DataCompare_Model.Source_Path = r_path;
                                        this.DataCompare_Model.Data_ResultSet = this.Settings.Data_ResultSet;
                                        this.DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                        this.DataCompare_Model.Source_Name = siteId;
                                        this.DataCompare_Model.Source_Parameters = kvCollection.TableauParameters;
                                        this.DataCompare_Model.Source_Project_Id = projectId;
                                        this.DataCompare_Model.Source_Workbook_id = workbookId;
                                        this.DataCompare_Model.Source_Tab_User_id = tabUserId;
                                        this.DataCompare_Model.Source_View_id = viewId;
                                        this.DataCompare_Model.Source_SiteId = siteId;
                                        // The content URL is written both to the SAP report CUID
                                        // field and to the Tableau content URL field.
                                        this.DataCompare_Model.Source_SAP_REPORT_CUID = contentUrl;
                                        this.DataCompare_Model.Source_tableau_content_url = contentUrl;

                                        // The check runs on URL-decoded, lower-cased parameters,
                                        // so an encoded "%3Asize" also counts as present. When
                                        // size is missing, "&:size=" plus the TableauResolution
                                        // config value is appended.
                                        if (!HttpUtility.UrlDecode(this.DataCompare_Model.Source_Parameters).ToLower().Contains(":size".ToLower()))
                                        {
                                            var resolution = Common.ConfigSharedData.Instance.ConfigSettings["TableauResolution"].ToString();
                                            this.DataCompare_Model.Source_Parameters += "&:size=" + resolution;
                                        }

                                        // Any parameter text containing "toolbar" stops this
                                        // append. Otherwise the literal "&toolbar = no", spaces
                                        // included, is added. For example, "a=1" becomes
                                        // "a=1&:size=" plus the resolution, then "&toolbar = no".
                                        if (!HttpUtility.UrlDecode(this.DataCompare_Model.Source_Parameters).ToLower().Contains("toolbar".ToLower()))
                                        {
                                            this.DataCompare_Model.Source_Parameters += "&toolbar = no";
                                        }

                                        // As in the OBIEE branch, the connection ends up as the
                                        // UserCollection_One entry with BIModel_One's ID, or null
                                        // if there is none.
                                        this.DataCompare_Model.BICONN_ID_ONE = this.DataCompare_Model.UserCollection_One.Where(w => w.ID == this.BIModel_One.ID).FirstOrDefault();

                                        // Enum.Parse reads r_path as a BIModelType member name;
                                        // this overload is case-sensitive and also accepts numeric
                                        // text. Any parse failure gives Unspecified. The result is
                                        // written to both model-type fields.
                                        BIModelType selectedModelType = BIModelType.Unspecified;
                                        try
                                        {
                                            selectedModelType = (BIModelType)Enum.Parse(typeof(BIModelType), r_path.ToString());
                                        }
                                        catch
                                        {
                                            selectedModelType = BIModelType.Unspecified;
                                        }
                                        this.DataCompare_Model.Model_type = selectedModelType;
                                        this.DataCompare_Model.Source_ModelType = selectedModelType;

                                        collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                }
                                else if (this.BIModel_One.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                                {
                                    // MicroStrategy lines use their own parser and require r_path.
                                    // The other values are stored in fields named for Tableau and
                                    // SAP, as mapped below.
                                    kvCollection = Common.Helper.MicroHttpWebUtility.ParseUrl(readerLine, true);

                                    string projectId = kvCollection.Where(k => k.Key.ToLower().Contains("projectId".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string r_path = kvCollection.Where(k => k.Key.ToLower().Contains("r_path".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string objectId = kvCollection.Where(k => k.Key.ToLower().Contains("objectID".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string folderID = kvCollection.Where(k => k.Key.ToLower().Contains("folderID".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string visMode = kvCollection.Where(k => k.Key.ToLower().Contains("visMode".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    // Only keys containing "documentid" feed docId here, unlike
                                    // the broader id lookup in the other branches.
                                    string docId = kvCollection.Where(k => k.Key.ToLower().Contains("documentID".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string apiModelType = kvCollection.Where(k => k.Key.ToLower().Contains("apiModelType".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string visKey = kvCollection.Where(k => k.Key.ToLower().Contains("visKey".ToLower())).Select(s => s.Value).FirstOrDefault();
                                    string isDashboardView = kvCollection.Where(k => k.Key.ToLower().Contains("isDashboardView".ToLower())).Select(s => s.Value).FirstOrDefault();

                                    if (string.IsNullOrEmpty(r_path))
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                                        {
                                            System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                                        }));

                                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                                        {
                                            Data = this.Test_Plan,
                                            IsBusy = false
                                        });
                                        return;
                                    }
                                    else
                                    {
                                        // The report name is the last segment of r_path after
                                        // trailing slashes are trimmed. For example, "/Reports/Q1
                                        // Summary/" gives "Q1 Summary".
                                        var tempPath = r_path.TrimEnd('/').TrimEnd('\\');

                                        var reportName = System.IO.Path.GetFileName(tempPath.TrimEnd('/').TrimEnd('\\'));

                                        this.DataCompare_Model.Source_Path = r_path;
                                        this.DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                        this.DataCompare_Model.Source_Name = reportName;
                                        // Parameters are read from the parser's TableauParameters
                                        // property and stored URL-decoded, unlike the Tableau
                                        // branch, which keeps them encoded.
                                        this.DataCompare_Model.Source_Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters);
                                        this.DataCompare_Model.Source_Project_Id = projectId;
                                        this.DataCompare_Model.Source_Workbook_id = objectId;

                                        this.DataCompare_Model.BICONN_ID_ONE = this.DataCompare_Model.UserCollection_One.Where(w => w.ID == this.BIModel_One.ID).FirstOrDefault();

                                        // These fields hold MicroStrategy values as follows:
                                        // folder id, vis mode, document id, vis key and dashboard
                                        // flag go into the content-URL, view, tab-user, site and
                                        // CUID fields.
                                        this.DataCompare_Model.Source_tableau_content_url = folderID;
                                        this.DataCompare_Model.Source_View_id = visMode;
                                        this.DataCompare_Model.Source_Tab_User_id = docId;
                                        this.DataCompare_Model.Source_SiteId = visKey;
                                        this.DataCompare_Model.Source_SAP_REPORT_CUID = isDashboardView;

                                        // A line whose apiModelType is MSTR_DOSSIER or
                                        // MSTR_DOCUMENT is not added, but the break still ends
                                        // reading, so such a file ends with "No records to load".
                                        // A missing apiModelType is null, and that line is added.
                                        if (apiModelType != BIModelType.MSTR_DOSSIER.ToString() && apiModelType != BIModelType.MSTR_DOCUMENT.ToString())
                                            collection.Add(this.DataCompare_Model);
                                        break;
                                    }
                                }
                        }
                    }

                    // Reached when nothing was added, for example with an empty or all-comment
                    // file, OBIEE or BI Publisher lines without a GO column, or a MicroStrategy
                    // dossier or document. A software type outside the branches above also skips
                    // every line.
                    if (collection.Count <= 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                        {
                            System.Windows.MessageBox.Show($"No records to load", "Information");
                        }));

                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                        {
                            Data = this.Test_Plan,
                            IsBusy = false
                        });
                        return;
                    }

                    try
                    {
                        // The indicator text changes to "Loading ..." for the background load.
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        var sent = this.Test_Plan;
                        Common.Events.CommonEventArgs evn = new Common.Events.CommonEventArgs()
                        {
                            Data = this.Test_Plan,
                            IsBusy = true
                        };
                        Common.Events.EventsHandler.RaiseOnBusyCursorChanged(sent, evn);

                        // The load runs on a worker thread. It reads the member fields collection
                        // and Collection, not the local list built above.
                        await Task.Run(() =>
                        {
                            // Clearing first means itemsAlreadyLoaded below is computed from an
                            // empty collection, so it starts at zero.
                            this.DataCompare_Model.Collection.Clear();

                            // addByDefault is false while items are added. It is set back to true
                            // only when the task reaches its end without an exception.
                            this.addByDefault = false;

                            this.Collection.ClearItems();

                            int itemsCount = 0;
                            // Every item in the member collection is marked as selected and as
                            // having its test data loaded before conversion.
                            this.collection.ToList().ForEach(s => { s.IsSelected = true; s.TestDataLoaded = true; });

                            // Batching applies only when the member collection holds more items
                            // than the Item_Load_Options setting.
                            if (this.collection.Count > this.Settings.Item_Load_Options)
                            {
                                var batchSize = this.Settings.Item_Load_Options;
                                var nObjects = this.collection.Count;
                                var itemsAlreadyLoaded = (this.DataCompare_Model.Collection.Any() ? this.DataCompare_Model.Collection.Count : 0);
                                // Each pass converts up to batchSize items through ModifyModelView
                                // and SetModelTypeForBIReports, then appends them. The loop stops
                                // once batchSize items have been added. With 250 items and a batch
                                // size of 100, the first pass adds 100 and breaks, so 150 stay
                                // unloaded.
                                for (int i = 0; i < nObjects; i += batchSize)
                                {
                                    // Since the collection was just cleared, this test is 0 >=
                                    // batchSize. It is true only for a batch size of zero or less,
                                    // which then loads nothing instead of stepping i by zero.
                                    if (itemsAlreadyLoaded >= batchSize)
                                        break;

                                    // Skip and Take select the slice starting at i. A later slice
                                    // is only reached when ModifyModelView returned fewer items
                                    // than the slice it was given.
                                    var batch = this.collection.Skip(i).Take(batchSize);

                                    this.CurrentCollection = Selvivik.Data.DataCompareService.ModifyModelView(batch.ToList(), BISoftware.None);


                                    SetModelTypeForBIReports(this.CurrentCollection);

                                    foreach (var item in this.CurrentCollection)
                                    {


                                        this.DataCompare_Model.Collection.Add(item);
                                    }

                                    itemsCount = itemsCount + this.CurrentCollection.Count;
                                    // Progress is sent as a text message on the busy-cursor event
                                    // and carries the running total of records added.
                                    Common.Events.EventsHandler.RaiseOnBusyCursorChanged(sent, new Common.Events.CommonEventArgs()
                                    {
                                        Data = this.Test_Plan,
                                        IsHavingText = true,
                                        MessageText = "Completed the load for the total of " + (itemsCount + itemsAlreadyLoaded) + " records",
                                        Success = true
                                    });

                                    if ((itemsCount + itemsAlreadyLoaded) >= batchSize)
                                        break;
                                }
                            }
                            else
                            {
                                // At or below the limit, all items are converted in one call and
                                // appended without a record-count message.
                                this.CurrentCollection = Selvivik.Data.DataCompareService.ModifyModelView(this.collection.ToList(), BISoftware.None);


                                SetModelTypeForBIReports(this.CurrentCollection);

                                foreach (var item in this.CurrentCollection)
                                {
                                    // When UserCollection_One is empty, the first item added,
                                    // while Collection is still empty, sets BIModel_One as the
                                    // model's connection.
                                    if (this.DataCompare_Model.UserCollection_One.
                                    Count() == 0 && !(this.DataCompare_Model.Collection.Any()))
                                    {
                                        this.DataCompare_Model.BICONN_ID_ONE = this.BIModel_One;
                                    }

                                    this.DataCompare_Model.Collection.Add(item);
                                }
                            }

                            this.addByDefault = true;
                        });
                    }
                    catch (OperationCanceledException ex)
                    {
                        // A cancelled load is logged as an aborted query under the test plan's
                        // name, followed by the exception. Other failures are only logged, and no
                        // message box is shown for either.
                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format("{0} Query Execution Aborted", this.Test_Plan.Name));
                        Logger4Net.WriteException(ex);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    finally
                    {
                        // The notification is raised whether the load succeeded or failed, so
                        // bindings on DataCompare_Model refresh either way.
                        OnPropertyChanged(() => this.DataCompare_Model);
                    }
                }
                catch (Exception)
                {
                    // Any exception from the parsing phase is shown as a bad report path on the
                    // line being read when it happened, whatever its real cause. The busy-cursor
                    // event is then raised with IsBusy false.
                    ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                    {
                        System.Windows.MessageBox.Show($"Source Report Path was not found on Line Number : {lineCount}{Environment.NewLine}Please verify the URL format with the help of Instructions provided.", "Alert Message");
                    }));

                    Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new Common.Events.CommonEventArgs()
                    {
                        Data = this.Test_Plan,
                        IsBusy = false
                    });
                }
            }
        }
    }
}
