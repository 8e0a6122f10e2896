/*
 * Builds, on first read, the commands that RunHistoryViewModel exposes for inspecting run results,
 * and caches each one in a private field so later reads return the same instance. Most commands
 * wrap a method of the class. The benchmark and result-set commands are inline lambdas: each
 * checks for PhysicalQueryModel or PhysicalQueryRunModel and passes one payload and a caption to
 * ViewBenchmarkData. The four error-message handlers follow one pattern: take Message from a typed
 * run item or use a string parameter, alert when a non-string item has nothing, else show it
 * through ViewXml, with the busy indicator cleared in finally. Audit bytes are parsed as XML into
 * a table for ShowData, and CreatePdfFile writes bytes to a uniquely named file.
 */
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        #region ViewAudit Data Command

        /// <summary>
        /// Backing field for the audit-data command. It stays null until ViewAuditDataCommand is
        /// first read, and from then on every read returns this same instance.
        /// </summary>
        private DelegateCommand _viewAuditDataCommand;

        public DelegateCommand ViewAuditDataCommand
        {
            get
            {
                // The command is built only on first access. Its lambda accepts any parameter but
                // acts only on a Catalog_RunModel, so null or any other type makes execution do
                // nothing.
                if (_viewAuditDataCommand == null)
                    _viewAuditDataCommand = new DelegateCommand((item) =>
                    {

                        if (item is Catalog_RunModel)
                        {
                            Catalog_RunModel runModel = (Catalog_RunModel)item;
                            // An empty string stands for missing audit bytes. The IsNullOrEmpty
                            // check below then skips parsing, dt stays an empty table, and the
                            // alert branch runs.
                            string auditDataString = "";
                            if (runModel.Audit_data != null)
                            {
                                // The stored bytes are turned into text with Encoding.Default
                                // before any XML parsing. The encoding named in the XML
                                // declaration therefore plays no part in this step.
                                auditDataString = Encoding.Default.GetString(runModel.Audit_data);

                            }
                            // dt starts as an empty table so the Rows.Count test below is valid in
                            // every case: when parsing was skipped, when it failed, or when it
                            // produced no tables.
                            DataTable dt = new DataTable();
                            DataSet xmlDataSet = new DataSet();
                            if (!String.IsNullOrEmpty(auditDataString))
                            {

                                // Inline DTDs are parsed. A null XmlResolver means no external
                                // resource is fetched. Entity expansion is capped at 1024
                                // characters, and going past the cap makes the reader throw.
                                XmlReaderSettings xrs = new XmlReaderSettings();
                                xrs.XmlResolver = null;
                                xrs.ProhibitDtd = false;
                                xrs.DtdProcessing = DtdProcessing.Parse;
                                xrs.MaxCharactersFromEntities = 1024;

                                // Any exception from creating the reader or from ReadXml goes to
                                // the empty catch. Because dt is assigned only after ReadXml
                                // returns, a failure leaves dt empty, and the user sees the alert
                                // rather than an error.
                                try
                                {
                                    // ReadXml infers tables from the element structure of the
                                    // decoded string, so no schema has to be supplied.
                                    XmlReader xmlReader = XmlReader.Create(new StringReader(auditDataString), xrs);

                                    xmlDataSet.ReadXml(xmlReader);

                                    // Only the first inferred table is shown. For example, nested
                                    // repeating elements yield a parent and a child table, and
                                    // rows of the child table are not displayed.
                                    if (xmlDataSet.Tables.Count > 0)
                                        dt = xmlDataSet.Tables[0];
                                }
                                catch
                                {

                                }

                            }

                            // A table with at least one row opens in a window titled "Audit Data".
                            // Zero rows, whether from missing bytes, unparseable XML or XML that
                            // yields no rows, leads to the alert instead.
                            if (dt.Rows.Count > 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(delegate
                                {
                                    ShowData(dt, "Audit Data", false);

                                });
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(delegate
                                {
                                    // The alert text is looked up in the message collection under
                                    // code 0xBIV265. The TextBlock is capped at 350 wide and
                                    // wraps, so a long message stays inside the dialog, which is
                                    // owned by the main window.
                                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                                    {
                                        Content = new TextBlock
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow
                                    });
                                    // The same looked-up message is written to the log at Info
                                    // level, inside the same dispatched delegate as the alert.
                                    Logger4Net.Write(LogLevel.Info,
                                        GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")
                                            .ToString());
                                });
                            }
                            
                        }
                    });
                return _viewAuditDataCommand;
            }
        }

        #endregion
        #region Catalog Command

        /// <summary>
        /// The field name differs from the property name CatalogViewDifferencesCommand, but both
        /// refer to the one cached command.
        /// </summary>
        private DelegateCommand<object> _ViewCatalogDifferencesCommand;

        public DelegateCommand<object> CatalogViewDifferencesCommand
        {
            get
            {
                if (_ViewCatalogDifferencesCommand == null)
                {
                    // The getters from here on follow the same lazy pattern: wrap a method group
                    // once, store it in the field and return the stored instance afterwards.
                    _ViewCatalogDifferencesCommand = new DelegateCommand<object>(CatalogViewDifferencesAction);
                }
                return _ViewCatalogDifferencesCommand;
            }
        }
        #endregion

        #region Property Command
        /// <summary>
        /// Backing fields for three commands. Each stays null until its property getter below is
        /// first read.
        /// </summary>
        private DelegateCommand<object> _viewPermissionsDifferencesCommand;
        private DelegateCommand<object> _viewAuditDataDifferencesCommand;
        private DelegateCommand<object> _webResponseInfoCommand;

        public DelegateCommand<object> ViewPermissionsDifferencesCommand
        {
            get
            {
                if (_viewPermissionsDifferencesCommand == null)
                {
                    _viewPermissionsDifferencesCommand = new DelegateCommand<object>(ViewPermissionsDifferencesAction);
                }
                return _viewPermissionsDifferencesCommand;
            }
        }

        public DelegateCommand<object> ViewAuditDataDifferencesCommand
        {
            get
            {
                if (_viewAuditDataDifferencesCommand == null)
                {
                    _viewAuditDataDifferencesCommand = new DelegateCommand<object>(ViewAuditDataDifferencesAction);
                }
                return _viewAuditDataDifferencesCommand;
            }
        }
        /// <summary>
        /// Wraps WebResponseInfoAction, which receives the command parameter as an object.
        /// </summary>
        public DelegateCommand<object> WebResponseInfoCommand
        {
            get
            {
                if (_webResponseInfoCommand == null)
                {
                    _webResponseInfoCommand = new DelegateCommand<object>(WebResponseInfoAction);
                }
                return _webResponseInfoCommand;
            }
        }
        #endregion

        #region LogQuery_BenchMark Data Command

        /// <summary>
        /// Logical-query benchmark command. It is one of six inline lambdas that differ only in the
        /// model type accepted, the payload field and the caption.
        /// </summary>
        private DelegateCommand<object> _ViewLogQuery_BM_DataCommand;

        public DelegateCommand<object> ViewLogQuery_BM_DataCommand
        {
            get
            {
                // The benchmark commands accept only PhysicalQueryModel; the result-set commands
                // accept only PhysicalQueryRunModel. A parameter of the other type is silently
                // ignored.
                if (_ViewLogQuery_BM_DataCommand == null)
                    _ViewLogQuery_BM_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        if (item is PhysicalQueryModel)
                        {
                            PhysicalQueryModel machine = (PhysicalQueryModel)item;
                            // Passes the logical-query benchmark payload with the caption "Logical
                            // Query". The second argument is false in all six of these commands.
                            ViewBenchmarkData(machine.LogQuery_benchmarkData, false, "Logical Query");
                        }
                    });
                return _ViewLogQuery_BM_DataCommand;
            }
        }

        #endregion

        #region LogQuery_ResultSet Data Command

        private DelegateCommand<object> _ViewLogQuery_RS_DataCommand;

        public DelegateCommand<object> ViewLogQuery_RS_DataCommand
        {
            get
            {
                if (_ViewLogQuery_RS_DataCommand == null)
                    _ViewLogQuery_RS_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        // Accepts only PhysicalQueryRunModel, so passing the PhysicalQueryModel
                        // used by the benchmark command does nothing.
                        if (item is PhysicalQueryRunModel)
                        {
                            PhysicalQueryRunModel machine = (PhysicalQueryRunModel)item;
                            // Shows the target result set under the same "Logical Query" caption
                            // as the benchmark view, so both views of a query carry one title.
                            ViewBenchmarkData(machine.LogQuery_TargetData, false, "Logical Query");
                        }
                    });
                return _ViewLogQuery_RS_DataCommand;
            }
        }

        #endregion

        #region View LogQuery Differences

        /// <summary>
        /// The differences commands wrap action methods that receive the selected item as an
        /// object, unlike the lambdas above, which check the type inline.
        /// </summary>
        private DelegateCommand<object> _ViewLogQueryDifferencesCommand;
        public DelegateCommand<object> ViewLogQueryDifferencesCommand
        {
            get
            {
                if (_ViewLogQueryDifferencesCommand == null)
                {
                    _ViewLogQueryDifferencesCommand = new DelegateCommand<object>(ViewLogQueryDifferencesAction);
                }
                return _ViewLogQueryDifferencesCommand;
            }
        }
        #endregion

        #region PhyQuery_BenchMark Data Command

        /// <summary>
        /// Physical-query counterpart of the logical-query benchmark command, reading the PhyQuery_
        /// fields.
        /// </summary>
        private DelegateCommand<object> _ViewPhyQuery_BM_DataCommand;

        public DelegateCommand<object> ViewPhyQuery_BM_DataCommand
        {
            get
            {
                if (_ViewPhyQuery_BM_DataCommand == null)
                    _ViewPhyQuery_BM_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        if (item is PhysicalQueryModel)
                        {
                            PhysicalQueryModel machine = (PhysicalQueryModel)item;
                            // Benchmark payload for the physical query, captioned "Physical
                            // Query". The result-set command below uses the same caption with
                            // PhyQuery_TargetData.
                            ViewBenchmarkData(machine.PhyQuery_benchmarkData, false, "Physical Query");
                        }
                    });
                return _ViewPhyQuery_BM_DataCommand;
            }
        }

        #endregion

        #region PhyQuery_ResultSet Data Command

        private DelegateCommand<object> _ViewPhyQuery_RS_DataCommand;

        public DelegateCommand<object> ViewPhyQuery_RS_DataCommand
        {
            get
            {
                if (_ViewPhyQuery_RS_DataCommand == null)
                    _ViewPhyQuery_RS_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        if (item is PhysicalQueryRunModel)
                        {
                            PhysicalQueryRunModel machine = (PhysicalQueryRunModel)item;
                            // Target payload comes from PhysicalQueryRunModel, matching the
                            // benchmark/target split used for the logical query.
                            ViewBenchmarkData(machine.PhyQuery_TargetData, false, "Physical Query");
                        }
                    });
                return _ViewPhyQuery_RS_DataCommand;
            }
        }

        #endregion

        #region View PhyQuery Differences

        private DelegateCommand<object> _ViewPhyQueryDifferencesCommand;
        public DelegateCommand<object> ViewPhyQueryDifferencesCommand
        {
            get
            {
                if (_ViewPhyQueryDifferencesCommand == null)
                {
                    _ViewPhyQueryDifferencesCommand = new DelegateCommand<object>(ViewPhyQueryDifferencesAction);
                }
                return _ViewPhyQueryDifferencesCommand;
            }
        }
        #endregion

        #region Report Xml_BenchMark Data Command

        /// <summary>
        /// The report XML commands use the caption "Catalog Xml Data" for both the benchmark view
        /// and the result-set view.
        /// </summary>
        private DelegateCommand<object> _ViewReportXML_BM_DataCommand;

        public DelegateCommand<object> ViewReportXML_BM_DataCommand
        {
            get
            {
                if (_ViewReportXML_BM_DataCommand == null)
                    _ViewReportXML_BM_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        if (item is PhysicalQueryModel)
                        {
                            PhysicalQueryModel machine = (PhysicalQueryModel)item;
                            // Benchmark payload taken from ReportXML_benchmarkData on a
                            // PhysicalQueryModel.
                            ViewBenchmarkData(machine.ReportXML_benchmarkData, false, "Catalog Xml Data");
                        }
                    });
                return _ViewReportXML_BM_DataCommand;
            }
        }

        #endregion

        #region Report Xml_ResultSet Data Command

        private DelegateCommand<object> _ViewReportXML_RS_DataCommand;

        public DelegateCommand<object> ViewReportXML_RS_DataCommand
        {
            get
            {
                if (_ViewReportXML_RS_DataCommand == null)
                    _ViewReportXML_RS_DataCommand = new DelegateCommand<object>((item) =>
                    {

                        if (item is PhysicalQueryRunModel)
                        {
                            PhysicalQueryRunModel machine = (PhysicalQueryRunModel)item;
                            // Target payload taken from ReportXML_TargetData on a
                            // PhysicalQueryRunModel.
                            ViewBenchmarkData(machine.ReportXML_TargetData, false, "Catalog Xml Data");
                        }
                    });
                return _ViewReportXML_RS_DataCommand;
            }
        }

        #endregion

        #region View Report Xml Differences

        private DelegateCommand<object> _ViewReportXMLDifferencesCommand;
        public DelegateCommand<object> ViewReportXMLDifferencesCommand
        {
            get
            {
                if (_ViewReportXMLDifferencesCommand == null)
                {
                    _ViewReportXMLDifferencesCommand = new DelegateCommand<object>(ViewReportXMLDifferencesAction);
                }
                return _ViewReportXMLDifferencesCommand;
            }
        }
        #endregion

        #region View Physical Query

        /// <summary>
        /// Wraps ViewPhysicalQueryAction. Like the other wrapped commands, it is created once and
        /// cached.
        /// </summary>
        private DelegateCommand<object> _ViewPhysicalQueryCommand;
        public DelegateCommand<object> ViewPhysicalQueryCommand
        {
            get
            {
                if (_ViewPhysicalQueryCommand == null)
                {
                    _ViewPhysicalQueryCommand = new DelegateCommand<object>(ViewPhysicalQueryAction);
                }
                return _ViewPhysicalQueryCommand;
            }
        }
        #endregion

        #region View Logical Query

        /// <summary>
        /// Wraps ViewLogicalQueryAction, created once and cached in the field.
        /// </summary>
        private DelegateCommand<object> _ViewLogicalQueryCommand;
        public DelegateCommand<object> ViewLogicalQueryCommand
        {
            get
            {
                if (_ViewLogicalQueryCommand == null)
                {
                    _ViewLogicalQueryCommand = new DelegateCommand<object>(ViewLogicalQueryAction);
                }
                return _ViewLogicalQueryCommand;
            }
        }
        #endregion

        #region SubjectArea

        #region ViewSAErrorMessageCommand

        /// <summary>
        /// Uses the non-generic DelegateCommand alias from Telerik. Its handler still receives the
        /// parameter as an object.
        /// </summary>
        private DelegateCommand _ViewSAErrorMessageCommand;

        public DelegateCommand ViewSAErrorMessageCommand
        {
            get
            {
                if (_ViewSAErrorMessageCommand == null)
                {
                    _ViewSAErrorMessageCommand = new DelegateCommand(ViewSAErrorMessageAction);
                }
                return _ViewSAErrorMessageCommand;
            }
        }



        /// <summary>
        /// Accepts a SubjectAreaRunItem, whose Message is shown, or a string, which is shown as is.
        /// A null parameter matches neither branch, leaves message empty and triggers the alert,
        /// because null is not a string. An empty-string parameter returns silently.
        /// </summary>
        private void ViewSAErrorMessageAction(object item)
        {
            // The busy indicator goes on before any work. The finally block turns it off on every
            // exit, including the early return and caught exceptions.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is SubjectAreaRunItem)
                {
                    SubjectAreaRunItem machine = (SubjectAreaRunItem)item;
                    message = machine.Message;
                }
                else if (item is String)
                {
                    message = item.ToString();
                }
                // The alert appears only for non-string parameters. For example, a run item whose
                // Message is null alerts, while an empty string passed directly produces no
                // dialog.
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    return;
                }
                // A non-empty message is opened through ViewXml with the title "Message".
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so executing the command never surfaces
                // an error to the caller.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion

        #endregion

        #region Query Command

        /// <summary>
        /// Wraps ViewQueryResultAction, created once and cached in the field.
        /// </summary>
        private DelegateCommand<object> _ViewQueryResultCommand;

        public DelegateCommand<object> ViewQueryResultCommand
        {
            get
            {
                if (_ViewQueryResultCommand == null)
                {
                    _ViewQueryResultCommand = new DelegateCommand<object>(ViewQueryResultAction);
                }
                return _ViewQueryResultCommand;
            }
        }
        #endregion

        #region Performance Command
        #region View Performance Result

        /// <summary>
        /// The field name starts with Performance but the handler is ViewPerformanceResultAction.
        /// </summary>
        private DelegateCommand<object> _PerformanceViewResultCommand;

        public DelegateCommand<object> PerformanceViewResultCommand
        {
            get
            {
                if (_PerformanceViewResultCommand == null)
                {
                    _PerformanceViewResultCommand = new DelegateCommand<object>(ViewPerformanceResultAction);
                }
                return _PerformanceViewResultCommand;
            }
        }
        #endregion

        #region ViewPFErrorMessageCommand

        private DelegateCommand _ViewPFErrorMessageCommand;

        public DelegateCommand ViewPFErrorMessageCommand
        {
            get
            {
                if (_ViewPFErrorMessageCommand == null)
                {
                    _ViewPFErrorMessageCommand = new DelegateCommand(ViewPFErrorMessageAction);
                }
                return _ViewPFErrorMessageCommand;
            }
        }

       

        /// <summary>
        /// Same rules as the subject-area handler, applied to PerformanceRunModel. In addition, a
        /// busy-cursor event is raised on entry and again in finally.
        /// </summary>
        private void ViewPFErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // Raised with IsBusy true here and paired with IsBusy false in the finally block. Both
            // use CurrentTestPlan as sender and Data, so listeners always receive a matching end
            // event.
            EventsHandler.RaiseOnBusyCursorChanged(CurrentTestPlan, new CommonEventArgs { Data = CurrentTestPlan, IsBusy = true });
            try
            {
                string message = string.Empty;
                if (item is PerformanceRunModel)
                {
                    PerformanceRunModel machine = (PerformanceRunModel)item;
                    message = machine.Message;
                }
                else if (item is String)
                {
                    message = item.ToString();
                }

                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    return;
                }
                // A non-empty message is shown through ViewXml under the title "Message", as in
                // the other error handlers.
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                // Runs after the busy indicator is cleared and on every exit path, so the start
                // event raised on entry always gets its matching end.
                EventsHandler.RaiseOnBusyCursorChanged(CurrentTestPlan, new CommonEventArgs { Data = CurrentTestPlan, IsBusy = false });
            }
        }

        #endregion

        #region View/Save MetaData Command(s)

        private DelegateCommand<object> _viewPFRunMetaDataCommand;

        public DelegateCommand<object> ViewPFRunMetaDataCommand
        {
            get
            {
                if (_viewPFRunMetaDataCommand == null)
                {
                    _viewPFRunMetaDataCommand = new DelegateCommand<object>(ViewPFRunMetaDataAction);
                }
                return _viewPFRunMetaDataCommand;
            }
        }


        /// <summary>
        /// Converts a PerformanceRunModel's MetaData into a table titled "Run Details". A null
        /// parameter or any other type does nothing, and no busy indicator is used.
        /// </summary>
        private void ViewPFRunMetaDataAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    if (obj is PerformanceRunModel)
                    {
                        PerformanceRunModel runModel = (PerformanceRunModel)obj;
                        // ToList materialises MetaData before conversion. If MetaData is null,
                        // ToList throws ArgumentNullException, which the catch below logs.
                        var dt = ClassToDataTable.CreateDataTable(runModel.MetaData.ToList());
                        // A null result from CreateDataTable shows nothing and raises no alert.
                        if (dt != null)
                        {
                            ShowData(dt, "Run Details", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
        #endregion

        #region Security Command

        #region ViewSecurityErrorMessageCommand

        /// <summary>
        /// Security error-message command, built on the same non-generic alias as the other
        /// error-message commands.
        /// </summary>
        private DelegateCommand _Security_ViewErrorMessageCommand;

        public DelegateCommand Security_ViewErrorMessageCommand
        {
            get
            {
                if (_Security_ViewErrorMessageCommand == null)
                {
                    _Security_ViewErrorMessageCommand = new DelegateCommand(Security_ViewErrorMessageAction);
                }
                return _Security_ViewErrorMessageCommand;
            }
        }

        /// <summary>
        /// Reads Message from a SecurityModelRun and applies the same string, empty and alert rules
        /// as the subject-area handler. It raises no busy-cursor events.
        /// </summary>
        private void Security_ViewErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                string message = string.Empty;
                if (item is SecurityModelRun)
                {
                    SecurityModelRun machine = (SecurityModelRun)item;
                    message = machine.Message;
                }
                else if (item is String)
                {
                    message = item.ToString();
                }
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    return;
                }
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #endregion


        /// <summary>
        /// The security benchmark and result-set commands wrap handler methods, unlike the query
        /// benchmark commands, which use inline lambdas.
        /// </summary>
        private DelegateCommand<object> _Security_ViewBenchmarkDataCommand;

        public DelegateCommand<object> Security_ViewBenchmarkDataCommand
        {
            get
            {
                if (_Security_ViewBenchmarkDataCommand == null)
                    _Security_ViewBenchmarkDataCommand = new DelegateCommand<object>(ViewSecurityBenchmarkAction);
                return _Security_ViewBenchmarkDataCommand;
            }
        }

        #region ResultSet Data Command

        /// <summary>
        /// Wraps ViewSecurityResultAction, created once on first read.
        /// </summary>
        private DelegateCommand<object> _Security_ViewResultDataCommand;

        public DelegateCommand<object> Security_ViewResultDataCommand
        {
            get
            {
                if (_Security_ViewResultDataCommand == null)
                    _Security_ViewResultDataCommand = new DelegateCommand<object>(ViewSecurityResultAction);
                return _Security_ViewResultDataCommand;
            }
        }
        #endregion

        #region View Security Differences
        private DelegateCommand<object> _Security_ViewDifferencesCommand;
        public DelegateCommand<object> Security_ViewDifferencesCommand
        {
            get
            {
                if (_Security_ViewDifferencesCommand == null)
                {
                    _Security_ViewDifferencesCommand = new DelegateCommand<object>(ViewSecurityDifferencesAction);
                }
                return _Security_ViewDifferencesCommand;
            }
        }
        #endregion

        #endregion

        #region DataCompare Command

        #region ViewDataCompareResultCommand

        /// <summary>
        /// Wraps ViewDataCompareResultData, whose name does not follow the Action suffix used by
        /// most handlers here.
        /// </summary>
        private DelegateCommand<object> _ViewDataCompareResultCommand;


        public DelegateCommand<object> ViewDataCompareResultCommand
        {
            get
            {
                if (_ViewDataCompareResultCommand == null)
                    _ViewDataCompareResultCommand = new DelegateCommand<object>(ViewDataCompareResultData);
                return _ViewDataCompareResultCommand;
            }
        }
        #endregion
        #region ViewDCTPErrorMessageCommand

        /// <summary>
        /// Data-compare error-message command, created once with the non-generic alias.
        /// </summary>
        private DelegateCommand _ViewDCTPErrorMessageCommand;

        public DelegateCommand ViewDCTPErrorMessageCommand
        {
            get
            {
                if (_ViewDCTPErrorMessageCommand == null)
                {
                    _ViewDCTPErrorMessageCommand = new DelegateCommand(ViewDCTPErrorMessageAction);
                }
                return _ViewDCTPErrorMessageCommand;
            }
        }

        /// <summary>
        /// DataCompareRunModel variant of the error handler. Like the performance handler, it
        /// raises paired busy-cursor events with CurrentTestPlan.
        /// </summary>
        private void ViewDCTPErrorMessageAction(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(CurrentTestPlan, new CommonEventArgs { Data = CurrentTestPlan, IsBusy = true });
            try
            {
                string message = string.Empty;
                if (item is DataCompareRunModel)
                {
                    DataCompareRunModel machine = (DataCompareRunModel)item;
                    message = machine.Message;
                }
                else if (item is String)
                {
                    message = item.ToString();
                }
                if (string.IsNullOrEmpty(message))
                {
                    if (!(item is string))
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No message found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                    return;
                }
                ViewXml(true, message, "Message");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(CurrentTestPlan, new CommonEventArgs { Data = CurrentTestPlan, IsBusy = false });
            }
        }

        #endregion
        #region Target Query Command

         /// <summary>
         /// Target-query command. Its handler shows the query text stored on the run's model.
         /// </summary>
         private DelegateCommand<object> _ViewDCTPTargetQueryCommand;

        public DelegateCommand<object> ViewDCTPTargetQueryCommand
        {
            get
            {
                if (_ViewDCTPTargetQueryCommand == null)
                    _ViewDCTPTargetQueryCommand = new DelegateCommand<object>(ViewDCTPTargetQueryAction);

                return _ViewDCTPTargetQueryCommand;
            }
        }

         /// <summary>
         /// Shows Model.Target_Query of a DataCompareRunModel through ViewXml with the title
         /// "Target Query". Every failure path ends in the same "No Data found" alert.
         /// </summary>
         private void ViewDCTPTargetQueryAction(object obj)
        {
            try
            {
                // This is a direct cast. A parameter of another type throws InvalidCastException,
                // which the catch turns into the alert. A null parameter casts to null, so the
                // method returns with no message at all.
                DataCompareRunModel runModel = (DataCompareRunModel)obj;
                if (runModel != null)
                {
                    // If Model or Target_Query is null, this line throws and the catch shows the
                    // same alert. A null query and an empty query therefore look the same to the
                    // user.
                    string targetQuery = runModel.Model.Target_Query.ToString();
                    if (String.IsNullOrEmpty(targetQuery))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    // Runs only for a non-empty query string.
                    ViewXml(true, targetQuery, "Target Query");
                }
            }
            catch (Exception)
            {
                // Catches every exception and shows the same text as the empty-query alert. Unlike
                // the error-message handlers, it writes nothing to the log.
                RadWindow.Alert(new DialogParameters
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = Application.Current.MainWindow
                });
            }

        }
        #endregion
        #region DCTP_View ResultSet
        /// <summary>
        /// Wraps ViewDCTPResultData, built once and cached.
        /// </summary>
        private DelegateCommand<object> _viewDCTPResultCommand;
        public DelegateCommand<object> ViewDCTPResultCommand
        {
            get
            {
                if (_viewDCTPResultCommand == null)
                {
                    _viewDCTPResultCommand = new DelegateCommand<object>(ViewDCTPResultData);
                }
                return _viewDCTPResultCommand;
            }
        }
        #endregion
        #endregion

        #region pdf file generation
        /// <summary>
        /// Writes data to a new file named &lt;guid&gt;.pdf inside a Report folder under
        /// ConfigurationHelper.AppDirectory. It returns the full path on success and an empty
        /// string when the file already exists or the write throws.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            var outputPath = System.IO.Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            // A fresh GUID on each call gives each file a distinct name, so the File.Exists check
            // below normally passes. If a file with that name did exist, nothing is written and an
            // empty string is returned.
            var logFile = System.IO.Path.Combine(outputPath, Guid.NewGuid() + ".pdf");
            if (!File.Exists(logFile))
            {
                // The folder is created on demand. This step sits outside the try, so a failure
                // here propagates to the caller instead of producing an empty string.
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                try
                {
                    // FileMode.Create creates the file or truncates an existing one, and the using
                    // block disposes the stream even if Write throws.
                    using (FileStream savedFile = new FileStream(logFile, FileMode.Create, FileAccess.Write))
                    {
                        // The whole array is written in one call. A null array throws at
                        // data.Length after the file has been opened; that exception is logged and
                        // the method returns an empty string.
                        savedFile.Write(data, 0, data.Length);
                        savedFile.Close();
                    }
                    // The path is returned only after the stream has been closed, so a caller can
                    // open the file straight away.
                    return logFile;
                }
                catch (Exception ex)
                {
                    // Write failures are logged and not rethrown, so control falls through to the
                    // empty-string return.
                    Logger4Net.WriteException(ex);
                }
            }

            // Reached when the file already existed or the write threw. Callers should treat an
            // empty string as "no file produced".
            return string.Empty;
        }
        #endregion
    }
}
