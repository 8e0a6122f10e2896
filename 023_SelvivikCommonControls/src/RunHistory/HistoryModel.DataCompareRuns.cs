/*
 * Reads the test case runs of one data compare plan run from the repository database and builds
 * the run collection that the history view shows. LoadDataCompareRunTestCases checks its inputs,
 * registers the repository with DBManager and calls the GET_T_DC_RUN procedure. Each result row
 * becomes a DataCompareRunModel, which holds statuses, counts, timings and result data, plus a
 * DataCompareModel that holds the test case's source and target settings. Connections are looked
 * up through the shared TreeModelData instance. Optional ETL run details stored as JSON are
 * deserialized only after HasOnlyEtlTypeNames and IsEtlType accept every "$type" name in them. The
 * sorted collection is then stored on the run history and passed on to LoadDCTPRunTestCasesData.
 */
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data;
using System.Linq;
using System;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model;
using Selvivik.Controls.Browser;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities.EtlEntities;
using Selvivik.Entities;

namespace Selvivik.CommonControls.RunHistory
{
    /// <summary>
    /// The test case runs of one data compare plan run, read from the repository procedures the data compare plan reads them with.
    /// </summary>
    public partial class HistoryModel
    {
        /// <summary>
        /// Fills runHistory.Collection with one entry per row that GET_T_DC_RUN returns for
        /// runHistory.Id and runHistory.TP_Id, then hands that collection to
        /// LoadDCTPRunTestCasesData. Every exception is logged and not rethrown. If a row fails on
        /// a required column, the outer catch ends the whole load and runHistory.Collection is left
        /// as it was.
        /// </summary>
        public void LoadDataCompareRunTestCases(BIModel model, DataCompareHistoryModel runHistory)
        {
            try
            {
                // Runs before any parsing below, because int.Parse and Convert.ToDateTime use the
                // current thread culture.
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // A repository without a user name counts as invalid as well. In that case only a
                // warning is logged and runHistory is not changed.
                if (model == null || runHistory == null || model.Repository == null || string.IsNullOrEmpty(model.Repository.UserName))
                {
                    Logger4Net.Write(LogLevel.Warn, "Input parameters can not be null or empty - LoadRunTestCases");
                }
                else
                {
                    DataCompareRunModelCollection collection = new DataCompareRunModelCollection();

                    DataCompareRunModel Model = null;
                    // The repository is registered first so that the lookup on the next line,
                    // keyed by Display_name, can find it.
                    Selvivik.Data.DBManager.AddDatabase(model.Repository);
                    Database database = Selvivik.Data.DBManager.Databases[model.Repository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_DC_RUN"))
                    {
                        cmd.SetParameter("V_TP_RUN_ID", runHistory.Id);
                        cmd.SetParameter("V_TP_ID", runHistory.TP_Id);

                        // Only the first table of the cached data set named "Result" is read. A
                        // procedure that returns no rows gives an empty collection, which still
                        // goes on to LoadDCTPRunTestCasesData.
                        DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                        if (dt != null)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {

                                Model = new DataCompareRunModel();
                                // This parse is not guarded. A DBNull value becomes "" through
                                // ToString, int.Parse throws FormatException, and the outer catch
                                // aborts the load for all rows, including those already read.
                                Model.Id = int.Parse(dr["TC_RUN_ID"].ToString());
                                Model.TestplanRunId = runHistory.Id;
                                Model.TestCaseId = int.Parse(dr["TC_ID"].ToString());
                                // Replaces the value taken from runHistory two lines above with
                                // the row's own TP_RUN_ID.
                                Model.TestplanRunId = int.Parse(dr["TP_RUN_ID"].ToString());

                                // The cast from int to EStatus always succeeds, even for a number
                                // that names no enum member. Only an empty or non-numeric value
                                // throws here.
                                Model.RunStatus = (EStatus)int.Parse(dr["RUN_STATUS"].ToString());
                                Model.RunUser = runHistory.RunUser;
                                // Each optional status has its own empty catch. A missing column
                                // (the DataRow indexer throws) or a DBNull value ("" fails
                                // int.Parse) leaves that status at its default, and the row is
                                // still added.
                                try
                                {
                                    Model.ONLY_IN_SRC_STATUS = (EStatus)int.Parse(dr["ONLY_IN_SRC_STATUS"].ToString());
                                }
                                catch { }
                                try
                                {
                                    Model.ONLY_IN_TGT_STATUS = (EStatus)int.Parse(dr["ONLY_IN_TGT_STATUS"].ToString());
                                }
                                catch { }
                                try
                                {
                                    Model.KEY_DATA_DIFF_STATUS = (EStatus)int.Parse(dr["DATA_DIFF_STATUS"].ToString());
                                }
                                catch { }
                                try
                                {
                                    Model.MATCHED_VAL_STATUS = (EStatus)int.Parse(dr["MATCHED_DATA_STATUS"].ToString());
                                }
                                catch { }
                                try
                                {
                                    Model.DUPLICATE_SOURCE_STATUS = (EStatus)int.Parse(dr["DUPLICATE_SOURCE_STATUS"].ToString());
                                }
                                catch { }
                                try
                                {
                                    Model.DUPLICATE_TARGET_STATUS = (EStatus)int.Parse(dr["DUPLICATE_TARGET_STATUS"].ToString());
                                }
                                catch { }

                                // The counts follow the same rule as the statuses. For example, a
                                // DBNull in ONLY_IN_SRC_CNT leaves ONLY_IN_SRC_Count unset without
                                // affecting the other counts.
                                try
                                {
                                    Model.ONLY_IN_SRC_Count = int.Parse(dr["ONLY_IN_SRC_CNT"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    Model.ONLY_IN_TGT_Count = int.Parse(dr["ONLY_IN_TGT_CNT"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    Model.KEY_DATA_DIFF_Count = (int.Parse(dr["DATA_DIFF_CNT"].ToString()));
                                }
                                catch
                                {
                                }
                                try
                                {
                                    Model.MATCHED_VAL_Count = int.Parse(dr["MATCHED_DATA_CNT"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    Model.DUPLICATE_SOURCE_CNT = int.Parse(dr["DUPLICATE_SOURCE_CNT"].ToString());
                                }
                                catch
                                {
                                }
                                try
                                {
                                    Model.DUPLICATE_TARGET_CNT = int.Parse(dr["DUPLICATE_TARGET_CNT"].ToString());
                                }
                                catch
                                {
                                }
                                // The run start and end are converted with Convert.ToDateTime
                                // before parsing. The phase times further down are passed to
                                // ParseRequestDate as strings.
                                object value = dr["RUN_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                                }
                                value = dr["RUN_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(value));
                                    // The duration is in seconds and is computed only once the end
                                    // time is known and both parsed values are non-null. For
                                    // example, a start of 10:00:00 and an end of 10:02:30 give
                                    // 150.
                                    if (Model.StartTime != null && Model.EndTime != null)
                                        Model.RunDuration = (Model.EndTime.Value - Model.StartTime.Value).TotalSeconds;
                                }
                                // Each phase below, namely source extract, target extract, source
                                // load, target load and compare, repeats the same pattern. The
                                // start is set if present, and the duration in seconds is set only
                                // when both start and end parse to values.
                                value = dr["SRC_EXT_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Source_Extract_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                }
                                value = dr["SRC_EXT_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Source_extract_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                    if (Model.Source_Extract_startTime != null && Model.Source_extract_EndTime != null)
                                        Model.Source_extract_Duration = (Model.Source_extract_EndTime.Value - Model.Source_Extract_startTime.Value).TotalSeconds;
                                }

                                value = dr["TGT_EXT_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Target_Extract_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                }
                                value = dr["TGT_EXT_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Target_extract_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                    if (Model.Target_extract_EndTime != null && Model.Target_Extract_startTime != null)
                                        Model.Target_extract_Duration = (Model.Target_extract_EndTime.Value - Model.Target_Extract_startTime.Value).TotalSeconds;
                                }

                                value = dr["SRC_LOAD_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Source_Load_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                }
                                value = dr["SRC_LOAD_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Source_Load_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                    if (Model.Source_Load_startTime != null && Model.Source_Load_EndTime != null)
                                        Model.Source_Load_Duration = (Model.Source_Load_EndTime.Value - Model.Source_Load_startTime.Value).TotalSeconds;
                                }

                                value = dr["TGT_LOAD_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Target_Load_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                }
                                value = dr["TGT_LOAD_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.Target_Load_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                    if (Model.Target_Load_EndTime != null && Model.Target_Load_startTime != null)
                                        Model.Target_Load_Duration = (Model.Target_Load_EndTime.Value - Model.Target_Load_startTime.Value).TotalSeconds;
                                }

                                value = dr["COMPARE_START_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.DataCompare_startTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                }
                                value = dr["COMPARE_END_TIME"];
                                if (value != DBNull.Value)
                                {
                                    Model.DataCompare_EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToString(value));
                                    if (Model.DataCompare_EndTime != null && Model.DataCompare_startTime != null)
                                        Model.DataCompare_Duration = (Model.DataCompare_EndTime.Value - Model.DataCompare_startTime.Value).TotalSeconds;
                                }

                                // DBNull turns into "" through ToString. Null or empty result data
                                // therefore leaves the matching Data property at whatever value
                                // the model already holds.
                                string onlSrcStr = dr["ONLY_IN_SRC_DATA"].ToString();
                                if (!string.IsNullOrEmpty(onlSrcStr))
                                {
                                    Model.ONLY_IN_SRC_Data = onlSrcStr;
                                }
                                string onlTarStr = dr["ONLY_IN_TGT_DATA"].ToString();
                                if (!string.IsNullOrEmpty(onlTarStr))
                                {
                                    Model.ONLY_IN_TGT_Data = onlTarStr;
                                }

                                string matchedDataString = dr["MATCHED_DATA"].ToString();
                                if (!string.IsNullOrEmpty(matchedDataString))
                                {
                                    Model.MATCHED_VAL_Data = matchedDataString;
                                }

                                string dataDiffDataString = dr["DATA_DIFF_DATA"].ToString();
                                if (!string.IsNullOrEmpty(dataDiffDataString))
                                {
                                    Model.KEY_DATA_DIFF_Data = dataDiffDataString;
                                }
                                string srcDupData = dr["DUPLICATE_SOURCE_DATA"].ToString();
                                if (!string.IsNullOrEmpty(srcDupData))
                                {
                                    Model.DUPLICATE_SOURCE_DATA = srcDupData;
                                }

                                string tgtDupData = dr["DUPLICATE_TARGET_DATA"].ToString();
                                if (!string.IsNullOrEmpty(tgtDupData))
                                {
                                    Model.DUPLICATE_TARGET_DATA = tgtDupData;
                                }

                                // Rebuilds the test case definition from the row for display.
                                // Is_New false marks it as an existing test case.
                                DataCompareModel tempModel = new DataCompareModel();
                                tempModel.TestCaseId = Model.TestCaseId;
                                tempModel.Is_New = false;

                                string source_user = dr["BICONN_ID_ONE_USER"].ToString();
                                // This connection id is parsed outside the try below, so a null
                                // BICONN_ID_ONE aborts the whole load through the outer catch.
                                // Errors raised during the lookup itself are only logged.
                                int conn_one = int.Parse(dr["BICONN_ID_ONE"].ToString());
                                try
                                {
                                    // When the stored connection id resolves, the search looks in
                                    // that connection's user collection. It first wants an entry
                                    // whose ActualUserName matches the stored user and whose
                                    // UserName matches the connection's UserName. If none is
                                    // found, it accepts an entry whose UserName also equals the
                                    // stored user.
                                    BIModel mdl = TreeModelData.Instance.GetBIConnection(conn_one);
                                    if (mdl != null)
                                    {
                                        BIModelCollection target_coll =
                                        Selvivik.Data.TreeModelData.Instance.GetUserCollection(mdl.Mapping);
                                        tempModel.BICONN_ID_ONE = target_coll.Where(u => u.ActualUserName == source_user && u.UserName == mdl.UserName).FirstOrDefault();
                                        if (tempModel.BICONN_ID_ONE == null)
                                        {
                                            tempModel.BICONN_ID_ONE =
                                            target_coll.Where(u => u.ActualUserName == source_user && u.UserName == source_user)
                                                               .FirstOrDefault();
                                        }

                                    }
                                    else
                                    {
                                        // When the id does not resolve, every BI connection is
                                        // scanned in order. The first one whose user collection
                                        // holds the stored user under that connection's UserName
                                        // wins. If none matches, BICONN_ID_ONE stays null.
                                        foreach (var bi_model in Selvivik.Data.TreeModelData.Instance.BIConnections.Children)
                                        {
                                            BIModelCollection target_coll =
                                                           Selvivik.Data.TreeModelData.Instance.GetUserCollection(bi_model.Mapping);

                                            // The Count() > 0 test and the query repeated below
                                            // pick the same first match that Any and
                                            // FirstOrDefault would give.
                                            if (target_coll.Where(u => u.ActualUserName == source_user && u.UserName == bi_model.UserName).Count() > 0)
                                            {
                                                tempModel.BICONN_ID_ONE =
                                            target_coll.Where(u => u.ActualUserName == source_user && u.UserName == bi_model.UserName)
                                                               .FirstOrDefault();
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                // The second connection is resolved with the same two-step search
                                // as the first, this time using BICONN_ID_TWO_USER. A null
                                // BICONN_ID_TWO likewise aborts the whole load.
                                string dest_user = dr["BICONN_ID_TWO_USER"].ToString();
                                int conn_two = int.Parse(dr["BICONN_ID_TWO"].ToString());
                                try
                                {
                                    BIModel mdl = TreeModelData.Instance.GetBIConnection(conn_two);
                                    if (mdl != null)
                                    {
                                        BIModelCollection target_coll =
                                        Selvivik.Data.TreeModelData.Instance.GetUserCollection(mdl.Mapping);
                                        tempModel.BICONN_ID_TWO = target_coll.Where(u => u.ActualUserName == dest_user && u.UserName == mdl.UserName).FirstOrDefault();

                                        if (tempModel.BICONN_ID_TWO == null)
                                        {
                                            tempModel.BICONN_ID_TWO =
                                            target_coll.Where(u => u.ActualUserName == dest_user && u.UserName == dest_user)
                                                               .FirstOrDefault();
                                        }

                                    }
                                    else
                                    {
                                        foreach (var bi_model in Selvivik.Data.TreeModelData.Instance.BIConnections.Children)
                                        {
                                            BIModelCollection target_coll =
                                                           Selvivik.Data.TreeModelData.Instance.GetUserCollection(bi_model.Mapping);

                                            if (target_coll.Where(u => u.ActualUserName == dest_user && u.UserName == bi_model.UserName).Count() > 0)
                                            {
                                                tempModel.BICONN_ID_TWO =
                                            target_coll.Where(u => u.ActualUserName == dest_user && u.UserName == bi_model.UserName)
                                                               .FirstOrDefault();
                                                break;
                                            }
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                int dbconn_two = int.Parse(dr["DBCONN_ID_TWO"].ToString());
                                try
                                {
                                    // The database connection is looked up by the row's id. If it
                                    // exists, it is fetched again by its own Id. An unknown id
                                    // leaves DBCONN_ID_TWO unset, and any exception is logged.
                                    DBModel mdl = TreeModelData.Instance.GetDBConnection(dbconn_two);
                                    if (mdl != null)
                                    {
                                        tempModel.DBCONN_ID_TWO = TreeModelData.Instance.GetDBConnection(mdl.Id);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                }
                                int conn_one_ = int.Parse(dr["DBCONN_ID_ONE"].ToString());
                                tempModel.Source_Name = dr["SOURCE_NAME"].ToString();
                                tempModel.Source_Path = dr["SOURCE_PATH"].ToString();
                                if (!string.IsNullOrEmpty(tempModel.Source_Path))
                                {
                                    // Collapses doubled single quotes, as stored in SQL text, back
                                    // into one. For example, C:\data\it''s becomes C:\data\it's.
                                    tempModel.Source_Path = tempModel.Source_Path.Replace("''", "'");
                                }
                                tempModel.DefaultFormat = dr["FORMAT"].ToString();
                                tempModel.Target_Name = dr["TARGET_NAME"].ToString();
                                tempModel.Target_Path = dr["TARGET_PATH"].ToString();
                                if (!string.IsNullOrEmpty(tempModel.Target_Path))
                                {
                                    tempModel.Target_Path = tempModel.Target_Path.Replace("''", "'");
                                }
                                tempModel.Source_Table_Name = dr["SOURCE_TABLE_NAME"].ToString();
                                tempModel.Target_Table_Name = dr["TARGET_TABLE_NAME"].ToString();

                                try
                                {
                                    // Enum.Parse accepts a member name or a numeric string. An
                                    // empty, unknown or missing value falls back to
                                    // CompareWholeData.
                                    tempModel.Compare_Type = (Selvivik.Entities.DataValidationTypes)Enum.Parse(typeof(Selvivik.Entities.DataValidationTypes), dr["TC_COMPARE_TYPE"].ToString());
                                }
                                catch
                                {
                                    tempModel.Compare_Type = DataValidationTypes.CompareWholeData;
                                }
                                try
                                {
                                    // An unparseable TC_TYPE falls back to RDF. That value matters
                                    // below, because only PowerBI rows are shown expanded.
                                    tempModel.TC_Type = (Selvivik.Entities.DataCompareTypes)Enum.Parse(typeof(Selvivik.Entities.DataCompareTypes), dr["TC_TYPE"].ToString());
                                }
                                catch
                                {
                                    tempModel.TC_Type = DataCompareTypes.RDF;
                                }

                                try
                                {
                                    // An unparseable MODEL_TYPE falls back to Tableau.
                                    tempModel.Model_type = (Selvivik.Entities.BIModelType)Enum.Parse(typeof(Selvivik.Entities.BIModelType), dr["MODEL_TYPE"].ToString());
                                }
                                catch
                                {
                                    tempModel.Model_type = BIModelType.Tableau;
                                }

                                try
                                {
                                    tempModel.DefaultFormat = dr["FORMAT"].ToString();
                                }
                                catch
                                {
                                }

                                try
                                {
                                    // An unparseable DATA_RESULTSET falls back to
                                    // ResultDataType.None.
                                    tempModel.Data_ResultSet = (Selvivik.ArchitectedInterfaces.ResultDataType)Enum.Parse(typeof(Selvivik.ArchitectedInterfaces.ResultDataType), dr["DATA_RESULTSET"].ToString());
                                }
                                catch
                                {
                                    tempModel.Data_ResultSet = Selvivik.ArchitectedInterfaces.ResultDataType.None;
                                }
                                try
                                {
                                    // Any failure in this block, whether invalid JSON, a rejected
                                    // type name or a deserialization error, lands in the catch.
                                    // There ShowChildGrid is set to false and EtlRunModel keeps
                                    // whatever it held.
                                    string etl_details = TypeHelper.ToString(dr["ETL_TESTCASE_RUN_DETAILS"]);
                                    // TypeNameHandling.Objects lets the JSON choose which types
                                    // are created. For that reason every "$type" value is checked
                                    // before deserializing, and the JSON is rejected by throwing
                                    // if any name fails the check.
                                    if (!string.IsNullOrWhiteSpace(etl_details) && !HasOnlyEtlTypeNames(Newtonsoft.Json.Linq.JToken.Parse(etl_details)))
                                    {
                                        throw new Newtonsoft.Json.JsonSerializationException("Unexpected type name in ETL test case run details.");
                                    }
                                    // The deserializer also gets TestCaseTypeBinder as its
                                    // SerializationBinder, so type names are resolved through that
                                    // binder rather than the default one.
                                    ETLTestCaseRunModel etl = Newtonsoft.Json.JsonConvert.DeserializeObject<ETLTestCaseRunModel>(etl_details,
                                        new Newtonsoft.Json.JsonSerializerSettings()
                                        {
                                            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects,
                                            SerializationBinder = new TestCaseTypeBinder()
                                        });
                                    Model.EtlRunModel = etl;
                                    if (etl != null)
                                    {
                                        Model.ShowChildGrid = true;
                                    }
                                }
                                catch
                                {
                                    Model.ShowChildGrid = false;
                                }
                                // Overrides the ShowChildGrid value set by the ETL step. Only
                                // PowerBI test cases end up expanded with the child grid shown,
                                // and every other type is collapsed with the child grid hidden.
                                if (tempModel.TC_Type == DataCompareTypes.PowerBI)
                                {
                                    Model.IsExpanded = true;
                                    Model.ShowChildGrid = true;
                                }
                                else
                                {
                                    Model.IsExpanded = false;
                                    Model.ShowChildGrid = false;
                                }
                                Model.Model = tempModel;
                                collection.Add(Model);
                            }
                        }
                        Selvivik.Common.Data.DB.Close(cmd);
                    }
                    // Sorts the runs by TestCaseId. Distinct then removes runs that are equal
                    // under DataCompareRunModel's own equality. The result is a new collection
                    // assigned to runHistory before the follow-up load, which receives that same
                    // collection.
                    runHistory.Collection = new DataCompareRunModelCollection(collection.OrderBy(r => r.TestCaseId).Distinct());
                    LoadDCTPRunTestCasesData(model, runHistory, runHistory.Collection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns true for a scalar token, because a "$type" property can only occur inside an
        /// object. For a container, every "$type" property at any depth must hold a string that
        /// Type.GetType resolves to a type IsEtlType accepts. A container with no "$type" at all
        /// passes, since All over an empty sequence is true. A name that does not resolve gives
        /// null, and null is rejected.
        /// </summary>
        private static bool HasOnlyEtlTypeNames(Newtonsoft.Json.Linq.JToken token)
        {
            var container = token as Newtonsoft.Json.Linq.JContainer;
            if (container == null)
                return true;
            return container.DescendantsAndSelf()
                .OfType<Newtonsoft.Json.Linq.JProperty>()
                .Where(p => p.Name == "$type")
                .All(p => p.Value.Type == Newtonsoft.Json.Linq.JTokenType.String && IsEtlType(Type.GetType((string)p.Value, false)));
        }

        /// <summary>
        /// Accepts any type from the assembly that defines ETLTestCaseRunModel, plus primitives,
        /// string, decimal and DateTime. Generic types from the core library pass only if every
        /// type argument passes too, checked recursively. For example, List&lt;string&gt; passes
        /// and Dictionary&lt;string, object&gt; fails, because object is neither primitive nor
        /// generic. Arrays such as string[] also fail, because they are not generic types.
        /// </summary>
        private static bool IsEtlType(Type type)
        {
            if (type == null)
                return false;
            if (type.Assembly == typeof(ETLTestCaseRunModel).Assembly)
                return true;
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
                return true;
            return type.IsGenericType && type.Assembly == typeof(object).Assembly && type.GetGenericArguments().All(IsEtlType);
        }
    }
}
