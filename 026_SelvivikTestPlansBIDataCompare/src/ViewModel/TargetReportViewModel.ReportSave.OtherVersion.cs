/*
 * Lets the user choose the target reports of a data comparison in one of two ways: pick them in a
 * report browser dialog, or read open_doc links from a script file. Both ways first check the
 * session of the target connection, BIModel_Two, and show a busy state while they work. When the
 * target is Business Objects (and, for files, the file is a .script file), the chosen reports are
 * saved through SaveReportModel and offered in a selection grid. Otherwise the first chosen report
 * is copied into the target fields of the shared DataCompare_Model, and its target metadata is
 * then loaded in the background. The file way first fills source fields of DataCompare_Model from
 * each link before that step.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using Selvivik.Common.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq.Expressions;
using System.IO;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Opens the report browser for the target side. A null param or a DataCompareModel leads
        /// to the browser. Any other param type only clears the IsDefault flags, and finally then
        /// clears the busy state.
        /// </summary>
        async void SourceReportSave(object param)
        {
            try
            {
                // The busy overlay and the busy cursor event are raised together here and cleared
                // together in finally, on every exit, including the early return when no records
                // exist.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                // Only the target connection is checked. When the check returns false nothing else
                // runs, and finally clears the busy state.
                var b = await CheckConnectionSession(BIModel_Two.BI_Type.softwareType, new List<BIModel>() { BIModel_Two });
                if (b)
                {
                    // Clears IsDefault on each item that FindItem yields from the children of
                    // BIModel_Two, walking through each item's Children, before the browser is
                    // opened.
                    BIModel_Two.Children.FindItem(k => k.Children).ToList().ForEach(k => k.IsDefault = false);
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                    if (param == null || param is DataCompareModel)
                    {
                        // With a null param the cast gives null, so the next line binds
                        // BIModel_Two as the connection. Otherwise the BICONN_ID_TWO of the passed
                        // model is used. The param itself and the test plan id are also handed to
                        // the browser.
                        var model = (DataCompareModel)param;
                        ReportsBrowser window = new ReportsBrowser();
                        window.BindViewModel(param != null ? model.BICONN_ID_TWO : BIModel_Two, param, Test_Plan.Id);
                        // The browser is modal; the code goes on only when it closes with a true
                        // result and still has a view model.
                        bool? result = window.ShowDialog();
                        if (result.Value && window.ViewModel != null)
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                            if (window.ViewModel.Collection != null)
                            {
                                EventHandler<WindowClosedEventArgs> popupHandler = null;
                                DataCompareModelCollection modelCollection = new DataCompareModelCollection();
                                // Business Objects targets take this branch. The selection becomes
                                // a grid of saved reports, and modelCollection stays empty, so the
                                // copy step further down is skipped for them.
                                if (this.BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                                {
                                    DataCompareModelCollection collection = new DataCompareModelCollection();
                                    foreach (var reportModel in window.ViewModel.Collection)
                                    {
                                        // Each report is saved on a worker thread with Task.Run,
                                        // but the await inside the loop keeps the saves one at a
                                        // time and in order. The results go into collection in the
                                        // same order as the browser's selection.
                                        var ist = await Task.Run(() => SaveReportModel<DataCompareModel>(reportModel, DataCompareModelType.TargetReport, BIModel_Two));
                                        collection.Add(ist);
                                    }
                                    // These four headers are the columns of the selection grid;
                                    // CreateSelectionRecords builds the matching rows for the
                                    // TargetReport type.
                                    var columnNames = new List<string>();
                                    columnNames.Add("Id");
                                    columnNames.Add("Page");
                                    columnNames.Add("Dashboard");
                                    columnNames.Add("Parameters");
                                    List<Selvivik.CommonControls.Model.DataRecord> records = CreateSelectionRecords(collection, DataCompareModelType.TargetReport);
                                    // A null list skips this check and goes on to the grid. An
                                    // empty list shows message 0xBIC037 through the application
                                    // dispatcher and returns, and finally still clears the busy
                                    // state.
                                    if (records != null && records.Count == 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            MessageBox.Show(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIC037"));
                                        });
                                        return;
                                    }
                                    // The grid window is modal and owned by the main window, so
                                    // this method waits here until the user closes it.
                                    var viewWindow = new ItemSelectorGridView(columnNames, records, true);
                                    viewWindow.Owner = Application.Current.MainWindow;
                                    var view = viewWindow;
                                    view.Closed += popupHandler;
                                    view.ShowDialog();
                                }
                                else
                                {
                                    foreach (var reportModel in window.ViewModel.Collection)
                                    {
                                        // For other targets each selected report becomes a new
                                        // target model. The result's source fields become the
                                        // target fields, its source path also serves as the
                                        // content URL, and the connection starts as a clone of the
                                        // result's BICONN_ID_ONE.
                                        var model1 = (BIModel)reportModel.BICONN_ID_ONE.Clone();
                                        DataCompareModel m = new DataCompareModel
                                        {
                                            Target_Path = reportModel.Source_Path,
                                            Target_Name = reportModel.Source_Name,
                                            Target_Dashboard = reportModel.Source_Dashboard,
                                            BICONN_ID_TWO = model1,
                                            Target_tableau_content_url = reportModel.Source_Path
                                        };
                                        // Appends an ampersand and the source parameters to the
                                        // value the new model starts with, so the ampersand is
                                        // added even when Source_Parameters is null or empty.
                                        m.Target_Parameters += "&" + reportModel.Source_Parameters;

                                        // Every model built in this loop is marked as a Tableau
                                        // view.
                                        m.Model_type = BIModelType.TableauView;
                                        // The view id is the last segment of the content URL split
                                        // on slashes, with empty pieces dropped. For example,
                                        // "site/views/Book/Sheet1" gives "Sheet1". A URL made only
                                        // of slashes gives no pieces and leaves the view id unset.
                                        var variables = m.Target_tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (variables.Length > 0)
                                            m.Target_View_id = variables[variables.Length - 1];
                                        {
                                            // This block runs whether or not a view id was set.
                                            // The cloned connection is replaced by the entry of
                                            // the new model's UserCollection_Two that has the same
                                            // ActualUserName; FirstOrDefault gives null when no
                                            // entry matches.
                                            m.BICONN_ID_TWO = m.UserCollection_Two.Where(u => u.ActualUserName == model1.ActualUserName).FirstOrDefault();
                                            modelCollection.Add(m);
                                        }
                                    }
                                }

                                // Only the first built model is used, and it is copied field by
                                // field into the target side of the shared DataCompare_Model.
                                if (modelCollection.Count > 0)
                                {
                                    var reportModel = modelCollection.FirstOrDefault();
                                    // A clone of the chosen model's connection is kept so that its
                                    // user name, SessionId and wSession can still be read after
                                    // BICONN_ID_TWO is replaced below.
                                    var model2 = (BIModel)reportModel.BICONN_ID_TWO.Clone();
                                    DataCompare_Model.Target_Path = reportModel.Target_Path;
                                    DataCompare_Model.Target_SAP_REPORT_CUID = reportModel.Target_SAP_REPORT_CUID;
                                    DataCompare_Model.Target_Name = reportModel.Target_Name;
                                    // The user entry is looked up by name in this view model's
                                    // UserCollection_Two. The clone's session id and wSession are
                                    // then written onto that entry, so the selected entry carries
                                    // the checked session. If no entry matches, setting SessionId
                                    // throws and the general catch logs it.
                                    DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(u => u.ActualUserName == model2.ActualUserName).FirstOrDefault();
                                    DataCompare_Model.BICONN_ID_TWO.SessionId = model2.SessionId;
                                    DataCompare_Model.BICONN_ID_TWO.wSession = model2.wSession;
                                    DataCompare_Model.Target_Path = reportModel.Target_Path;
                                    DataCompare_Model.Target_tableau_content_url = reportModel.Target_tableau_content_url;
                                    DataCompare_Model.Target_Workbook_id = reportModel.Target_Workbook_id;
                                    DataCompare_Model.Target_Project_Id = reportModel.Target_Project_Id;
                                    DataCompare_Model.Target_View_id = reportModel.Target_View_id;
                                    DataCompare_Model.Target_SiteId = reportModel.Target_SiteId;
                                    DataCompare_Model.Target_Tab_User_id = reportModel.Target_Tab_User_id;
                                    DataCompare_Model.Target_Parameters = reportModel.Target_Parameters;
                                    DataCompare_Model.Target_ModelType = reportModel.Model_type;
                                    // Change notification for the whole model is raised once all
                                    // fields are set. Target metadata is then filled on a worker
                                    // thread, and because the method awaits it, the busy state
                                    // stays on until it ends.
                                    OnPropertyChanged<DataCompareModel>(() => this.DataCompare_Model);
                                    await Task.Run(() => PopulateMetaData(DataCompare_Model, BIMetaDataType.Target));
                                }
                            }
                        };
                    }
                }

            }
            catch (OperationCanceledException ex)
            {
                // A cancelled operation is logged at Info as an aborted run of the test plan,
                // together with the exception. Any other exception is only logged. Neither case
                // shows a message to the user.
                Logger4Net.Write(LogLevel.Info,
                               string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            finally
            {
                // Runs on every exit, including the early return and both catches, so the overlay
                // and the busy cursor are always reset.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }


        /// <summary>
        /// Reads a script file the user picks, line by line, and collects the open_doc links on
        /// each line. Links become report entries only when their ID type matches the one expected
        /// for BIModel_Two. Each line is handled on its own: a line that fails or has a mismatched
        /// type shows alert 0xBIV031, and reading goes on with the next line.
        /// </summary>
        async void ReportSave(object param)
        {
            var sid = string.Empty;
            List<string> reportIds = new List<string>();
            try
            {
                // Only the busy overlay is raised here. The busy cursor event is raised later, on
                // the Business Objects path, and is cleared after each line.
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var b = await CheckConnectionSession(BIModel_Two.BI_Type.softwareType, new List<BIModel>() { BIModel_Two });
                if (b)
                {

                    // Matches "open_doc", then any run of characters that are not quotes, then one
                    // segment in double or single quotes. Each match, up to and including its
                    // closing quote, is one link string.
                    string pattern = @"open_doc([^""']*(""([^""']*)""|'([^""']*)'))";
           
                    // FilterIndex is 1 for .script, 2 for .txt and 3 for .ps1. The branches below
                    // handle only the first two, so a .ps1 file builds no entries.
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {
                        Title = "Select the scripts file",
                        Filter = "All files (*.script)|*.script|All files (*.txt)|*.txt|All files (*.ps1)|*.ps1",
                    };
            
                    // GetValueOrDefault treats a cancelled dialog as false, and then no file is
                    // read.
                    if (openFileDialog.ShowDialog().GetValueOrDefault())
                    {


                        using (StreamReader sr = new StreamReader(openFileDialog.FileName))
                        {
                            // Peek returns -1 at the end of the stream, so the loop stops after
                            // the last line, even when that line has no trailing newline.
                            while (sr.Peek() >= 0)
                            {
                                string input = sr.ReadLine();
                                Regex rg1 = new Regex(pattern);
                                // Matches finds every non-overlapping link on the line, from left
                                // to right.
                                var matchedValues = rg1.Matches(input);


                                try
                                {
                                    // A new KeyValCollection is made for each line. It holds the
                                    // file name and the data taken from that line's last link.
                                    KeyValCollection kvCollection = new KeyValCollection();

                                    string id = string.Empty;
                                    reportIds.Clear();
                                    foreach (var match in matchedValues)
                                    {
                                        // Only the last match on the line is left in id, but every
                                        // match is appended to reportIds, which holds only the
                                        // links of the current line.
                                        id = match.ToString();
                                        reportIds.Add(id);
                                    }
                                    // Only the file name, without its folder, is stored as both
                                    // TestPlanType and FileType. Its extension later decides
                                    // whether the SAPReport type is set.
                                    var scriptfileName = Path.GetFileName(openFileDialog.FileName);
                                    
                                    kvCollection.TestPlanType = scriptfileName;
                                    kvCollection.FileType = scriptfileName;
                                    // Splitting on underscores and single quotes with empty pieces
                                    // dropped gives the tokens. For the link "a_bSID=c_d'" they
                                    // are "a", "bSID=c" and "d", so the report id is "d". A line
                                    // with no link leaves id empty, this index throws, and the
                                    // line's catch shows the alert.
                                    kvCollection.SAPReportId = id.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[2];
                                    
                                    // The ID type is the second token up to "SID="; in the example
                                    // above, "bSID=c" gives "b". A token without "SID=" is kept
                                    // whole.
                                    sid = id.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                    sid = sid.Split(new string[] { "SID=" }, StringSplitOptions.RemoveEmptyEntries)[0];

                                    // b is reused here. It now records whether that ID type equals
                                    // GetSIDType for the target connection, compared after
                                    // trimming and ignoring case; a mismatch sends the line to the
                                    // alert branch.
                                    b = string.Equals(sid.Trim(), Selvivik.Data.SAPBOServiceContext.Instance.GetSIDType(BIModel_Two), StringComparison.InvariantCultureIgnoreCase);

                                    string values = string.Empty;
                                    // Parameters are read only when the current id
                                    // contains "SID=" with text after it. They are then taken from
                                    // the part of the current id after the first "--". If there is
                                    // no "--", this throws and the line is rejected.
                                    var para = id.Split(new string[] { "SID=" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (para.Length > 1)
                                        values = id.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                    kvCollection.SAPParameters = values;

                                    if (b)
                                    {
                                        DataCompareModelCollection collection = new DataCompareModelCollection();
                                        // For .script files every link on the line becomes an
                                        // entry, not only the last one. A link that throws while
                                        // it is being read is skipped without a message by the
                                        // empty catch at the end of the loop body.
                                        if (openFileDialog.FilterIndex == 1)
                                        {
                                            foreach (var reportId in reportIds)
                                            {
                                                try
                                                {
                                                    // Each link is split the same way as above: token 1
                                                    // gives its ID type, token 2 the document id and
                                                    // token 3 the rest of the path. With
                                                    // "a_bSID=c_d_e--f" these are "b", "d" and "e--f". A
                                                    // link with fewer than four tokens throws and is
                                                    // skipped.
                                                    sid = reportId.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                                    sid = sid.Split(new string[] { "SID=" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    string docId = reportId.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[2];
                                                    var r_path = reportId.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[3];

                                                    // When the ID type is CUID, the document id is the
                                                    // CUID and the report id is looked up from it.
                                                    // Otherwise the document id is used as the path and
                                                    // the CUID is looked up. Both lookups use the source
                                                    // connection, BIModel_One.
                                                    if (sid.Trim().ToUpper() == "CUID")
                                                    {
                                                        DataCompare_Model.Source_SAP_REPORT_CUID = docId;
                                                        DataCompare_Model.Source_Path = Selvivik.Data.SAPBOServiceContext.Instance.GetReportID(BIModel_One, DataCompare_Model.Source_SAP_REPORT_CUID);
                                                    }
                                                    else
                                                    {
                                                        DataCompare_Model.Source_Path = docId;
                                                        DataCompare_Model.Source_SAP_REPORT_CUID = Selvivik.Data.SAPBOServiceContext.Instance.GetInfoObjectCUID(BIModel_One, docId);
                                                    }
                                                    var splittedPath =  r_path.Split(new string[] {"--" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                                    string[] separators = { "_" };
                                                    var splittedPathArray = splittedPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                                                    if (splittedPathArray.Count() > 1)
                                                    {
                                                        DataCompare_Model.Source_Path += "_"+ splittedPathArray[1];
                                                    }
                                                       // The name is looked up by CUID, so it relies on the
                                                       // CUID set in whichever branch above ran.
                                                       DataCompare_Model.Source_Name = Selvivik.Data.SAPBOServiceContext.Instance.GetReportName(BIModel_One, DataCompare_Model.Source_SAP_REPORT_CUID);

                                                    DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                                                    // The source connection is first set to BIModel_One
                                                    // and then replaced with the entry of
                                                    // UserCollection_One that has the same
                                                    // ActualUserName; that entry is null when no name
                                                    // matches.
                                                    DataCompare_Model.BICONN_ID_ONE = DataCompare_Model.UserCollection_One.Where(u => u.ActualUserName == BIModel_One.ActualUserName).FirstOrDefault();

                                                    string report_path = string.Empty;
                                                    try
                                                    {
                                                        // The report path is the text after the first "--"
                                                        // in the path token, such as "f" in "e--f". Without
                                                        // "--" this index throws, and the catch fetches the
                                                        // path from the service using the chosen source user
                                                        // and the CUID.
                                                        report_path = r_path.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries)[1];
                                                        if (string.IsNullOrEmpty(report_path))
                                                        {
                                                            report_path = Selvivik.Data.SAPBOServiceContext.Instance.GetReportPath(DataCompare_Model.BICONN_ID_ONE, DataCompare_Model.Source_SAP_REPORT_CUID);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        report_path = Selvivik.Data.SAPBOServiceContext.Instance.GetReportPath(DataCompare_Model.BICONN_ID_ONE, DataCompare_Model.Source_SAP_REPORT_CUID);
                                                    }
                                                    
                                                    // Every link on the line gets the parameters of the
                                                    // line's last link, which were stored in
                                                    // kvCollection earlier.
                                                    DataCompare_Model.Source_Parameters = kvCollection.SAPParameters;
                                                    BIModelType report_type = BIModelType.None;
                                                    try
                                                    {
                                                        // The whole file name is parsed as a BIModelType. A
                                                        // name that is not a member makes Enum.Parse throw,
                                                        // and the empty catch leaves the type as None.
                                                        report_type = (BIModelType)Enum.Parse(typeof(BIModelType), kvCollection.FileType.ToString());
                                                    }
                                                    catch { }
                                                    // A non-empty report path is appended after "--".
                                                    // The SAPReport type is set only when the path is
                                                    // empty, and only when FileType has the ".script"
                                                    // extension ignoring case.
                                                    if (!string.IsNullOrEmpty(report_path))
                                                    {
                                                        DataCompare_Model.Source_Path += "--" + report_path;
                                                    }
                                                    else if (Path.GetExtension(kvCollection.FileType.ToString()).ToUpper() == ".SCRIPT")
                                                    {
                                                        DataCompare_Model.Model_type = BIModelType.SAPReport;
                                                    }
                                                    collection.Add(DataCompare_Model);
                                                }
                                                catch { }
                                            }
                                        }
                                        else if (openFileDialog.FilterIndex == 2)
                                        {
                                            foreach (var reportId in reportIds)
                                            {
                                                // For .txt files the Cognos service is used. The
                                                // document id is the first token of each link before
                                                // any underscore or quote, and the parameters come
                                                // from CognosParameters of this line's
                                                // KeyValCollection. There is no per-link catch here,
                                                // so a throw ends the line in its catch.
                                                var docId = reportId.Split(new string[] { "_", "'" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                                if (!string.IsNullOrEmpty(docId))
                                                {
                                                    DataCompare_Model.Source_Path = docId;
                                                    DataCompare_Model.Source_SAP_REPORT_CUID = Selvivik.Data.CognosServiceContext.Instance.GetInfoObjectCUID(BIModel_One, docId);
                                                    DataCompare_Model.Source_Name = Selvivik.Data.CognosServiceContext.Instance.GetReportName(BIModel_One, docId);
                                                    DataCompare_Model.BICONN_ID_ONE = BIModel_One;
                                                    DataCompare_Model.BICONN_ID_ONE = DataCompare_Model.UserCollection_One.Where(u => u.ActualUserName == BIModel_One.ActualUserName).FirstOrDefault();
                                                    DataCompare_Model.Source_Parameters = kvCollection.CognosParameters;

                                                    collection.Add(DataCompare_Model);
                                                }
                                            }
                                        }

                                        DataCompareModelCollection modelCollection = new DataCompareModelCollection();
                                        // Saving and the selection grid happen only for a Business
                                        // Objects target read from a .script file. Every other
                                        // case, including a Business Objects target with a .txt
                                        // file, builds target models in the else branch.
                                        if (this.BIModel_Two.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && openFileDialog.FilterIndex == 1)
                                        {
                                            if (collection != null && collection.Count > 0)
                                            {
                                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
                                                EventHandler<WindowClosedEventArgs> popupHandler = null;
                                                DataCompareModelCollection modelCollections = new DataCompareModelCollection();
                                                foreach (var reportModel in collection)

                                                {
                                                    // As in SourceReportSave, each entry is saved
                                                    // against BIModel_Two on a worker thread, one after
                                                    // the other, and the grid rows are built from the
                                                    // saved results.
                                                    var ist = await Task.Run(() => SaveReportModel<DataCompareModel>(reportModel, DataCompareModelType.TargetReport, BIModel_Two));
                                                    modelCollections.Add(ist);
                                                }
                                                var columnNames = new List<string>();
                                                columnNames.Add("Id");
                                                columnNames.Add("Page");
                                                columnNames.Add("Dashboard");
                                                columnNames.Add("Parameters");
                                                List<Selvivik.CommonControls.Model.DataRecord> records = CreateSelectionRecords(modelCollections, DataCompareModelType.TargetReport);
                                                var viewWindow = new ItemSelectorGridView(columnNames, records, true);
                                                viewWindow.Owner = Application.Current.MainWindow;
                                                var view = viewWindow;
                                                view.Closed += popupHandler;
                                                view.ShowDialog();
                                            }
                                        }
                                        else
                                        {
                                            foreach (var reportModel in collection)
                                            {
                                                // Each new target model takes the source fields of
                                                // an entry. Its connection starts as a clone of the
                                                // entry's BICONN_ID_TWO and is then replaced by the
                                                // UserCollection_Two entry whose user name matches
                                                // the entry's source user, model1.
                                                var model1 = reportModel.BICONN_ID_ONE;
                                                BIModel model2 = (BIModel)reportModel.BICONN_ID_TWO.Clone();
                                                DataCompareModel m = new DataCompareModel
                                                {
                                                    Target_Path = reportModel.Source_Path,
                                                    Target_Name = reportModel.Source_Name,
                                                    Target_Dashboard = reportModel.Source_Dashboard,
                                                    BICONN_ID_TWO = model2,
                                                    Target_tableau_content_url = reportModel.Source_Path,
                                                    Target_Parameters = reportModel.Source_Parameters,
                                                    Model_type = reportModel.Model_type
                                                };
                                                // The same last-segment rule as in SourceReportSave;
                                                // here the path comes from the script link, so its
                                                // last slash segment becomes the view id.
                                                var variables = m.Target_tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (variables.Length > 0)
                                                    m.Target_View_id = variables[variables.Length - 1];

                                                m.BICONN_ID_TWO = m.UserCollection_Two.Where(u => u.ActualUserName == model1.ActualUserName).FirstOrDefault();
                                                modelCollection.Add(m);
                                            }
                                        }

                                        // As in SourceReportSave, only the first model is copied
                                        // into the target fields of DataCompare_Model, with the
                                        // session taken from its cloned connection, and target
                                        // metadata is then loaded on a worker thread.
                                        if (modelCollection.Count > 0)
                                        {
                                            var reportModel = modelCollection.FirstOrDefault();
                                            var model2 = (BIModel)reportModel.BICONN_ID_TWO.Clone();
                                            DataCompare_Model.Target_Path = reportModel.Target_Path;
                                            DataCompare_Model.Target_SAP_REPORT_CUID = reportModel.Target_SAP_REPORT_CUID;
                                            DataCompare_Model.Target_Name = reportModel.Target_Name;
                                            DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(u => u.ActualUserName == model2.ActualUserName).FirstOrDefault();
                                            DataCompare_Model.BICONN_ID_TWO.SessionId = model2.SessionId;
                                            DataCompare_Model.BICONN_ID_TWO.wSession = model2.wSession;
                                            DataCompare_Model.Target_Path = reportModel.Target_Path;
                                            DataCompare_Model.Target_tableau_content_url = reportModel.Target_tableau_content_url;
                                            DataCompare_Model.Target_Workbook_id = reportModel.Target_Workbook_id;
                                            DataCompare_Model.Target_Project_Id = reportModel.Target_Project_Id;
                                            DataCompare_Model.Target_View_id = reportModel.Target_View_id;
                                            DataCompare_Model.Target_SiteId = reportModel.Target_SiteId;
                                            DataCompare_Model.Target_Tab_User_id = reportModel.Target_Tab_User_id;
                                            DataCompare_Model.Target_Parameters = reportModel.Target_Parameters;
                                            DataCompare_Model.Target_ModelType = reportModel.Model_type;
                                            OnPropertyChanged<DataCompareModel>(() => this.DataCompare_Model);
                                            await Task.Run(() => PopulateMetaData(DataCompare_Model, BIMetaDataType.Target));
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the link's ID type does not match the
                                        // target. The alert formats message 0xBIV031 with a count
                                        // of 0, the same text is logged as an error, and reading
                                        // goes on with the next line.
                                        var lineCount = 0;
                                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                                        {
                                            Content = new TextBlock
                                            {
                                                MaxWidth = 350,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString()
                                            },
                                            Owner = Application.Current.MainWindow,
                                            Header = "Alert"

                                        });

                                        Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString());

                                        Is_BusyModel.SetBusyIndicator(false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception while a line is handled, such as a line
                                    // without links, shows the same alert and logs both its text
                                    // and the exception; the loop then continues with the next
                                    // line.
                                    var lineCount = 0;
                                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString()
                                        },
                                        Owner = Application.Current.MainWindow,
                                        Header = "Alert"

                                    });

                                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString());

                                    Is_BusyModel.SetBusyIndicator(false);

                                    Logger4Net.WriteException(ex);
                                }
                                finally
                                {
                                    // The busy cursor event is cleared after each line, whatever
                                    // the outcome. The busy overlay is cleared only in the alert
                                    // paths and in the outer finally.
                                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Catches exceptions from outside the per-line handling, such as the connection
                // check or opening the file, and shows the same alert and logs its text.
                var lineCount = 0;
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString()
                    },
                    Owner = Application.Current.MainWindow,
                    Header = "Alert"

                });

                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031"), lineCount).ToString());

                Is_BusyModel.SetBusyIndicator(false);
                
                
            }
            finally
            {
                // The busy overlay is cleared on every exit from the method, whether it ends
                // normally or through the catch.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
