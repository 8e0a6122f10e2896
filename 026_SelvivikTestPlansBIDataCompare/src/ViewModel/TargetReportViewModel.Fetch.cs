/*
 * Fetches the report or query data of one compare and loads it into the shared DataCompare_Model
 * for the viewers. Report results come from DataSourceDetails.GetData and are turned into PDF
 * documents, spreadsheets or empty placeholders, depending on the returned functionType or on
 * whether the text holds an XML declaration. Query results come from
 * DataSourceDetails.ExecuteQuery, but only after CheckDBConnection has opened every connection.
 * When either call returns null, the data is read some other way: the report through
 * SideData.ReadReport and then CreateMainTables, or the query through Get_DataFromServer. Callers
 * switch the busy indicator on, and the fetch methods switch it off on their own paths, mostly
 * through the dispatcher.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.FormatProviders;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // The target report step's own fetches, as the source report step (ReportViewModel) runs them.
    public partial class TargetReportViewModel
    {

        /// <summary>
        /// Loads the source side. ETL sources go through BenchmarkQuery on the dispatcher, and
        /// every other source is fetched on a worker thread. Both remaining branches call the same
        /// method, so the SAP Java SDK check does not change what runs. For a non-ETL type, model
        /// must be non-null or reading BI_Type throws.
        /// </summary>
        private async void ExecuteSourceReportAction(object obj)
        {
            // Stays null for an ETL source, because only the non-ETL branches below read it.
            BIModel model = null;
            if (DataCompare_Model.Source_ModelType != BIModelType.ETL)
            {
                model = DataCompare_Model.BICONN_ID_ONE;
            }

            // The indicator is switched on before the await, and the fetch methods clear it when
            // they finish. This method does not clear it itself.
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                Is_BusyModel.SetBusyIndicator(true, "Running Query ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            }));
            if (DataCompare_Model.Source_ModelType == BIModelType.ETL)
            {
                // Source_ModelType is ETL here, so BenchmarkQuery takes its report-two branch and
                // fetches BICONN_ID_TWO rather than the source connection.
                await ApplicationDispatcher.Instance.DispatchAsync(() => BenchmarkQuery());
            }
            else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS && model.sap_bi_sdk_type.softwareType == SAPSdkType.SDK_Java)
            {
                // AddDataToControlReportOne contains no await, so it runs to completion on the
                // worker, and this await waits for the whole fetch. BICONN_ID_ONE is read again
                // when the task runs, not taken from model.
                await Task.Factory.StartNew(() => AddDataToControlReportOne(DataCompare_Model.BICONN_ID_ONE));
            }
            else
            {
                await Task.Factory.StartNew(() => AddDataToControlReportOne(DataCompare_Model.BICONN_ID_ONE));
            }
        }

        /// <summary>
        /// Runs the target database query on the step's database connection, and Report B of the
        /// test case is then that query. With no connection it just logs, and the busy indicator
        /// is never turned on.
        /// </summary>
        private async void ExecuteTargetQueryAction(object obj)
        {
            // Without a target connection nothing runs, and TC_Type is left as it was.
            if (DataCompare_Model.DBCONN_ID_TWO != null)
            {
                // TC_Type is set to Query before the fetch, so CreateMainTables later picks
                // TargetQuery rather than TargetReport for this side.
                DataCompare_Model.TC_Type = DataCompareTypes.Query;
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Running Query ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                }));

                // AddDataToControlDBQueryOne has no await of its own, so the worker runs it to the
                // end. A report-two fetch that it starts may still be finishing after this await
                // returns.
                await Task.Factory.StartNew(() => AddDataToControlDBQueryOne(DataCompare_Model.DBCONN_ID_TWO));
            }
            else
            {
                Logger4Net.Write(LogLevel.Debug, "Target query is Not configured.");
            }

        }

        /// <summary>
        /// Opens and closes one connection per distinct database user of this compare to prove it
        /// is reachable. It stops at the first failure, so later connections are not tried. With no
        /// connections it returns true. The busy indicator is switched on here and is not switched
        /// off by this method.
        /// </summary>
        private bool CheckDBConnection()
        {
            // Switches the indicator on for the check. On success, AddDataToControlDBQueryOne's
            // later paths clear it.
            ApplicationDispatcher.Instance.Dispatch(new Action(() =>
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Target Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            }));
            // Only the current compare is checked, wrapped in a list of one to fit
            // GetDistinctDBUsers.
            List<DataCompareModel> all_dbcompare_models = new List<DataCompareModel>() { DataCompare_Model };

            List<DBModel> distinctdbconns = DataCompareLib.Instance.GetDistinctDBUsers(all_dbcompare_models);
            // Starts as true, so an empty connection list counts as connected.
            bool is_connected = true;
            foreach (DBModel model in distinctdbconns)
            {
                // Registers the connection first so the lookup by Display_name on the next line
                // finds it.
                DBManager.AddDatabase(model, true);
                Database db = DBManager.Databases[model.Display_name];
                // The provider factory is chosen from the registered connection string builder,
                // and the connection string is copied onto the new connection.
                var dbFactory = DB.GetFactory(db.ConnectionStringBuilder);
                var conn = dbFactory.CreateConnection();
                conn.ConnectionString = db.ConnectionStringBuilder.ConnectionString;
                try
                {
                    // Success only requires that Open does not throw. No query is run on the
                    // connection.
                    conn.Open();
                    is_connected = true;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    is_connected = false;
                    // The log names the connection by Name, while the lookup above used
                    // Display_name.
                    Logger4Net.Write(LogLevel.Error, string.Format("Target Connection ' {0} ' Failed to connect.{1}{2}", model.Name, Environment.NewLine, ex.Message));
                }
                finally
                {
                    // Closes the connection in the finally block, so a failed or successful test
                    // never leaves it open.
                    DB.Close(conn);
                }
                // After a failure the loop ends, so is_connected is returned as false even when
                // later connections would work.
                if (!is_connected)
                {
                    break;
                }
            }


            return is_connected;
        }

        /// <summary>
        /// Fills the target fields from the selected ETL test case and component, but only for
        /// ReportToEtl plans. Other compare types return true untouched. Returns false when the
        /// selection is missing or an exception occurs.
        /// </summary>
        private bool SetTargetDetailsForReportToEtl()
        {
            // Starts as true, so plans of any other compare type succeed without any change.
            bool is_success = true;
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
            {
                try
                {
                    if (SelectedTestCase != null && SelectedComponent != null)
                    {
                        Logger4Net.Write(LogLevel.Debug, "Setting ReportToEtl Ids...");

                        // Both ids are stored as strings: the test case id as the workbook id and
                        // the component id as the view id.
                        DataCompare_Model.Target_Workbook_id = (SelectedTestCase).Id.ToString();

                        DataCompare_Model.Target_View_id = (SelectedComponent).Id.ToString();

                        DataCompare_Model.Target_Name = SelectedComponent.Name;
                        // Overwrites the name set just above with the component's table name,
                        // which the generated query uses. A non-ETL component gives null here and
                        // a null reference on the next use.
                        DataCompare_Model.Target_Name = (SelectedComponent as ETLTestCaseComponentModel).ComponentTableName;
                        // For example, table STG_SALES gives "Select * from STG_SALES;". The name
                        // is inserted unquoted.
                        DataCompare_Model.Target_Query = String.Format("Select * from {0};", DataCompare_Model.Target_Name);

                        // For example, suite S, folder F, case C and component X give "/S/F/C/X/".
                        // A non-empty Target_Path sends Execute to its BI report branch rather
                        // than to the query branch. A null suite or folder throws here, and the
                        // catch then returns false.
                        DataCompare_Model.Target_Path = string.Format("/{0}/{1}/{2}/{3}/", SelectedTestSuite.Name, SelectedTestFolder.Name, SelectedTestCase.Name, SelectedComponent.Name);
                        // Stays null when no workschema connection matches, and the log line below
                        // then prints 0 for its id.
                        DataCompare_Model.DBCONN_ID_TWO = EtlWorkschemaCollection.Where(c => c.Id == (SelectedTestCase as ETLTestCaseModel).WorkschemaConnectionId).FirstOrDefault();

                        Logger4Net.Write(LogLevel.Debug, string.Format("{0},{1},{2},{3}", DataCompare_Model.Target_Workbook_id, DataCompare_Model.Target_View_id, DataCompare_Model.Target_Path, DataCompare_Model.DBCONN_ID_TWO != null ? DataCompare_Model.DBCONN_ID_TWO.Id : 0));
                    }
                    else
                    {
                        Logger4Net.Write(LogLevel.Debug, "Target TestCase/Component is null or not selected.");
                        // A missing test case or component is reported only through the false
                        // result and a debug log.
                        is_success = false;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.Write(LogLevel.Error, "Error Occurred while assigning target ETL Details.");
                    Logger4Net.WriteException(ex);
                    // Any exception from the assignments above, including a null selection or a
                    // failed cast, ends here with false. Fields set before the failure keep their
                    // new values.
                    is_success = false;
                }

            }
            return is_success;
        }

        /// <summary>
        /// Runs on a worker thread. It loads report one for non-ETL sources and otherwise report
        /// two, so an ETL source still shows the target report.
        /// </summary>
        private async Task BenchmarkQuery()
        {
            // The fetch runs on a worker task, so the dispatcher that awaits this method is not
            // blocked by the report call.
            await Task.Factory.StartNew(() =>
            {
                // With no model selected the task does nothing.
                if (DataCompare_Model != null)
                {
                    if (DataCompare_Model.Source_ModelType != BIModelType.ETL)
                    {
                        AddDataToControlReportOne(DataCompare_Model.BICONN_ID_ONE);
                    }
                    else
                    {
                        // An ETL source has no BI report of its own, so the target connection is
                        // fetched and the target fields are filled.
                        AddDataToControlReportTwo(DataCompare_Model.BICONN_ID_TWO);
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the source report and fills the source side of the model. When functionType is
        /// set, it picks the output format only and stores an empty data array. Otherwise
        /// reportData is either raw report text, converted to PDF, or XML text containing
        /// "&lt;?xml". The busy indicator is cleared on the UI dispatcher at the end of each path.
        /// </summary>
        public async void AddDataToControlReportOne(BIModel model)
        {
            // A null model returns at once, so the busy indicator set by the caller is not cleared
            // here.
            if (model != null)
            {
                // Collects the success text that the dispatched callback writes to the info log.
                // For most functionType branches it stays empty.
                StringBuilder sb = new StringBuilder();
                // The last argument is 0 for ETL models and 1 otherwise.
                DataSourceDetails getDataRes = DataSourceDetails.GetData(string.Empty, (model as BIModel).Id, (model as BIModel).IsETL ? 0 : 1);
                // A null result skips all data handling and only clears the busy state, directly
                // and not through the dispatcher.
                if (getDataRes != null)
                {
                    // Set before any branch, so every non-null result marks the model as changed,
                    // even one that carries no data.
                    DataCompare_Model.IsDirty = true;
                    string reportData = getDataRes.reportData;
                    string actionType = getDataRes.functionType;
                    // A non-empty functionType takes precedence, and reportData is then ignored.
                    // If functionType is empty and reportData is null, no branch runs and nothing
                    // is cleared or logged.
                    if (!String.IsNullOrEmpty(actionType))
                    {
                        // DONOTHING leaves an empty text placeholder: extension "txt" and zero
                        // bytes.
                        if (actionType == "DONOTHING")
                        {
                            DataCompare_Model.Source_FileExtension = "txt";
                            DataCompare_Model.Source_Data = new byte[0];
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                        else if ((actionType == "TOEXCEL") || (actionType == "TOCSV"))
                        {
                            // The extension only records the export format. The data stays an
                            // empty array, because the export itself happens elsewhere.
                            DataCompare_Model.Source_FileExtension = actionType == "TOEXCEL" ? "xlsx" : "csv";
                            DataCompare_Model.Source_Data = new byte[0];
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                        else if (actionType == "GETDATABASE")
                        {
                            if (DataCompare_Model != null)
                            {
                                this.OnPropertyChanged(() => this.DataCompare_Model);
                                // Only this branch and the successful PDF and XML paths write a
                                // message into sb.
                                sb.AppendLine("Successfully set Parameters ");
                            }
                            else
                            {
                                sb.AppendLine("Source Model Is Not Set");
                            }
                        }
                        else if (actionType == "ShowPDF".ToUpper())
                        {
                            // A new browser control replaces any earlier one. The property setter
                            // raises the change notification for it.
                            BrowserControl = new EdgeBrowserControl();
                            DataCompare_Model.IsDirty = true;
                            DataCompare_Model.Source_FileExtension = "csv";
                            DataCompare_Model.Source_Data = new byte[0];
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                        else if (actionType == "SHOWREPORT")
                        {
                            // SHOWREPORT changes no data. It only acts when a BrowserControl
                            // already exists, for example one created by an earlier SHOWPDF
                            // result.
                            if (DataCompare_Model != null && BrowserControl != null)
                            {
                                // Connections and the tree are reloaded before the browser drivers
                                // are closed.
                                RefreshConnections();
                                CloseBrowserDrivers();
                            }
                        }
                        else
                        {
                            // Any other functionType leaves an empty placeholder whose extension
                            // follows DefaultFormat. For example, "xls" gives "xlsx", while "PDF"
                            // or "3" gives "pdf".
                            DataCompare_Model.IsDirty = true;
                            DataCompare_Model.Source_Data = new byte[0];
                            string defaultExtention = DataCompare_Model.DefaultFormat;
                            // DefaultFormat "2" or "XLS" in any case maps to xlsx, and anything
                            // else maps to pdf.
                            DataCompare_Model.Source_FileExtension = defaultExtention == "2" || DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "xlsx" : "pdf";

                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                        // Runs after every functionType branch, SHOWREPORT included, so the
                        // indicator is cleared and sb is logged on the UI thread.
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (Test_Plan != null)
                            {
                                Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                    else if (reportData != null)
                    {
                        // Text without an XML declaration is treated as printable report content
                        // and rendered through the PDF writer.
                        if (!reportData.Contains("<?xml"))
                        {
                            DataCompare_Model.IsDirty = true;
                            // DefaultFormat is forced to PDF, so later fetches and the XML
                            // branch's extension check see "PDF".
                            DataCompare_Model.DefaultFormat = "PDF";
                            DataCompare_Model.Source_FileExtension = "pdf";
                            // Cleared first, so if the conversion throws, the earlier report bytes
                            // are not left in place.
                            DataCompare_Model.Source_Data = new byte[0];
                            FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                            using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                            {
                                // The report text is converted to bytes and written out as PDF
                                // into the memory stream. The PDF bytes then become Source_Data.
                                ServiceBase.Instance.WritePdfStream(new MemoryStream(StringHelper.ToByteArray(reportData)), pdfdocumentstreamdata);
                                DataCompare_Model.Source_Data = NUtility.ReadToEnd(pdfdocumentstreamdata);
                                // The PDF is read all at once so the viewer gets the complete
                                // document from the byte array.
                                DataCompare_Model.Source_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(DataCompare_Model.Source_Data), settings);
                            }
                            // The finished document moves from the temporary slot to the one the
                            // viewer binds to.
                            DataCompare_Model.Source_PDFDocument = DataCompare_Model.Source_Temp_PDFDocument;
                            // Multi-page display follows what the loaded PDF document reports
                            // through SupportsPageCount.
                            DataCompare_Model.Is_Source_MultiPage = DataCompare_Model.Source_PDFDocument.SupportsPageCount;
                            // Each changed property is announced on its own, because the bound
                            // viewers listen to these properties rather than to the whole model.
                            this.OnPropertyChanged(() => DataCompare_Model.Source_PDFDocument);
                            this.OnPropertyChanged(() => DataCompare_Model.Source_Data);
                            this.OnPropertyChanged(() => DataCompare_Model.Source_FileExtension);

                            sb.AppendLine("Successfully get data from: " + model.Name);
                        }
                        else if (reportData.Contains("<?xml"))
                        {
                            DataCompare_Model.IsDirty = true;

                            // Changes the extension only when DefaultFormat is PDF, so the inner
                            // XLS test is always false and the result is "xml". For other formats
                            // the extension keeps its previous value.
                            if (DataCompare_Model.DefaultFormat.ToUpper().Equals("PDF"))
                                DataCompare_Model.Source_FileExtension = DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "xls" : "xml";

                            // The XML text is stored as UTF-8 bytes before choosing the viewer.
                            DataCompare_Model.Source_Data = StringHelper.ToByteArray(reportData);

                            // The extension can only be "xls" here if it already was "xls" before
                            // this fetch. After a PDF default it is always "xml".
                            if (DataCompare_Model.Source_FileExtension == "xls")
                            {
                                DataCompare_Model.Source_Excel_Data = DataCompare_Model.Source_Data;
                                // The spreadsheet view is built from the same bytes that were
                                // stored as Source_Excel_Data.
                                DataCompare_Model.Source_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Source_Excel_Data);
                                DataCompare_Model.Source_XLS_Document = DataCompare_Model.Source_Temp_XLS_Document;
                                this.OnPropertyChanged(() => DataCompare_Model.Source_XLS_Document);
                            }
                            else
                            {
                                // The XML path always marks the source as multi-page, without
                                // asking the document as the text path does.
                                DataCompare_Model.Is_Source_MultiPage = true;
                                FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                                using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                                {
                                    // Unlike the text path, Source_Data keeps the XML bytes. Only
                                    // the viewer document is made from the converted PDF stream.
                                    ServiceBase.Instance.WritePdfStream(Utility.ByteArrayToStream(DataCompare_Model.Source_Data), pdfdocumentstreamdata);
                                    DataCompare_Model.Source_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(NUtility.ReadToEnd(pdfdocumentstreamdata)), settings);
                                }
                                DataCompare_Model.Source_PDFDocument = DataCompare_Model.Source_Temp_PDFDocument;
                                this.OnPropertyChanged(() => DataCompare_Model.Source_PDFDocument);
                                this.OnPropertyChanged(() => DataCompare_Model.Source_Data);
                            }
                            // The output type follows the query file type, so results are labelled
                            // by how the query was set up.
                            DataCompare_Model.OutputResultType = DataCompare_Model.QueryFileType;

                            this.OnPropertyChanged(() => DataCompare_Model.Source_FileExtension);
                            sb.AppendLine("Successfully get data from: " + model.Name);
                        }
                        // The indicator is cleared only when a plan is loaded, while the log line
                        // is always written.
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                }
                else
                {
                    // Unlike the other paths, this clears the indicator on the calling thread,
                    // without going through the dispatcher.
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Target counterpart of AddDataToControlReportOne. Unlike that method, model is not
        /// null-checked, so a null model throws on the first line. Each functionType branch clears
        /// the busy indicator itself, except SHOWREPORT.
        /// </summary>
        public async void AddDataToControlReportTwo(BIModel model)
        {
            StringBuilder sb = new StringBuilder();
            // Unlike ReportOne, there is no null guard here: model is dereferenced straight away
            // for its Id and IsETL. The last argument follows the same rule, 0 for ETL and 1
            // otherwise.
            DataSourceDetails getDataRes = DataSourceDetails.GetData(String.Empty, (model as BIModel).Id, (model as BIModel).IsETL ? 0 : 1);
            if (getDataRes != null)
            {
                // Every non-null result marks the model as changed before the branches run.
                DataCompare_Model.IsDirty = true;
                string reportData = getDataRes.reportData;
                string actionType = getDataRes.functionType;
                if (!String.IsNullOrEmpty(actionType))
                {
                    // Each branch below, except SHOWREPORT, schedules its own dispatched clear of
                    // the busy indicator, instead of sharing one after the chain as ReportOne
                    // does.
                    if (actionType == "DONOTHING")
                    {
                        DataCompare_Model.Target_FileExtension = "txt";
                        DataCompare_Model.Target_Data = new byte[0];
                        this.OnPropertyChanged(() => this.DataCompare_Model);
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                        }));
                    }
                    else if ((actionType == "TOEXCEL") || (actionType == "TOCSV"))
                    {
                        // TOEXCEL gives "xlsx" and TOCSV gives "csv", with an empty data array in
                        // both cases.
                        DataCompare_Model.Target_FileExtension = actionType == "TOEXCEL" ? "xlsx" : "csv";
                        DataCompare_Model.Target_Data = new byte[0];
                        this.OnPropertyChanged(() => this.DataCompare_Model);
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                        }));
                    }
                    else if (actionType == "GETDATABASE")
                    {
                        // Sets no data. It only raises a notification for the whole model and
                        // records a message for the log.
                        if (DataCompare_Model != null)
                        {
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                            sb.AppendLine("Successfully set Parameters ");
                        }
                        else
                        {
                            sb.AppendLine("Source Model Is Not Set");
                        }
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                    else if (actionType == "ShowPDF".ToUpper())
                    {
                        // As on the source side, a fresh browser control is created and the target
                        // is left as an empty csv placeholder.
                        BrowserControl = new EdgeBrowserControl();
                        DataCompare_Model.IsDirty = true;
                        DataCompare_Model.Target_FileExtension = "csv";
                        DataCompare_Model.Target_Data = new byte[0];
                        this.OnPropertyChanged(() => this.DataCompare_Model);
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                        }));
                    }
                    else if (actionType == "SHOWREPORT")
                    {
                        // This branch schedules no clear, so the indicator switched on by the
                        // caller stays on unless RefreshConnections clears it. RefreshConnections
                        // does clear it in both of its outcomes.
                        if (DataCompare_Model != null && BrowserControl != null)
                        {
                            RefreshConnections();
                            CloseBrowserDrivers();
                        }
                    }
                    else
                    {
                        DataCompare_Model.IsDirty = true;
                        DataCompare_Model.Target_Data = new byte[0];
                        string defaultExtention = DataCompare_Model.DefaultFormat;
                        // Same mapping as for the source: DefaultFormat "2", or "XLS" in any case,
                        // gives "xlsx", and anything else gives "pdf".
                        DataCompare_Model.Target_FileExtension = defaultExtention == "2" || DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "xlsx" : "pdf";
                        this.OnPropertyChanged(() => this.DataCompare_Model);
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                }
                else if (reportData != null)
                {
                    if (!reportData.Contains("<?xml"))
                    {
                        DataCompare_Model.IsDirty = true;
                        // DefaultFormat is forced to PDF, as on the source side. Because the model
                        // is shared, this also affects the source-side checks.
                        DataCompare_Model.DefaultFormat = "PDF";

                        DataCompare_Model.Target_FileExtension = "pdf";
                        DataCompare_Model.Target_Data = new byte[0];
                        FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                        using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                        {
                            ServiceBase.Instance.WritePdfStream(new MemoryStream(StringHelper.ToByteArray(reportData)), pdfdocumentstreamdata);
                            // Target_Data becomes the converted PDF bytes, which replace the raw
                            // report text.
                            DataCompare_Model.Target_Data = NUtility.ReadToEnd(pdfdocumentstreamdata);
                            DataCompare_Model.Target_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(DataCompare_Model.Target_Data), settings);
                        }
                        DataCompare_Model.Target_PDFDocument = DataCompare_Model.Target_Temp_PDFDocument;
                        // The multi-page flag follows what the loaded PDF document reports through
                        // SupportsPageCount.
                        DataCompare_Model.Is_Target_MultiPage = DataCompare_Model.Target_PDFDocument.SupportsPageCount;
                        this.OnPropertyChanged(() => DataCompare_Model.Target_PDFDocument);
                        this.OnPropertyChanged(() => DataCompare_Model.Target_Data);
                        this.OnPropertyChanged(() => DataCompare_Model.Target_FileExtension);
                        sb.AppendLine("Successfully get data from: " + model.Name);

                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                    else if (reportData.Contains("<?xml"))
                    {
                        DataCompare_Model.IsDirty = true;

                        // Same rule as on the source side: only a PDF default changes the
                        // extension, and then always to "xml".
                        if (DataCompare_Model.DefaultFormat.ToUpper().Equals("PDF"))
                            DataCompare_Model.Target_FileExtension = DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "xls" : "xml";

                        // The XML text is stored as raw bytes. Only the viewer document is
                        // converted to PDF.
                        DataCompare_Model.Target_Data = StringHelper.ToByteArray(reportData);

                        if (DataCompare_Model.Target_FileExtension == "xls")
                        {
                            DataCompare_Model.Target_Excel_Data = DataCompare_Model.Target_Data;
                            DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                            DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                            this.OnPropertyChanged(() => DataCompare_Model.Target_XLS_Document);
                        }
                        else
                        {
                            // The XML path always marks the target as multi-page.
                            DataCompare_Model.Is_Target_MultiPage = true;
                            FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                            using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                            {
                                ServiceBase.Instance.WritePdfStream(Utility.ByteArrayToStream(DataCompare_Model.Target_Data), pdfdocumentstreamdata);
                                DataCompare_Model.Target_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(NUtility.ReadToEnd(pdfdocumentstreamdata)), settings);
                            }
                            DataCompare_Model.Target_PDFDocument = DataCompare_Model.Target_Temp_PDFDocument;
                            this.OnPropertyChanged(() => DataCompare_Model.Target_PDFDocument);
                            this.OnPropertyChanged(() => DataCompare_Model.Target_Data);
                        }

                        this.OnPropertyChanged(() => DataCompare_Model.Target_FileExtension);

                        // As on the source side, the output type follows the query file type.
                        DataCompare_Model.OutputResultType = DataCompare_Model.QueryFileType;
                        this.OnPropertyChanged(() => DataCompare_Model.Target_FileExtension);
                        sb.AppendLine("Successfully get data from: " + model.Name);
                        ApplicationDispatcher.Instance.DispatchAsync(new Action(() =>
                        {
                            if (this.Test_Plan != null)
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
                            }
                            Logger4Net.Write(LogLevel.Info, sb.ToString());
                        }));
                    }
                }
            }
            else
            {
                // The automation server gave nothing: Report B is read through its connection's own
                // client, and the main tables are made from the two sides' data.
                try
                {
                    // This runs only when GetData returned null. Both IsDirty and the main tables
                    // depend on a true result from the read. A false result or an exception only
                    // clears the busy state.
                    if (await SideData.ReadReport(DataCompare_Model, false, Settings.TimeOut))
                    {
                        DataCompare_Model.IsDirty = true;
                        // CreateMainTables is started on the dispatcher. It returns early unless
                        // DefaultFormat is DATA.
                        ApplicationDispatcher.Instance.Dispatch(() => CreateMainTables());
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                // Cleared after the read whatever its outcome. CreateMainTables also clears the
                // indicator in its own finally block.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Runs the configured query against the target connection after checking that it is
        /// reachable, then shows the result. xmlData wins first, then a returned workbook id, which
        /// reroutes to the BI target report, then the functionType actions, and last any data
        /// already in Target_InputData. DBCONN_ID_TWO must be non-null.
        /// </summary>
        public async void AddDataToControlDBQueryOne(DBModel model)
        {
            // Set before the connection check, so the model counts as changed even when the query
            // never runs.
            DataCompare_Model.IsDirty = true;

            // CheckDBConnection switches the indicator on. When it fails, this method only logs an
            // error.
            bool is_conn_success = CheckDBConnection();
            if (is_conn_success)
            {
                string is_TargetRequired = string.Empty;
                // Only EtlToBi sends "N"; every other type sends an empty flag.
                if (Test_Plan.Compare_Type == DataCompareTypes.ReportToETL)
                {
                    // The flag is set to "N" only when the plan's Compare_Type is ReportToETL.
                    // Every other type sends the empty string.
                    is_TargetRequired = "N";
                }

                // Sends DataCompare_Model.Query, not Target_Query, together with the id of the
                // model's own DBCONN_ID_TWO. The model parameter is not what is sent.
                DataSourceDetails executeQueryRes = DataSourceDetails.ExecuteQuery(is_TargetRequired, DataCompare_Model.Query, DataCompare_Model.DBCONN_ID_TWO.Id);
                if (executeQueryRes != null)
                {
                    string reportData = executeQueryRes.reportData;
                    string xmlData = executeQueryRes.xmlData;
                    string actionType = executeQueryRes.functionType;
                    string Target_Workbook_id = executeQueryRes.Target_Workbook_id;
                    string Target_View_id = executeQueryRes.Target_View_id;

                    if (Test_Plan.Compare_Type == DataCompareTypes.BIToReport || Test_Plan.Compare_Type == DataCompareTypes.ReportToReport)
                    {
                        // Report compares show xlsx or pdf, and other compares show csv or txt.
                        // Neither mapping yields "xls", so the xls viewer branches below are not
                        // taken by these values.
                        DataCompare_Model.Target_FileExtension = DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "xlsx" : "pdf";
                    }
                    else
                    {
                        // For example, DefaultFormat "xls" gives "csv", while "PDF" or "DATA"
                        // gives "txt".
                        DataCompare_Model.Target_FileExtension = DataCompare_Model.DefaultFormat.ToUpper().Equals("XLS") ? "csv" : "txt";
                    }

                    DataCompare_Model.OutputResultType = DataCompare_Model.QueryFileType;

                    // Cleared before the branches, so any path that sets no data leaves an empty
                    // array rather than the previous result.
                    DataCompare_Model.Target_Data = new byte[0];
                    if (xmlData != null)
                    {
                        // xmlData arrives as Base64, and the decoded bytes are stored as
                        // Target_Data.
                        DataCompare_Model.Target_Data = Utility.Base64StringtoByteArray(xmlData);
                        if (DataCompare_Model.Target_FileExtension == "xls")
                        {
                            DataCompare_Model.Target_Excel_Data = DataCompare_Model.Target_Data;
                            DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                            DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                            this.OnPropertyChanged(() => DataCompare_Model.Target_XLS_Document);
                        }
                        else
                        {
                            FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                            using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                            {
                                // The decoded bytes are converted through the PDF writer for the
                                // viewer, while Target_Data keeps the decoded bytes.
                                ServiceBase.Instance.WritePdfStream(Utility.ByteArrayToStream(DataCompare_Model.Target_Data), pdfdocumentstreamdata);
                                DataCompare_Model.Target_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(NUtility.ReadToEnd(pdfdocumentstreamdata)), settings);
                            }
                            DataCompare_Model.Target_PDFDocument = DataCompare_Model.Target_Temp_PDFDocument;
                            this.OnPropertyChanged(() => DataCompare_Model.Target_PDFDocument);
                            this.OnPropertyChanged(() => DataCompare_Model.Target_Data);
                        }
                    }
                    else if (Target_Workbook_id != null)
                    {
                        // The source data is not changed here. The notification only refreshes the
                        // views bound to it.
                        if (DataCompare_Model.SourceData != null && DataCompare_Model.SourceData.Count() > 0)
                        {
                            this.OnPropertyChanged(() => DataCompare_Model.Source_Data);
                        }
                        // A returned workbook id turns this into a BI fetch: the type becomes BI
                        // and the ids received from the query are stored.
                        DataCompare_Model.QueryFileType = QueryFileType.BI;
                        DataCompare_Model.OutputResultType = DataCompare_Model.QueryFileType;
                        DataCompare_Model.Target_Workbook_id = Target_Workbook_id;
                        DataCompare_Model.Target_View_id = Target_View_id;
                        // Hands over to the BI target fetch. That method is async void and is not
                        // awaited, so it may still be running when this method returns.
                        AddDataToControlReportTwo(DataCompare_Model.BICONN_ID_TWO);
                    }
                    else if (actionType == "GETDATABASE")
                    {
                        // GETDATABASE is tested before the general functionType branch, so it only
                        // raises a notification.
                        if (DataCompare_Model != null)
                        {
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                    }
                    else if (!String.IsNullOrEmpty(actionType))
                    {
                        if (actionType == "DONOTHING")
                        {
                            this.OnPropertyChanged(() => this.DataCompare_Model);
                        }
                        else if ((actionType == "TOEXCEL") || (actionType == "TOCSV"))
                        {
                            // Reset to an empty array, so the non-null test in the else branch
                            // below always passes.
                            DataCompare_Model.Target_Excel_Data = new byte[0];
                            // Uses Target_Temp_XLS_Document as both the template and the sheet
                            // source, so it must already exist when input rows are present.
                            if (DataCompare_Model.Target_InputData != null && DataCompare_Model.Target_InputData.Count() > 0)
                            {
                                // The export file is written into Target_Temp_XLS_Document's
                                // active sheet. Its bytes then become the new Excel data.
                                QueryManager.BuildExcelExportFile(Utility.ByteArrayToStream(DataCompare_Model.Target_Data), DataCompare_Model.Target_Temp_XLS_Document, DataCompare_Model.Target_Temp_XLS_Document.ActiveWorksheet);
                                DataCompare_Model.Target_Excel_Data = DataCompare_Model.Target_Temp_XLS_Document.bytes;
                                DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                                DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                                this.OnPropertyChanged(() => this.DataCompare_Model);
                            }
                            else
                            {
                                if (DataCompare_Model.Target_Excel_Data != null)
                                {
                                    // The extension is "csv" only for compares other than
                                    // BIToReport and ReportToReport whose DefaultFormat is XLS.
                                    if (DataCompare_Model.Target_FileExtension == "csv")
                                    {
                                        // Builds CSV bytes from the Excel data and the current
                                        // sheet model, using the sheet name "TargetGridData".
                                        using (MemoryStream ms = new MemoryStream(QueryManager.BuildCSV(Utility.ByteArrayToStream(DataCompare_Model.Target_Excel_Data), DataCompare_Model.Target_Temp_XLS_Document, "TargetGridData")))
                                        {
                                            // Pre-sizes the array, which is immediately replaced
                                            // by ToArray.
                                            DataCompare_Model.Target_Excel_Data = new byte[ms.Length];
                                            DataCompare_Model.Target_Excel_Data = ms.ToArray();
                                        }
                                    }
                                    DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                                    DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                                    this.OnPropertyChanged(() => DataCompare_Model.Target_XLS_Document);
                                }
                            }
                        }
                    }
                    else if (DataCompare_Model.Target_InputData != null)
                    {
                        if (DataCompare_Model.Target_InputData.Count() > 0)
                        {
                            // Local input rows mark the result as a DB query result before it is
                            // rendered.
                            DataCompare_Model.QueryFileType = QueryFileType.DB;
                            DataCompare_Model.OutputResultType = DataCompare_Model.QueryFileType;
                            DataCompare_Model.Target_Data = new byte[0];
                            if (DataCompare_Model.Target_FileExtension != "xls")
                            {
                                // The input rows are first turned into bytes by DataTableToPDF,
                                // and those bytes are then passed through the PDF writer for the
                                // viewer.
                                DataCompare_Model.Target_Data = QueryManager.DataTableToPDF(DataCompare_Model.Target_InputData);
                                FormatProviderSettings settings = new FormatProviderSettings(ReadingMode.AllAtOnce);
                                using (MemoryStream pdfdocumentstreamdata = new MemoryStream())
                                {
                                    ServiceBase.Instance.WritePdfStream(Utility.ByteArrayToStream(DataCompare_Model.Target_Data), pdfdocumentstreamdata);
                                    DataCompare_Model.Target_Temp_PDFDocument = new PdfDocumentSource(Utility.ByteArrayToStream(NUtility.ReadToEnd(pdfdocumentstreamdata)), settings);
                                }
                                DataCompare_Model.Target_PDFDocument = DataCompare_Model.Target_Temp_PDFDocument;
                                this.OnPropertyChanged(() => DataCompare_Model.Target_PDFDocument);
                                this.OnPropertyChanged(() => DataCompare_Model.Target_Data);
                            }
                            else
                            {
                                // For "xls", a workbook is built from the input rows, and its
                                // bytes become the Excel data that the spreadsheet view loads.
                                DataCompare_Model.Target_Temp_XLS_Document = QueryManager.BuildExcelDataTable(DataCompare_Model.Target_FileExtension, DataCompare_Model.Target_InputData, null);
                                DataCompare_Model.Target_Excel_Data = DataCompare_Model.Target_Temp_XLS_Document.bytes;
                                DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                                DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                                DataCompare_Model.Target_Temp_XLS_Document = new SpreadSheetModel(DataCompare_Model.Target_Excel_Data);
                                DataCompare_Model.Target_XLS_Document = DataCompare_Model.Target_Temp_XLS_Document;
                                this.OnPropertyChanged(() => DataCompare_Model.Target_XLS_Document);
                            }
                        }
                    }
                }
                else
                {
                    // The automation server gave nothing: the step reads the query's rows from the
                    // test case's database connection itself (Get_DataFromServer).
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    // The busy state is cleared before Get_DataFromServer is dispatched, so that
                    // read runs without the indicator set here.
                    ApplicationDispatcher.Instance.Dispatch(Get_DataFromServer);
                }
            }
            else
            {
                Logger4Net.Write(LogLevel.Error, "Failed to connect Target DB. Failed to execute query.");
            }
        }

        /// <summary>
        /// The target query's rows on the test case's database connection, at most row_count of
        /// them; a failed query gives no table and its message as the set's "Error".
        /// </summary>
        private DataSet Get_Target_DATA(int row_count)
        {
            try
            {
                // This overload takes no limit-form argument, unlike the "limit", "top" and "none"
                // attempts in Execute.
                string query = Dbhelper_new.Parse_Query(DataCompare_Model.DBCONN_ID_TWO.DBType_Connection, DataCompare_Model.Target_Query, row_count);
                // Target_Name is used as the result name passed to ExecuteTargetQuery.
                return Dbhelper_new.ExecuteTargetQuery(DataCompare_Model.DBCONN_ID_TWO, query, DataCompare_Model.Target_Name);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                DataSet failed = new DataSet();
                // Same shape that Execute checks for: a set with no tables and an "Error" entry,
                // whose text is shown in the error alert.
                failed.ExtendedProperties["Error"] = ex.Message;
                return failed;
            }
        }

        /// <summary>
        /// Makes the test case's main tables on the work schema from the two sides' fetched data
        /// (Report A's, and Report B's or its query's), which the query builder and the mapping read
        /// their columns from. The plan and the test case are stored first, so that the tables and
        /// the queries built over them carry the ids the runs name them by; the column lists the
        /// tables were made with are kept as the sides' main columns.
        /// </summary>
        private async Task CreateMainTables()
        {
            try
            {
                // The check ignores case, so "Data" passes and "PDF" returns. That return is
                // inside the try, so the finally still clears the busy state.
                if (!DataCompare_Model.DefaultFormat.ToUpper().Equals("DATA"))
                    return;
                Is_BusyModel.SetBusyIndicator(true, "Creating main tables ...");
                // An Id of 0 means the plan has not been saved yet. It is saved first so that the
                // tables and queries can carry its id.
                if (Test_Plan.Id == 0)
                    await SaveTestPlanData();
                // The test case is saved for the same reason when it has no id yet.
                if (DataCompare_Model.TestCaseId == 0)
                    await SaveTestCases();
                // Each side is built only when it has data bytes and at least one mapped column.
                // If neither side qualifies, only the final save runs.
                if (DataCompare_Model.Source_Data != null && DataCompare_Model.Source_Data.Length > 0 && DataCompare_Model.Source_ColumnMapping_Col.Count > 0)
                {
                    await CreateMainTable(DataCompare_Model, DataCompareModelType.SourceReport);
                    // The column list the table was made with is stored as the source's main
                    // columns.
                    DataCompare_Model.Source_Columns_Main = Selvivik.Common.Helper.XmlHelper.Serialize(DataCompare_Model.Source_ColumnMapping_Col);
                }
                if (DataCompare_Model.Target_Data != null && DataCompare_Model.Target_Data.Length > 0 && DataCompare_Model.Target_ColumnMapping_Col.Count > 0)
                {
                    // TC_Type Report gives TargetReport, and anything else gives TargetQuery. For
                    // example, after ExecuteTargetQueryAction sets Query, the target side is built
                    // as a query table.
                    await CreateMainTable(DataCompare_Model, DataCompare_Model.TC_Type == DataCompareTypes.Report ? DataCompareModelType.TargetReport : DataCompareModelType.TargetQuery);
                    DataCompare_Model.Target_Columns_Main = Selvivik.Common.Helper.XmlHelper.Serialize(DataCompare_Model.Target_ColumnMapping_Col);
                }
                // Saved again so that the main-column lists stored above are persisted together
                // with the test case.
                await SaveTestCases();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, because a failed table build must not escape the
                // caller's dispatched call.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Backing field for BrowserControl. The SHOWREPORT branches check it for null before they
        /// refresh connections.
        /// </summary>
        private EdgeBrowserControl _browserControl;

        /// <summary>The embedded browser the target report is captured in, when one is open.</summary>
        public EdgeBrowserControl BrowserControl
        {
            get
            {
                return _browserControl;
            }
            set
            {
                // The change is announced on every set, including when the new value is the same
                // as the old one.
                _browserControl = value;
                this.OnPropertyChanged(() => BrowserControl);
            }
        }

        /// <summary>
        /// Reloads BI connections and the tree for the selected repository, then disposes every
        /// Selenium driver pool so later runs start fresh browsers. The busy indicator is cleared
        /// on both success and failure.
        /// </summary>
        private void RefreshConnections()
        {
            try
            {
                // Switched on through the dispatcher, because this method is reached from fetches
                // that run on worker threads.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(true, "Refreshing Connections"); // Refreshing bi connections
                }));

                // Reloads the BI connections of the selected repository, passing an empty list and
                // true, before the tree is rebuilt from the same repository.
                TreeModelData.Instance.LoadBiConnections(TreeModelData.Instance.SelectedRepository, new List<string>(), true);
                TreeModelData.Instance.LoadTreeData(TreeModelData.Instance.SelectedRepository);

                // Kill all browsers in browser pool
                SeleniumDriverPoolManager.Instance.DisposeAllPools();

                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }));
            }
            catch (Exception ex)
            {
                // Both clearing the indicator and logging the exception happen on the dispatcher,
                // so any failure while loading or disposing ends here.
                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    Logger4Net.WriteException(ex);
                }));
            }

        }

        /// <summary>
        /// Used by the SHOWREPORT branches after RefreshConnections. It only forwards to
        /// KillChromeDrivers.
        /// </summary>
        private void CloseBrowserDrivers()
        {
            KillChromeDrivers();
        }
    }
}
