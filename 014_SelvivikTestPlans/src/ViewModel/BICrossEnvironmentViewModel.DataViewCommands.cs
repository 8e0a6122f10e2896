/*
 * Builds and shows result dialogs for rule runs and catalog runs in the cross-environment view
 * model. The rule actions put the view name and the first pre-run entry's identifiers into stored
 * SQL, run the total and detail queries against the selected repository through ExecuteQuery,
 * derive good and bad record counts, store the result in Visual_Rule_Run and open a modal Results
 * window bound to this view model. The catalog commands decode a run's stored byte payloads.
 * Catalog data goes to ViewXml; permissions and audit payloads are parsed as XML into a DataTable
 * and shown with ShowData, or trigger an alert when nothing readable comes out. Two helpers report
 * whether either cancellation source has been signalled.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using ICSharpCode.AvalonEdit;
using Telerik.Windows.Controls;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text;
using System.Xml;
using System.Data.SqlClient;
using DHA = DiffPlex.DiffBuilder.Model;
using Selvivik.TestPlans.BIDataCompare;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Backing field for Visual_Rule_Run. The getter fills it on first read, so bindings never
        /// receive null.
        /// </summary>
        private VisualRule_Run _Visual_Rule_Run;

        #region private
        #endregion

        #region Public
        /// <summary>
        /// Earlier run entries for the current test case. Only element 0 is read, in
        /// viewRuleDataAction, to fill query placeholders. When this is null or empty, the
        /// placeholders stay in the SQL text as written.
        /// </summary>
        public EnvRunModelCollection PreRunCollection { get; set; } = null;
        /// <summary>
        /// The run shown by the Results dialog. That dialog's DataContext is this whole view model,
        /// so it reaches the run through this property. Setting it raises change notification.
        /// Reading it when nothing is assigned creates and keeps an empty run instead of returning
        /// null.
        /// </summary>
        public VisualRule_Run Visual_Rule_Run
        {
            get
            {
                if (_Visual_Rule_Run == null)
                {
                    _Visual_Rule_Run = new VisualRule_Run();
                }
                return _Visual_Rule_Run;
            }
            set
            {
                _Visual_Rule_Run = value;
                OnPropertyChanged(() => Visual_Rule_Run);
            }
        }
        /// <summary>
        /// Runs SQL text against a repository and returns the DataSet, with the first table named
        /// "Table". The repository is registered with DBManager on every call and then looked up by
        /// Display_name, so two repositories with the same display name resolve to one entry.
        /// Exceptions are logged and then thrown again, so every caller needs its own catch.
        /// </summary>
        public static DataSet ExecuteQuery(Repository repository, string sql)
        {
            DataSet ds = new DataSet();
            try
            {
                // Culture settings are applied on every call, before the repository is registered
                // and the query runs.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                ds = DB.CreateDataSet(db, sql, "Table");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw ex;
            }
            return ds;
        }
        /// <summary>
        /// Backing field for New_Rule, created by the getter on first read.
        /// </summary>
        private Catalog_Rule _new_Rule;
        /// <summary>
        /// Rule being edited or created. The getter never returns null, and the setter raises
        /// change notification for bindings.
        /// </summary>
        public Catalog_Rule New_Rule
        {
            get
            {
                if (_new_Rule == null)
                {
                    _new_Rule = new Catalog_Rule();
                }
                return _new_Rule;
            }
            set
            {
                _new_Rule = value;
                OnPropertyChanged(() => New_Rule);
            }
        }
        #endregion

        #region commands
        #region Actions
        /// <summary>
        /// Expects a Catalog_Rule. Any other parameter fails the cast, and the outer catch only
        /// logs it, so no dialog opens. Any failure in the queries or the counting below also ends
        /// in that catch, with nothing shown to the user.
        /// </summary>
        private void viewRuleDataAction(object obj)
        {
            try
            {
                Catalog_Rule rule = (Catalog_Rule)obj;
                VisualRule_Run rr = new VisualRule_Run();
                rr.Rule_Id = rule.RuleId;
                rr.Rule_Name = rule.RuleName;
                rr.Total_Count = 0;
                rr.Good_Records_Count = 0;
                rr.Bad_Records_Count = 0;
                // Both queries get "[VIEWNAME]" replaced by the rule's View_Name. If RuleQuery or
                // TotalQuery is null, Replace throws and the outer catch logs it.
                rr.Query = rule.RuleQuery.Replace("[VIEWNAME]", rule.View_Name);
                rr.TotalQuery = rule.TotalQuery.Replace("[VIEWNAME]", rule.View_Name);
                rr.ResultData = new DataTable();
                // Empty fallback table, so the Rows.Count checks below still work when the total
                // query returns no table.
                DataTable dt_total = new DataTable("TOTALDATA");
                // Three placeholder spellings are replaced in both queries. "@tc_id" and
                // "@testcase_id" both get the entry's Id, and "@testcase_run_id" gets its
                // tc_run_id. Replacing "@testcase_id" first does not touch "@testcase_run_id",
                // because the two differ right after "@testcase_".
                if (PreRunCollection != null && PreRunCollection.Count() > 0)
                {
                    rr.TotalQuery = rr.TotalQuery.Replace("@tc_id", PreRunCollection[0].Id.ToString());
                    rr.Query = rr.Query.Replace("@tc_id", PreRunCollection[0].Id.ToString());
                    rr.TotalQuery = rr.TotalQuery.Replace("@testcase_id", PreRunCollection[0].Id.ToString());
                    rr.Query = rr.Query.Replace("@testcase_id", PreRunCollection[0].Id.ToString());
                    rr.TotalQuery = rr.TotalQuery.Replace("@testcase_run_id", PreRunCollection[0].tc_run_id.ToString());
                    rr.Query = rr.Query.Replace("@testcase_run_id", PreRunCollection[0].tc_run_id.ToString());
                }
                // The total query runs before the detail query. Only its first cell (row 0, column
                // 0) is used, as the total count.
                DataSet ds_total = ExecuteQuery(TreeModelData.Instance.SelectedRepository, rr.TotalQuery);
                if (ds_total != null && ds_total.Tables.Count > 0)
                {
                    dt_total = ds_total.Tables[0];
                }
                // The detail query's first table becomes ResultData. If no table comes back,
                // ResultData stays the empty table set above and counts as zero rows.
                DataSet ds = ExecuteQuery(TreeModelData.Instance.SelectedRepository, rr.Query);
                if (ds != null && ds.Tables.Count > 0)
                {
                    rr.ResultData = ds.Tables[0];
                }
                // bad_dataflag decides what the detail rows mean. Example with a total of 100 and
                // 7 detail rows: with the flag set, bad is 7 and good is 93; without it, good is 7
                // and bad is 93. If the total query returns no rows, the total stays 0 and the
                // derived count becomes -7.
                if (rule.bad_dataflag)
                {
                    if (dt_total.Rows.Count > 0)
                    {
                        // Convert.ToInt32 throws on a DBNull or non-numeric cell. The exception
                        // reaches the outer catch, so no dialog opens.
                        rr.Total_Count = Convert.ToInt32(dt_total.Rows[0][0]);
                    }
                    rr.Bad_Records_Count = rr.ResultData.Rows.Count;
                    rr.Good_Records_Count = rr.Total_Count - rr.Bad_Records_Count;
                }
                else
                {
                    if (dt_total.Rows.Count > 0)
                    {
                        rr.Total_Count = Convert.ToInt32(dt_total.Rows[0][0]);
                    }
                    rr.Good_Records_Count = rr.ResultData.Rows.Count;
                    rr.Bad_Records_Count = rr.Total_Count - rr.Good_Records_Count;
                }
                // Assigned through the property, so change notification fires before the dialog is
                // built.
                Visual_Rule_Run = rr;

                // Modal window centred on the application's main window. ShowDialog blocks this
                // method until the user closes it.
                var win = new RadWindow();
                win.Header = "Results";
                win.Height = 700;
                win.Width = 900;
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ResizeMode = ResizeMode.CanResize;
                Visual_Rule_Results visual_rule_results = new Visual_Rule_Results();
                // The view binds to this view model, not to rr, so it reads the run through
                // Visual_Rule_Run.
                visual_rule_results.DataContext = this;
                visual_rule_results.HorizontalAlignment = HorizontalAlignment.Stretch;
                visual_rule_results.VerticalAlignment = VerticalAlignment.Stretch;
                win.Content = visual_rule_results;
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows an existing run again. It queries the database only when the run has no result
        /// rows. The counts already stored on the run are not recalculated.
        /// </summary>
        private void viewRunRuleDataAction(object obj)
        {
            try
            {
                VisualRule_Run rule = (VisualRule_Run)obj;
                Repository repository = TreeModelData.Instance.SelectedRepository;
                try
                {
                    // Rule.Query is run as stored, with no placeholder replacement here. A failure
                    // is logged by the inner catch, and the dialog still opens with whatever
                    // ResultData already held. A null or empty result table counts as needing a
                    // query.
                    if (rule.ResultData == null || rule.ResultData.Rows.Count <= 0)
                        rule.ResultData = ExecuteQuery(repository, rule.Query).Tables[0];
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
                // The same object that was passed in becomes the displayed run, so the ResultData
                // filled here stays on it for later calls.
                Visual_Rule_Run = rule;

                var win = new RadWindow();
                win.Header = "Results";
                win.Height = 700;
                win.Width = 900;
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ResizeMode = ResizeMode.CanResize;
                Visual_Rule_Results visual_rule_results = new Visual_Rule_Results();
                visual_rule_results.DataContext = this;
                visual_rule_results.HorizontalAlignment = HorizontalAlignment.Stretch;
                visual_rule_results.VerticalAlignment = VerticalAlignment.Stretch;
                win.Content = visual_rule_results;
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
        private DelegateCommand _viewCatalogXMLDataCommand;
        /// <summary>
        /// Command created once, on first read. Parameters that are not Catalog_RunModel are
        /// ignored.
        /// </summary>
        public DelegateCommand ViewCatalogXMLDataCommand
        {
            get
            {
                if (_viewCatalogXMLDataCommand == null)
                {
                    _viewCatalogXMLDataCommand = new DelegateCommand(item =>
                    {
                        if (item is Catalog_RunModel)
                        {
                            Catalog_RunModel catalog_Run = (Catalog_RunModel)item;
                            // Source order: the string form first, then the byte form decoded with
                            // Encoding.Default, otherwise the literal "Data Not Found".
                            string res2 = "Data Not Found";
                            if (!string.IsNullOrEmpty(catalog_Run.CatalogXML_dataString))
                            {
                                res2 = catalog_Run.CatalogXML_dataString;
                            }
                            else
                            if (catalog_Run.CatalogXML_data != null)
                            {
                                res2 = Encoding.Default.GetString(catalog_Run.CatalogXML_data);
                            }
                            // SapBW connections run the text through JsonFormatting.Ident and
                            // always pass true to ViewXml. Other connection types pass true only
                            // for empty text. That case happens only when CatalogXML_data is an
                            // empty byte array, because the fallback text is not empty.
                            if (catalog_Run.BIConnection.BI_Type.softwareType == BISoftware.SapBW)
                            {
                                res2 = JsonFormatting.Ident(res2);
                                ViewXml(true, res2);
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(res2))
                                {
                                    ViewXml(true, res2);
                                }
                                else
                                {
                                    ViewXml(false, res2);
                                }
                            }
                            
                        }
                    });
                }
                return _viewCatalogXMLDataCommand;
            }
        }

        private DelegateCommand _viewPermissionsDataCommand;
        /// <summary>
        /// Command created once, on first read. It shows a run's permissions payload as a table, or
        /// an alert when no rows can be read from it.
        /// </summary>
        public DelegateCommand ViewPermissionsDataCommand
        {
            get
            {
                if (_viewPermissionsDataCommand == null)
                {
                    _viewPermissionsDataCommand = new DelegateCommand(item =>
                    {
                        if (item is Catalog_RunModel)
                        {
                            var catalog_Run = (Catalog_RunModel)item;
                            // Stays empty when there is no payload, which leads to the alert in
                            // the outer else.
                            string res_Permissions = "";
                            if (catalog_Run.Permissions_data != null)
                            {
                                res_Permissions = Encoding.Default.GetString(catalog_Run.Permissions_data);
                            }
                            DataTable dt = new DataTable();
                            DataSet ds = new DataSet();
                            if (!string.IsNullOrEmpty(res_Permissions))
                            {
                                // The reader parses DTDs and resolves no external resources,
                                // because XmlResolver is null. Expanded entity text is capped at
                                // 1024 characters; going past the cap throws into the empty catch
                                // below.
                                XmlReaderSettings r = new XmlReaderSettings();
                                r.XmlResolver = null; // Disable resolver
                                r.ProhibitDtd = false; // Enable DTD processing
                                r.DtdProcessing = DtdProcessing.Parse;
                                r.MaxCharactersFromEntities = 1024;
                                try
                                {
                                    XmlReader reader = XmlReader.Create(new StringReader(res_Permissions), r);
                                    // ReadXml infers tables from the element structure, and only
                                    // the first inferred table is shown. A parse failure is
                                    // swallowed, so dt stays empty and the alert branch runs.
                                    ds.ReadXml(reader);
                                    if (ds.Tables.Count > 0)
                                    {
                                        dt = ds.Tables[0];
                                    }
                                }
                                catch { }
                                if (dt.Rows.Count > 0)
                                {
                                    // Display goes through ApplicationDispatcher. ShowData opens a
                                    // modal window.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ShowData(dt, "Permissions Data");
                                    });
                                }
                                else
                                {
                                    // The same alert and log entry, using message code "0xBIV265",
                                    // cover both an unparseable payload and a payload with zero
                                    // rows in its first table.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            else
                            {
                                // No payload at all gets the same alert and log entry as a payload
                                // with no rows.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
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
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                    });
                }
                return _viewPermissionsDataCommand;
            }
        }

        private DelegateCommand _viewAuditDataCommand;
        /// <summary>
        /// Same flow as ViewPermissionsDataCommand, but reads Audit_data and uses the "Audit Data"
        /// header. Created once, on first read.
        /// </summary>
        public DelegateCommand ViewAuditDataCommand
        {
            get
            {
                if (_viewAuditDataCommand == null)
                {
                    _viewAuditDataCommand = new DelegateCommand(item =>
                    {
                        if (item is Catalog_RunModel)
                        {
                            var catalog_Run = (Catalog_RunModel)item;
                            string res_Audit = "";
                            if (catalog_Run.Audit_data != null)
                            {
                                // Decoded with Encoding.Default, the same as the permissions
                                // payload. A null array leaves the string empty, and the alert is
                                // shown.
                                res_Audit = Encoding.Default.GetString(catalog_Run.Audit_data);
                            }
                            DataTable dt = new DataTable();
                            DataSet ds = new DataSet();
                            if (!string.IsNullOrEmpty(res_Audit))
                            {
                                XmlReaderSettings r = new XmlReaderSettings();
                                r.XmlResolver = null; // Disable resolver
                                r.ProhibitDtd = false; // Enable DTD processing
                                r.DtdProcessing = DtdProcessing.Parse;
                                r.MaxCharactersFromEntities = 1024;
                                try
                                {
                                    XmlReader reader = XmlReader.Create(new StringReader(res_Audit), r);
                                    // Same reader settings and swallowed parse errors as the
                                    // permissions command. Only the first inferred table is kept.
                                    ds.ReadXml(reader);
                                    if (ds.Tables.Count > 0)
                                    {
                                        dt = ds.Tables[0];
                                    }
                                }
                                catch { }
                                if (dt.Rows.Count > 0)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ShowData(dt, "Audit Data");
                                    });
                                }
                                else
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters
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
                                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                    });
                                }
                            }
                            else
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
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
                                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                                });
                            }
                        }
                    });
                }
                return _viewAuditDataCommand;
            }
        }

        /// <summary>
        /// Static, so it uses no view model state. It reuses DataDifferencesView with the fixed
        /// labels "Only in Benchmark" and "Only in Result" whatever the data is. Both callers here
        /// leave colorCode false. The window is modal and owned by the main window.
        /// </summary>
        private static void ShowData(DataTable diff_table, string header, bool colorCode = false)
        {
            var win = new RadWindow();
            win.Header = header;
            win.Height = 600;
            win.Width = 800;
            win.Owner = Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ResizeMode = ResizeMode.CanResize;
            var resultsBucketView = new DataDifferencesView("Only in Benchmark", "Only in Result");
            resultsBucketView.HorizontalAlignment = HorizontalAlignment.Stretch;
            resultsBucketView.VerticalAlignment = VerticalAlignment.Stretch;
            // SetDataBindings receives the table together with the colorCode flag.
            resultsBucketView.SetDataBindings(diff_table, colorCode);
            win.Content = resultsBucketView;
            win.ShowDialog();
        }
        #endregion
        #region Private:
        /// <summary>
        /// Returns false while Task_Canceller is null; otherwise returns its
        /// IsCancellationRequested value.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            bool isCancalationRequested = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }
            return isCancalationRequested;
        }
        /// <summary>
        /// Same check for Task_Canceller_Views, which is read separately from Task_Canceller.
        /// </summary>
        private bool VerifyCancellationTokenViews()
        {
            bool isCancalationRequested = false;
            if (Task_Canceller_Views != null)
            {
                return Task_Canceller_Views.IsCancellationRequested;
            }
            return isCancalationRequested;
        }
        #endregion
    }
}
