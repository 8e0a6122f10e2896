/*
 * Compares a view's benchmark rows for a test case with the rows of one of its runs, and loads the
 * details of a chosen past run. OnRunCatelog builds a column mapping from the view's run settings
 * and writes the benchmark and result queries onto the view. For an Oracle or PostgreSQL work
 * schema it also builds the only-in-source, only-in-target and difference queries. It then runs
 * the difference query against the first connection's database off the UI thread.
 * LoadRunHistoryDetails checks the chosen item, then loads its catalog and binds its rules.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using Selvivik.Data;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Behaviors;
using System.Data;
using Selvivik.ArchitectedInterfaces;
using System.Linq;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;
    using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        protected async Task OnRunCatelog(EnvRunModel runModel, Catalog_View ve)
        {
            // The view is marked Running in both statuses before any other work.
            ve.Regression_Status = RunStatus.Running;
            ve.Status = RunStatus.Running;
            Is_BusyModel.SetBusyIndicator(true, " Running ...");
            if (this.BIConnectionOne.BI_Type.softwareType != BISoftware.TABLEAU
               && this.BIConnectionOne.BI_Type.softwareType != BISoftware.TABLEAU)
                return;

            try
            {
                var repository = TreeModelData.Instance.SelectedRepository;
                WorkschemaModel CurrentWorkschema = TreeModelData.Instance.CurrentWorkschema;
                MappingColumnCollection mappingCols = new MappingColumnCollection();
                // Each run setting yields at most one mapping column, in the settings' order.
                foreach (RunSettings run_settings in ve.View_Column_Settings)
                {
                    MappingColumn col = new MappingColumn();
                    col.Column_Name = run_settings.Column_Name;
                    // The key columns testcase_id, tc_id and testcase_run_id, matched in any case,
                    // always join the two sides as NUMBER, whether or not the settings mark them
                    // mapped.
                    if (col.Column_Name.ToLower() == "testcase_id" || col.Column_Name.ToLower() == "tc_id" || col.Column_Name.ToLower() == "testcase_run_id")
                    {
                        col.Is_Mapped = false;
                        col.Is_Join = true;
                        col.DataType = "NUMBER";
                        mappingCols.Add(col);
                    }
                    else
                    {
                        // Any other column is compared only when its setting is mapped; unmapped
                        // columns are left out of the queries.
                        if (run_settings.Is_Mapped)
                        {
                            if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                            {
                                // For Tableau a column is XML when its name holds one of the
                                // listed fragments in the matching view, or both fragments in any
                                // view; otherwise it is STRING. For example, groupfilters_x in
                                // tblu_worksheet_filters is XML, but the same name in
                                // tblu_action_details is STRING.
                                if (col.Column_Name.Contains("groupfilters") && ve.ViewName == "tblu_worksheet_filters")
                                    col.DataType = "XML";
                                else if (col.Column_Name.Contains("source_exclude_sheetname") && ve.ViewName == "tblu_action_details")
                                    col.DataType = "XML";
                                else if (col.Column_Name.Contains("column_name") && ve.ViewName == "tblu_dashboard_details")
                                    col.DataType = "XML";
                                else if (col.Column_Name.Contains("source_exclude_sheetname") && col.Column_Name.Contains("column_name"))
                                    col.DataType = "XML";
                                else
                                    col.DataType = "STRING";
                            }
                            else
                            {
                                // Other BI types treat a column whose name contains _json as JSON,
                                // so totals_json is compared as JSON.
                                if (col.Column_Name.Contains("_json"))
                                {
                                    col.DataType = "JSON";
                                }
                                else
                                    col.DataType = "STRING";
                            }
                            // Join columns come from the setting's Is_Joined flag.
                            col.Is_Mapped = run_settings.Is_Mapped;
                            col.Is_Join = run_settings.Is_Joined;
                            mappingCols.Add(col);
                        }
                    }
                }
                Queries DiffQueryModel = new Queries();
                // Benchmark rows are the test case's rows stored with testcase_run_id 0, and
                // result rows are those of the run; Tableau views key the test case as tc_id. For
                // Id 12 and tc_run_id 40 on Tableau view v this gives (select * from v where
                // tc_id =12 and testcase_run_id =0) and (select * from v where  testcase_run_id
                // =40).
                if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    ve.Benchmark_Query = "(select * from " + ve.ViewName + " where  tc_id =" + runModel.Id + " and testcase_run_id =0)";
                    ve.Result_Query = "(select * from " + ve.ViewName + " where  testcase_run_id =" + runModel.tc_run_id + ")";
                }
                else
                {
                    ve.Benchmark_Query = "(select * from " + ve.ViewName + " where  testcase_id =" + runModel.Id + " and testcase_run_id =0)";
                    ve.Result_Query = "(select * from " + ve.ViewName + " where  testcase_run_id =" + runModel.tc_run_id + ")";
                }
                // Diff queries are built only for Oracle and PostgreSQL work schemas. For any
                // other type, DiffQueryModel stays the empty Queries created above and the view's
                // three diff queries keep their earlier values. The fragments repeat the same
                // filters under aliases A and B, and both sides use one mapping.
                if (CurrentWorkschema.DBType_Connection == SupportedDBType_Connection.Oracle)
                {
                    if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                        DiffQueryModel = GenerateOracleQueries("from " + ve.ViewName + " A where  tc_id =" + runModel.Id + " and testcase_run_id =0)",
                            "from " + ve.ViewName + " B where  testcase_run_id =" + runModel.tc_run_id + ")",
                            mappingCols, mappingCols, false);
                    else
                        DiffQueryModel = GenerateOracleQueries("from " + ve.ViewName + " A where  testcase_id =" + runModel.Id + " and testcase_run_id =0)",
                            "from " + ve.ViewName + " B where  testcase_run_id =" + runModel.tc_run_id + ")",
                            mappingCols, mappingCols, false);

                    ve.Only_In_Src_Query = DiffQueryModel.OnlyAQuery;
                    ve.Only_In_Target_Query = DiffQueryModel.OnlyBQuery;
                    ve.Data_Diff_Query = DiffQueryModel.DifferenceQuery;
                }
                else if (CurrentWorkschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
                {
                    if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                        DiffQueryModel = GeneratePostgresQueries("from " + ve.ViewName + " A where  tc_id =" + runModel.Id + " and testcase_run_id =0)"
                        , "from " + ve.ViewName + " B where  testcase_run_id =" + runModel.tc_run_id + ")", mappingCols, mappingCols);
                    else
                        DiffQueryModel = GeneratePostgresQueries("from " + ve.ViewName + " A where  testcase_id =" + runModel.Id + " and testcase_run_id =0)"
                        , "from " + ve.ViewName + " B where  testcase_run_id =" + runModel.tc_run_id + ")", mappingCols, mappingCols);

                    ve.Only_In_Src_Query = DiffQueryModel.OnlyAQuery;
                    ve.Only_In_Target_Query = DiffQueryModel.OnlyBQuery;
                    ve.Data_Diff_Query = DiffQueryModel.DifferenceQuery;
                }
                DataTable Result_Datatable = new DataTable();
                Result_Datatable.TableName = "Differences";
                // The difference query runs on a worker thread with the first connection's
                // database connection string and properties, leaving the UI thread free.
                await Task.Run(() =>
                {
                    Result_Datatable = BIQueryBuilder.GetCompareData(this.BIConnectionOne.Database_Connection.ConnectionString, DiffQueryModel.DifferenceQuery, this.BIConnectionOne.Database_Connection.ConnectionProperties);
                });
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a caller awaiting this task sees it
                // finish normally.
                Logger4Net.WriteException(ex);
            }
        }

        public async Task LoadRunHistoryDetails(object param)
        {
            Action viewSync = null;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading run history ...");
                // A null or non-EnvRunHistory parameter hides the indicator and returns at once.
                if (param == null || !(param is EnvRunHistory))
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }

                Logger4Net.Write(LogLevel.Info, $"Loading run history chart details for selected run.");
                EnvRunHistory runModel = (EnvRunHistory)param;
                // Works only for a saved run and not while another load is flagged, the same guard
                // OnRunHistorySelectionChanged uses.
                if (runModel != null && runModel.Id > 0 && Is_BusyModel.IsStillLoadingData == false)
                {
                    ApplicationDispatcher.Instance.Dispatch(viewSync = () =>
                    {
                    });
                    // The run's catalog is loaded before its rules are bound.
                    LoadRunHistoryCatalog(runModel);
                    BindRules_runHistory();
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
