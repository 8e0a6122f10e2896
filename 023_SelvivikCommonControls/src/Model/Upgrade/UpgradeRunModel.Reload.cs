/*
 * Rebuilds a stored upgrade test-case run from the database, rolls up its final status, and
 * releases its two run models. LoadRunTestCases_RELOAD calls a stored procedure and reads each
 * result row in turn. From the row it fills one compare model, one pre-upgrade run model and one
 * post-upgrade run model, plus the run's status, difference counts, difference data and queries.
 * Finalize_RunStatus runs later on a loaded or finished run and merges the run's own status with
 * its Children's statuses and the Settings flags into Status and Message. Dispose disposes the pre
 * and post run models that the loader attached.
 */
using Selvivik.Entities;
using Selvivik.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Selvivik.ArchitectedInterfaces;
using System.IO;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        #region Methods

        /// <summary>
        /// Returns a new run object and never returns null: bad input, an empty result or an
        /// exception yields a partly or wholly default object. Each row overwrites the same
        /// reRunData fields, so with several rows the last row's values win, except fields whose
        /// column is empty in that row.
        /// </summary>
        public static UpgradeRunModel LoadRunTestCases_RELOAD(BIModel model, UpgradeRunModel runHistory)
        {
            UpgradeRunModel reRunData = new UpgradeRunModel();
            try
            {
                // Runs before any int.Parse or date conversion below, which read the current
                // culture.
                ConfigurationHelper.SetCultureSettings();
                // A missing model, runHistory, repository or user name is logged at Info and
                // returns the empty object without touching the database.
                if (model == null || runHistory == null || model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Info, "Input parameters can not be null or empty - LoadRunTestCases");
                    return reRunData;
                }

                // Registers the repository and then looks it up by its Display_name; both calls
                // must agree on that key or the lookup fails.
                DBManager.AddDatabase(model.Repository);
                Database db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand procCommand = DB.CreateProcedure(db, "GET_T_UPGRADE_RUN_TESTCASE"))
                {
                    // runHistory.Test_Plan must be non-null; otherwise the NullReferenceException
                    // reaches the outer catch and the empty object is returned.
                    procCommand.SetParameter("V_TC_RUN_ID", runHistory.Id);
                    procCommand.SetParameter("V_TP_ID", runHistory.Test_Plan.Id);
                    // Only the first table of the cached result set is read.
                    DataTable table = DB.CreateCachedDataSet(procCommand, "Result").Tables[0];

                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            // int.Parse throws on an empty or DBNull TC_RUN_ID; the outer catch
                            // then returns reRunData as filled so far.
                            reRunData.Id = int.Parse(row["TC_RUN_ID"].ToString());

                            // Both connection lookups parse their ids with int.Parse, so an empty
                            // CONN_ONE_ID or CONN_TWO_ID aborts the whole load rather than this
                            // field alone.
                            UpgradeCompareModel compareModel = new UpgradeCompareModel()
                            {
                                TestCaseId = int.Parse(row["TC_ID"].ToString()),
                                ReportPath = row["REPORT_PATH"].ToString(),
                                Dashboard = row["DASHBOARD"].ToString(),
                                Page = row["PAGE"].ToString(),
                                ConnectionOneModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_ONE_ID"].ToString())),
                                ConnectionTwoModel = TreeModelData.Instance.GetBIConnection(int.Parse(row["CONN_TWO_ID"].ToString())),
                            };

                            // DBNull.ToString() gives an empty string and a byte array gives its
                            // type name, so the check skips null columns and the cast below sees
                            // only binary values.
                            object V_Byte = row["RUN_SETTINGS"];
                            if (!string.IsNullOrEmpty(V_Byte.ToString()))
                            {
                                // Run settings are decoded as UTF-16 (Encoding.Unicode), unlike
                                // the query columns further down, which are decoded as UTF-8.
                                compareModel.RunSettings_Xml = System.Text.Encoding.Unicode.GetString((byte[])V_Byte);
                            }

                            object V_Byte_para = row["PARAMETER"];
                            if (!string.IsNullOrEmpty(V_Byte_para.ToString()))
                            {
                                compareModel.Parameters = System.Text.Encoding.Unicode.GetString((byte[])V_Byte_para);
                            }
                            try
                            {
                                // Enum.Parse accepts both names and numbers. An empty or unknown
                                // value falls back to BIModelType.UnKnown and does not abort the
                                // row.
                                compareModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                // Leaves the row loadable with ModelType set to UnKnown; pre and
                                // post run models copy this value below.
                                compareModel.ModelType = BIModelType.UnKnown;
                            }

                            reRunData.Model = compareModel;
                            // SelectedFormat is set on compareModel here. The pre-run block below reads
                            // it through compareModel when deciding whether to build run settings.
                            reRunData.Model.SelectedFormat = row["FORMAT"].ToString();

                            // Only the compared-row count is restored; dtDifferences is set to
                            // null, so no differences table survives the reload.
                            CompareResults results = new CompareResults
                            {
                                ComparedRows = int.Parse(row["COMPARE_ROWS_COUNT"].ToString())
                            };
                            // An empty COMPARE_ROWS_COUNT throws in int.Parse above and aborts the
                            // load through the outer catch.
                            reRunData.ComparedResults = results;
                            reRunData.ComparedResults.dtDifferences = null;

                            // The integer is cast straight to EStatus, so a value with no defined
                            // member is still stored without error.
                            RunModel preRunModel = new RunModel
                            {
                                Status = (EStatus)int.Parse(row["PRE_STATUS"].ToString()),
                                Error = row["PRE_ERROR"].ToString()
                            };
                            // Pre, post and compare models hold the same connection instances, not
                            // copies, so a change through one is seen by all three.
                            preRunModel.ConnectionOneModel = compareModel.ConnectionOneModel;
                            preRunModel.ConnectionTwoModel = compareModel.ConnectionTwoModel;
                            object preStartTime = row["PRE_START_TIME"];
                            // A DBNull time leaves StartTime at its default; otherwise the value
                            // goes through ParseRequestDate before it is stored.
                            if (preStartTime != DBNull.Value)
                            {
                                preRunModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(preStartTime));
                            }
                            object preEndTime = row["PRE_END_TIME"];
                            if (preEndTime != DBNull.Value)
                            {
                                preRunModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(preEndTime));
                            }
                            // Run settings are built only when pre-run result bytes exist and the
                            // format is DATA, compared case-insensitively via ToUpper. With FORMAT
                            // "data" and non-null PRE_RESULT_DATA, CreateRunSettings runs; with
                            // FORMAT "Report" it does not.
                            object preResultData = row["PRE_RESULT_DATA"];
                            if (preResultData != DBNull.Value)
                            {
                                preRunModel.Data = (byte[])preResultData;
                                if (compareModel.SelectedFormat.ToUpper().Equals("DATA"))
                                {
                                    compareModel.CreateRunSettings();
                                }
                            }

                            preRunModel.ModelType = compareModel.ModelType;

                            reRunData.PreRunModel = preRunModel;

                            // Mirrors the pre-run block, but POST_RESULT_DATA never triggers
                            // CreateRunSettings.
                            RunModel postRunModel = new RunModel()
                            {
                                Status = (EStatus)int.Parse(row["POST_STATUS"].ToString()),
                                Error = row["POST_ERROR"].ToString()
                            };

                            postRunModel.ConnectionOneModel = compareModel.ConnectionOneModel;
                            postRunModel.ConnectionTwoModel = compareModel.ConnectionTwoModel;
                            object postStartTime = row["POST_START_TIME"];
                            if (postStartTime != DBNull.Value)
                            {
                                postRunModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(postStartTime));
                            }
                            object postEndTime = row["POST_END_TIME"];
                            if (postEndTime != DBNull.Value)
                            {
                                postRunModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(postEndTime));
                            }
                            object postResultData = row["POST_RESULT_DATA"];
                            if (postResultData != DBNull.Value)
                            {
                                postRunModel.Data = (byte[])postResultData;
                            }

                            postRunModel.ModelType = compareModel.ModelType;
                            reRunData.PostRunModel = postRunModel;
                            // Binary difference data sets Warning and keeps the decoded text. A
                            // DBNull column gives Pass with an empty DifferencesData only when
                            // both run models passed, and Error otherwise. For example, PRE_STATUS
                            // and POST_STATUS both mapping to Pass with null DIFFERENCES_DATA
                            // yields Pass.
                            object differences = row["DIFFERENCES_DATA"];
                            if (differences != DBNull.Value)
                            {
                                if (differences is byte[])
                                {
                                    string differencesData = System.Text.Encoding.Unicode.GetString((byte[])differences);
                                    reRunData.DifferencesData = differencesData;
                                    reRunData.Status = EStatus.Warning;
                                }
                                else if (string.IsNullOrEmpty(differences.ToString()))
                                {
                                    reRunData.DifferencesData = differences.ToString();
                                    reRunData.Status = EStatus.Pass;
                                }
                            }
                            else if (reRunData.PreRunModel.Status == EStatus.Pass && reRunData.PostRunModel.Status == EStatus.Pass)
                            {
                                // differences is DBNull here, so ToString() stores an empty
                                // string.
                                reRunData.DifferencesData = differences.ToString();
                                reRunData.Status = EStatus.Pass;
                            }
                            else
                            {
                                reRunData.Status = EStatus.Error;
                            }
                            // Both run models get the row's FORMAT string unchanged, with no case
                            // normalisation.
                            reRunData.PreRunModel.Format = row["FORMAT"].ToString();
                            reRunData.PostRunModel.Format = row["FORMAT"].ToString();

                            // A provisional value from the difference text; the DIFFERENCES column
                            // below replaces it unless something in that block throws first.
                            if (string.IsNullOrEmpty(reRunData.DifferencesData))
                            {
                                reRunData.Differences = EStatus.No_Differences;
                            }
                            else
                            {
                                reRunData.Differences = EStatus.Differences_Found;
                            }

                            try
                            {
                                // A parseable RUNSTATUS replaces the status derived above, so the
                                // DIFFERENCES_DATA logic decides Status only when this column is
                                // empty or non-numeric. For example, RUNSTATUS "3" stores
                                // (EStatus)3, and an empty value logs a FormatException and keeps
                                // the derived status.
                                reRunData.Status = (EStatus)int.Parse(row["RUNSTATUS"].ToString());
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }

                            try
                            {
                                // File names are set only for non-DATA formats. If SetFileNames
                                // throws, the DIFFERENCES read below is skipped and Differences
                                // keeps its provisional value.
                                if (reRunData.Model.SelectedFormat.ToUpper() != "DATA")
                                {
                                    reRunData.SetFileNames();
                                }
                                if (string.IsNullOrEmpty(row["DIFFERENCES"].ToString()))
                                {
                                    reRunData.Differences = EStatus.No_Differences;
                                }
                                else
                                {
                                    reRunData.Differences = (EStatus)int.Parse(row["DIFFERENCES"].ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            // Each status and count below is parsed in its own silent try. A
                            // missing column, DBNull or non-numeric text leaves that property at
                            // its current value: the default for the first row, or an earlier
                            // row's value after that.
                            try
                            {
                                reRunData.ONLY_IN_SRC_STATUS = (EStatus)int.Parse(row["ONLY_IN_SRC_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.ONLY_IN_TGT_STATUS = (EStatus)int.Parse(row["ONLY_IN_TGT_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.KEY_DATA_DIFF_STATUS = (EStatus)int.Parse(row["DATA_DIFF_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.MATCHED_VAL_STATUS = (EStatus)int.Parse(row["MATCHED_DATA_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.DUPLICATE_SOURCE_STATUS = (EStatus)int.Parse(row["DUPLICATE_SOURCE_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.DUPLICATE_TARGET_STATUS = (EStatus)int.Parse(row["DUPLICATE_TARGET_STATUS"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.ONLY_IN_SRC_Count = int.Parse(row["ONLY_IN_SRC_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.ONLY_IN_TGT_Count = int.Parse(row["ONLY_IN_TGT_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.KEY_DATA_DIFF_Count = int.Parse(row["DATA_DIFF_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.MATCHED_VAL_Count = int.Parse(row["MATCHED_DATA_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.DUPLICATE_SOURCE_CNT = int.Parse(row["DUPLICATE_SOURCE_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                reRunData.DUPLICATE_TARGET_CNT = int.Parse(row["DUPLICATE_TARGET_CNT"].ToString());
                            }
                            catch
                            {
                            }

                            // These reads sit outside any inner try, so a missing column here
                            // throws to the outer catch. Empty or DBNull values leave the property
                            // unchanged.
                            string only_in_src_data = row["ONLY_IN_SRC_DATA"].ToString();
                            if (!string.IsNullOrEmpty(only_in_src_data))
                            {
                                reRunData.ONLY_IN_SRC_Data = only_in_src_data;
                            }

                            string only_in_tgt_data = row["ONLY_IN_TGT_DATA"].ToString();
                            if (!string.IsNullOrEmpty(only_in_tgt_data))
                            {
                                reRunData.ONLY_IN_TGT_Data = only_in_tgt_data;
                            }

                            string matched_data = row["MATCHED_DATA"].ToString();
                            if (!string.IsNullOrEmpty(matched_data))
                            {
                                reRunData.MATCHED_VAL_Data = matched_data;
                            }

                            string data_diff_data = row["DATA_DIFF_DATA"].ToString();
                            if (!string.IsNullOrEmpty(data_diff_data))
                            {
                                reRunData.KEY_DATA_DIFF_Data = data_diff_data;
                            }

                            string Dup_data = row["DUPLICATE_SOURCE_DATA"].ToString();
                            if (!string.IsNullOrEmpty(Dup_data))
                            {
                                reRunData.DUPLICATE_SOURCE_DATA = Dup_data;
                            }

                            string Dup_Tgt_data = row["DUPLICATE_TARGET_DATA"].ToString();
                            if (!string.IsNullOrEmpty(Dup_Tgt_data))
                            {
                                reRunData.DUPLICATE_TARGET_DATA = Dup_Tgt_data;
                            }

                            // The query columns are checked by their string form and then cast to
                            // byte[], so they must be binary when non-null. Their bytes are
                            // decoded as UTF-8.
                            if (!string.IsNullOrEmpty(row["ONLY_IN_SRC_QUERY"].ToString()))
                            {
                                reRunData.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_IN_SRC_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["ONLY_IN_TARGET_QUERY"].ToString()))
                            {
                                reRunData.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])row["ONLY_IN_TARGET_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DATA_DIFF_QUERY"].ToString()))
                            {
                                reRunData.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])row["DATA_DIFF_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["MATCHED_DATA_QUERY"].ToString()))
                            {
                                reRunData.Matched_Data_Query = System.Text.Encoding.UTF8.GetString((byte[])row["MATCHED_DATA_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DUPLICATE_SOURCE_QUERY"].ToString()))
                            {
                                reRunData.DuplicateQuerySource = System.Text.Encoding.UTF8.GetString((byte[])row["DUPLICATE_SOURCE_QUERY"]);
                            }

                            if (!string.IsNullOrEmpty(row["DUPLICATE_TARGET_QUERY"].ToString()))
                            {
                                reRunData.DuplicateQueryTarget = System.Text.Encoding.UTF8.GetString((byte[])row["DUPLICATE_TARGET_QUERY"]);
                            }

                            // Table names are plain string columns and need no decoding.
                            if (!string.IsNullOrEmpty(row["SOURCE_TABLE_NAME"].ToString()))
                            {
                                reRunData.Source_Table_Name = row["SOURCE_TABLE_NAME"].ToString();
                            }

                            if (!string.IsNullOrEmpty(row["TARGET_TABLE_NAME"].ToString()))
                            {
                                reRunData.Target_Table_Name = row["TARGET_TABLE_NAME"].ToString();
                            }

                            // The Columns.Contains checks let a result set without the markup,
                            // filter or parameter columns still load. An error in any of these
                            // steps skips the remaining ones for this row, but the load goes on.
                            try
                            {
                                // Markup and filter bytes are stored as read, with no decoding.
                                if (row.Table.Columns.Contains("PRE_MARKUPS_DATA") && row["PRE_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    reRunData.PreRunModel.MarksData = (byte[])row["PRE_MARKUPS_DATA"];
                                }
                                if (row.Table.Columns.Contains("POST_MARKUPS_DATA") && row["POST_MARKUPS_DATA"] != DBNull.Value)
                                {
                                    reRunData.PostRunModel.MarksData = (byte[])row["POST_MARKUPS_DATA"];
                                }
                                if (row.Table.Columns.Contains("PRE_FILTERS_DATA") && row["PRE_FILTERS_DATA"] != DBNull.Value)
                                {
                                    reRunData.PreRunModel.FiltersData = (byte[])row["PRE_FILTERS_DATA"];
                                }
                                if (row.Table.Columns.Contains("POST_FILTERS_DATA") && row["POST_FILTERS_DATA"] != DBNull.Value)
                                {
                                    reRunData.PostRunModel.FiltersData = (byte[])row["POST_FILTERS_DATA"];
                                }
                                if (row.Table.Columns.Contains("PRE_PARAMS_DATA") && row["PRE_PARAMS_DATA"] != DBNull.Value)
                                {
                                    object preParams = row["PRE_PARAMS_DATA"];
                                    if (preParams != DBNull.Value)
                                    {
                                        // Parameters are UTF-16 XML deserialized into a
                                        // TableauParameter list. If deserialization fails, the
                                        // error is logged and an empty list, not null, is stored.
                                        string paramXml = System.Text.Encoding.Unicode.GetString((byte[])preParams);
                                        List<TableauParameter> paramDeserialized = new List<TableauParameter>();
                                        try
                                        {
                                            paramDeserialized = Selvivik.Common.Helper.XmlHelper.Deserialize<List<TableauParameter>>(paramXml);
                                        }
                                        catch (Exception ex)
                                        {
                                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                        }
                                        reRunData.PreRunModel.ParametersCollection = paramDeserialized;
                                    }
                                }
                                if (row.Table.Columns.Contains("POST_PARAMS_DATA") && row["POST_PARAMS_DATA"] != DBNull.Value)
                                {
                                    object postParams = row["POST_PARAMS_DATA"];
                                    if (postParams != DBNull.Value)
                                    {
                                        string paramXml = System.Text.Encoding.Unicode.GetString((byte[])postParams);
                                        List<TableauParameter> paramDeserialized = new List<TableauParameter>();
                                        try
                                        {
                                            paramDeserialized = Selvivik.Common.Helper.XmlHelper.Deserialize<List<TableauParameter>>(paramXml);
                                        }
                                        catch (Exception ex)
                                        {
                                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                        }
                                        reRunData.PostRunModel.ParametersCollection = paramDeserialized;
                                    }
                                }
                            }
                            catch (Exception markupEx)
                            {
                                Selvivik.Common.Logging.Logger4Net.WriteException(markupEx);
                            }
                        }
                    }
                    // Reached only when no exception escapes the row loop; the using block still
                    // disposes the command either way.
                    DB.Close(procCommand);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return reRunData;
        }

        /// <summary>
        /// Copies the stream from its current position to its end into a new array. The input
        /// stream is neither rewound nor disposed here; that stays with the caller.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Get or Set User Name of Test Run
        /// </summary>
        public string RunUser
        {
            // Never returns null: a null backing value is replaced with string.Empty and stored
            // before it is returned.
            get
            {
                if (string.IsNullOrEmpty(_runUser))
                {
                    _runUser = string.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                // Raises change notification on every set, even when the value is the same.
                OnPropertyChanged(() => RunUser);
            }
        }

        /// <summary>
        /// Relies on Model, Settings and Children being non-null. Only Snowflake runs in Data
        /// format take part in the child roll-up; every other run goes to the else branch, which
        /// sets Status to Pass whenever it is entered.
        /// </summary>
        public void Finalize_RunStatus()
        {
            if (Model.ModelType == BIModelType.Snowflake && Model.SelectedFormat.Equals("Data", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Children.Count > 0)
                {
                    var status = EStatus.Pass;
                    if (Children.Count > 0)
                    {
                        // The run's own status is counted alongside its children's. For example,
                        // own Pass with children Pass, Fail and Warning gives 4 entries, 2 passes,
                        // 0 errors and 1 failure, so the result is Fail. Any Error wins over Fail,
                        // and Fail wins over Warning.
                        List<EStatus> statuses = new List<EStatus>();
                        statuses.Add(Status);
                        statuses.AddRange(Children.Select(s => s.Status).ToList());
                        var pass = statuses.Where(s => s == EStatus.Pass).Count();
                        var error = statuses.Where(s => s == EStatus.Error).Count();
                        var failed = statuses.Where(s => s == EStatus.Fail).Count();
                        var warning = statuses.Where(s => s == EStatus.Warning).Count();
                        // When every entry is Pass the result is Pass. If the entries are neither
                        // all Pass nor contain any Error, Fail or Warning, the local default keeps
                        // the result at Pass too.
                        if (statuses.Count == pass)
                        {
                            Status = EStatus.Pass;
                        }
                        else
                        {
                            if (error == 0 && failed > 0)
                            {
                                status = EStatus.Fail;
                            }
                            else if (error > 0)
                            {
                                status = EStatus.Error;
                            }
                            else if (error == 0 && failed == 0 && warning > 0)
                            {
                                status = EStatus.Warning;
                            }
                            Status = status;
                        }
                    }
                }

                // In this branch only Message changes; Status keeps the rolled-up value, so a Fail
                // stays Fail with the "Passed with Data Differences" text.
                if (Settings.IgnoreDataDifferences && Status != EStatus.Error)
                {
                    if (Status == EStatus.Fail)
                    {
                        Message = "Passed with Data Differences";
                    }
                    else if (Differences != EStatus.No_Differences)
                    {
                        Message = "Ignored Data Differences";
                    }
                }

                // Filter comparison runs only for Snowflake Data runs that did not end in Error,
                // and only after the roll-up and message steps above.
                if (Settings.CompareFilters && Status != EStatus.Error)
                {
                    Compare_Filters();
                    return;
                }
            }
            else if (Settings.IgnoreDataDifferences && Status != EStatus.Error)
            {
                if (Status == EStatus.Fail)
                {
                    Message = "Passed with Data Differences";
                }
                else if (Differences != EStatus.No_Differences && Differences != 0)
                {
                    Message = "Ignored Data Differences";
                }
                Status = EStatus.Pass;
            }
        }

        /// <summary>
        /// Releases unmanaged resources
        /// </summary>
        public void Dispose()
        {
            Logger4Net.Write(LogLevel.Info, "Method Entry: " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                // If PreRunModel is null or its Dispose throws, PostRunModel is not disposed; the
                // exception is logged and Dispose still finishes.
                PreRunModel.Dispose();
                PostRunModel.Dispose();
                GC.SuppressFinalize(PreRunModel);
                GC.SuppressFinalize(PostRunModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Forces a full garbage collection on every Dispose call, so its cost grows with the
            // size of the managed heap.
            GC.Collect();
            GC.SuppressFinalize(this);
            Logger4Net.Write(LogLevel.Info, "Method Exit: " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
        #endregion
    }
}
