/*
 * Rebuilds a ReportRunModel, with its nested ReportModel, from one stored test-case run. It calls
 * the GET_T_REPORT_RUN_TESTCASE stored procedure and copies each column of the cached result into
 * the two models. The repository database is registered with DBManager before it is looked up by
 * display name, so that order must stay. Each result row overwrites the same runModel, so with
 * several rows the last one wins, and with none an empty model comes back. Errors are logged, not
 * rethrown, so callers get a model, possibly partly filled, instead of an exception; ReadFully is
 * a separate helper that buffers a stream into a byte array.
 */
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using System.Data;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Common.Helper;
using System;
using System.IO;

namespace Selvivik.CommonControls.Model.Report
{
  public partial class ReportRunModel : SelvivikViewModelBase
  {
    /// <summary>
    /// Loads the run identified by runHistory.TcRunId and runHistory.Test_Plan.Id and returns a
    /// fresh model rather than changing runHistory. A null Test_Plan throws inside the outer try,
    /// so it ends up logged and the empty model is returned.
    /// </summary>
    public static ReportRunModel LoadRunTestCases_RELOAD(BIModel model, ReportRunModel runHistory)
    {
      var runModel = new ReportRunModel();
      try
      {
        ConfigurationHelper.SetCultureSettings();
        // Missing inputs return the blank model before any database work, so callers cannot tell
        // this case from a run with no rows except by the log entry.
        if (model == null || runHistory == null || model.Repository == null|| string.IsNullOrEmpty(model.Repository.UserName))
        {
          Logger4Net.Write(LogLevel.Error, "Input parameters can not be null or empty - LoadRunTestCases");
          return runModel;
        }
        // AddDatabase must run before the Databases lookup, which is keyed by Display_name rather
        // than by the repository object.
        DBManager.AddDatabase(model.Repository);
        var database = DBManager.Databases[model.Repository.Display_name];
        using (var command = DB.CreateProcedure(database, "GET_T_REPORT_RUN_TESTCASE"))
        {
          command.SetParameter("V_TC_RUN_ID", runHistory.TcRunId);
          command.SetParameter("V_TP_ID", runHistory.Test_Plan.Id);
          // The procedure result is cached as a DataSet named "Result" and only its first table is
          // read; a result with no tables throws here and lands in the outer catch.
          var tdReader = DB.CreateCachedDataSet(command, "Result").Tables[0];
          if (tdReader != null)
          {
            foreach (DataRow reader in tdReader.Rows)
            {
              // Required integer columns are parsed from their string form, so a DBNull value
              // becomes "" and int.Parse throws; that aborts the remaining columns, and the fields
              // already set stay in the returned model.
              runModel.TcRunId = int.Parse(reader["TC_RUN_ID"].ToString());
              runModel.TestplanRunId = int.Parse(reader["TP_RUN_ID"].ToString());
              runModel.RunStatus = (EStatus)(int.Parse(reader["RUN_STATUS"].ToString()));
              var target_data = reader["RESULT_DATA"];
              if (target_data != DBNull.Value)
              {
                runModel.TargetData = (byte[])target_data;
                // The raw bytes are kept and also decoded with the platform default encoding for
                // display.
                runModel.targetdataString = System.Text.Encoding.Default.GetString((byte[])target_data);
              }


              var target_reportxml_data = reader["REPORTXML_RS_DATA"];

              if (target_reportxml_data != DBNull.Value)
              {
                runModel.ReportXML_TargetData = (byte[])target_reportxml_data;
              }

              var target_logicalquery_data = reader["LOGQUERY_RS_DATA"];

              if (target_logicalquery_data != DBNull.Value)
              {
                runModel.LogQuery_TargetData = (byte[])target_logicalquery_data;
              }

              var st = reader["START_TIME"];
              if (st != DBNull.Value)
              {
                // Null times leave StartTime and EndTime at their defaults instead of failing.
                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(st));
              }

              var et = reader["END_TIME"];
              if (et != DBNull.Value)
              {
                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(et));
              }

              var message = reader["MESSAGE"];

              // A DataRow indexer yields DBNull.Value rather than null, and DBNull.ToString()
              // returns an empty string, so a missing message also ends up as "".
              runModel.Message = message == null ? string.Empty : message.ToString();

              var reportModel = new ReportModel();
              reportModel.TestCaseId = int.Parse(reader["TC_ID"].ToString());

              var connid = int.Parse(reader["BI_CONN_ID"].ToString());

              var user = reader["BI_USER"].ToString();

              // DBNull converts to "" and skips the block, while a byte[] converts to
              // "System.Byte[]" and enters it; the bytes are then decoded as UTF-16
              // (Encoding.Unicode).
              if (!string.IsNullOrEmpty(reader["RUN_SETTINGS"].ToString()))
              {
                reportModel.RunSettings_Xml = System.Text.Encoding.Unicode.GetString((byte[])reader["RUN_SETTINGS"]);
              }
              // With no matching connection, UserCollection and BIModel stay unset.
              var conn = TreeModelData.Instance.GetBIConnection(connid);
              if (conn != null)
              {
                reportModel.UserCollection = TreeModelData.Instance.GetUserCollection(conn.Mapping);
                // The BI user is the first entry whose ActualUserName equals the stored BI_USER
                // and whose UserName equals the connection's UserName; if none matches, BIModel is
                // null.
                reportModel.BIModel = reportModel.UserCollection.Where(u => u.ActualUserName == user && u.UserName == conn.UserName).FirstOrDefault();
              }
              reportModel.SelectedFormat = reader["FORMAT"].ToString();
              reportModel.ReportPath = reader["REPORT_PATH"].ToString();
              var bstartime = reader["BENCHMARK_STARTTIME"];
              if (bstartime != DBNull.Value)
              {
                reportModel.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bstartime));
              }
              var bendtime = reader["BENCHMARK_ENDTIME"];
              if (bendtime != DBNull.Value)
              {
                reportModel.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bendtime));
              }
              var benchmarkData = reader["BENCHMARK_DATA"];
              if (benchmarkData != DBNull.Value)
              {
                reportModel.BenchmarkData = (byte[])benchmarkData;
                // A stored benchmark is reported with the 0xBIV218 message; when there is no
                // benchmark data, BenchmarkResult is left unset.
                reportModel.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                // The format test ignores case, so "data" and "Data" both take this path.
                // CreateRunSettings runs after SelectedFormat and RunSettings_Xml have already
                // been read from the row.
                if (reportModel.SelectedFormat.ToUpper().Equals("DATA"))
                {
                  reportModel.CreateRunSettings();
                }
              }

              try
              {
                // Enum.Parse accepts member names and numeric strings, and a numeric string parses
                // even when it names no defined member, e.g. "42"; only an empty or unknown name
                // falls back to PowerBI.
                reportModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), reader["MODEL_TYPE"].ToString());
              }
              catch
              {
                // default power bi format
                reportModel.ModelType = BIModelType.PowerBI;
              }

              // A catalog benchmark gets the 0xBIV218 result and a "/ "-prefixed 0xBIV217 update
              // text. Without one, only non-SQL_QUERY models get the 0xBIV257 result, and
              // SQL_QUERY models keep it unset.
              var catBenchmarkData = reader["CATALOG_BENCHMARK_DATA"];
              if (catBenchmarkData != DBNull.Value)
              {
                reportModel.ReportXML_benchmarkData = (byte[])catBenchmarkData;
                reportModel.ReportXML_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                reportModel.ReportXML_BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
              }

              else 
              {
                // ModelType has already been read from MODEL_TYPE above, so this check sees the
                // stored value.
                if(reportModel.ModelType != BIModelType.SQL_QUERY)
                {
                  reportModel.ReportXML_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                }
              }


              // Same handling as the catalog benchmark, applied to the logical-query benchmark
              // fields.
              var logQueryBenchmarkData = reader["LOGICAL_BENCHMARK_DATA"];
              if (logQueryBenchmarkData != DBNull.Value)
              {
                reportModel.LogQuery_benchmarkData = (byte[])logQueryBenchmarkData;
                reportModel.LogQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                reportModel.LogQuery_BenchmarkUpdate = "/ " + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
              }
              else
              {
                if (reportModel.ModelType != BIModelType.SQL_QUERY)
                {
                  reportModel.LogQuery_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                }
              }
              // ACCESS and DIFFERENCES are parsed without a local fallback, so a null in either
              // aborts the rest of the row through the outer catch.
              reportModel.Access = (EStatus)int.Parse(reader["ACCESS"].ToString());
              runModel.Differences = (EStatus)int.Parse(reader["DIFFERENCES"].ToString());
              try
              {
                // The report XML and logical-query columns have local fallbacks: an unparsable run
                // status becomes None, while an unparsable differences value becomes NotFound.
                runModel.ReportXML_RunStatus = (EStatus)int.Parse(reader["REPORTXML_RUN_STATUS"].ToString());
              }
              catch
              {
                runModel.ReportXML_RunStatus = EStatus.None;
              }

              try
              {
                runModel.ReportXML_Differences = (EStatus)int.Parse(reader["REPORTXML_DIFFERENCES"].ToString());
              }
              catch
              {
                runModel.ReportXML_Differences = EStatus.NotFound;
              }
              

              try
              {
                runModel.LogQuery_RunStatus = (EStatus)int.Parse(reader["LOGQUERY_RUN_STATUS"].ToString());
              }
              catch
              {
                runModel.LogQuery_RunStatus = EStatus.None;
              }

              try
              {
                runModel.LogQuery_Differences = (EStatus)int.Parse(reader["LOGQUERY_DIFFERENCES"].ToString());
              }
              catch
              {
                runModel.LogQuery_Differences = EStatus.NotFound;
              }

              // Compare results are cleared for each row, so nothing computed earlier survives a
              // reload.
              runModel.CsvCompareResults = null;
              if (!string.IsNullOrEmpty(reader["PARAMETERS"].ToString()))
              {
                reportModel.Parameters = System.Text.Encoding.Unicode.GetString((byte[])reader["PARAMETERS"]);
              }
              try
              {
                // bool.Parse accepts only "True" or "False" in any case, so values such as "1" or
                // "" fall back to false.
                runModel.IgnoreDataDifferences = bool.Parse(reader["IGNORE_DATA_DIFF"].ToString());
              } catch
              {
                runModel.IgnoreDataDifferences = false;
              }

              try
              {
                // The empty catches leave a status or count at its previous value, which is the
                // default of the new model or the value from an earlier row.
                runModel.ONLY_IN_SRC_STATUS = (EStatus)int.Parse(reader["ONLY_IN_SRC_STATUS"].ToString());
              }
              catch
              {

              }

              try
              {
                runModel.ONLY_IN_TGT_STATUS = (EStatus)int.Parse(reader["ONLY_IN_TGT_STATUS"].ToString());
              }
              catch
              {

              }

              try
              {
                runModel.KEY_DATA_DIFF_STATUS = (EStatus)int.Parse(reader["DATA_DIFF_STATUS"].ToString());
              }
              catch
              {

              }

              try
              {
                runModel.MATCHED_VAL_STATUS = (EStatus)int.Parse(reader["MATCHED_DATA_STATUS"].ToString());
              }
              catch
              {

              }
              try
              {
                runModel.DUPLICATE_SOURCE_STATUS = (EStatus)int.Parse(reader["DUPLICATE_SOURCE_STATUS"].ToString());
              }
              catch
              {

              }
              try
              {
                runModel.DUPLICATE_TARGET_STATUS = (EStatus)int.Parse(reader["DUPLICATE_TARGET_STATUS"].ToString());
              }
              catch
              {

              }

              try
              {
                // Counts parse the same way, so a null count stays at its previous value instead
                // of becoming zero.
                runModel.ONLY_IN_SRC_Count = (int.Parse(reader["ONLY_IN_SRC_CNT"].ToString()));
              }
              catch
              {

              }

              try
              {
                runModel.ONLY_IN_TGT_Count = (int.Parse(reader["ONLY_IN_TGT_CNT"].ToString()));
              }
              catch
              {

              }

              try
              {
                runModel.KEY_DATA_DIFF_Count = (int.Parse(reader["DATA_DIFF_CNT"].ToString()));
              }
              catch
              {

              }

              try
              {
                runModel.MATCHED_VAL_Count = (int.Parse(reader["MATCHED_DATA_CNT"].ToString()));
              }
              catch
              {

              }

              try
              {
                runModel.DUPLICATE_SOURCE_CNT = (int.Parse(reader["DUPLICATE_SOURCE_CNT"].ToString()));
              }
              catch
              {

              }


              try
              {
                runModel.DUPLICATE_TARGET_CNT = (int.Parse(reader["DUPLICATE_TARGET_CNT"].ToString()));
              }
              catch
              {

              }


              // The result-data text columns are copied only when non-empty, and DBNull converts
              // to "", so null columns keep the earlier value.
              var ONLY_IN_SRC_Data = reader["ONLY_IN_SRC_DATA"].ToString();
              if (!string.IsNullOrEmpty(ONLY_IN_SRC_Data))
              {
                runModel.ONLY_IN_SRC_Data = ONLY_IN_SRC_Data;
              }

              var ONLY_IN_TGT_Data = reader["ONLY_IN_TGT_DATA"].ToString();
              if (!string.IsNullOrEmpty(ONLY_IN_TGT_Data))
              {
                runModel.ONLY_IN_TGT_Data = ONLY_IN_TGT_Data;
              }

              var MATCHED_VAL_Data = reader["MATCHED_DATA"].ToString();

              if (!string.IsNullOrEmpty(MATCHED_VAL_Data))
              {
                runModel.MATCHED_VAL_Data = MATCHED_VAL_Data;
              }

              var KEY_DATA_DIFF_Data = reader["DATA_DIFF_DATA"].ToString();
              if (!string.IsNullOrEmpty(KEY_DATA_DIFF_Data))
              {
                runModel.KEY_DATA_DIFF_Data = KEY_DATA_DIFF_Data;
              }

              var DUPLICATE_SOURCE_DATA = reader["DUPLICATE_SOURCE_DATA"].ToString();
              if (!string.IsNullOrEmpty(DUPLICATE_SOURCE_DATA))
              {
                runModel.DUPLICATE_SOURCE_DATA = DUPLICATE_SOURCE_DATA;
              }


              var DUPLICATE_TARGET_DATA = reader["DUPLICATE_TARGET_DATA"].ToString();
              if (!string.IsNullOrEmpty(DUPLICATE_TARGET_DATA))
              {
                runModel.DUPLICATE_TARGET_DATA = DUPLICATE_TARGET_DATA;
              }

              if (!string.IsNullOrEmpty(reader["ONLY_IN_SRC_QUERY"].ToString()))
              {
                // Query columns are decoded as UTF-8, unlike RUN_SETTINGS, PARAMETERS and
                // PARAMS_DATA, which are decoded as UTF-16.
                runModel.Only_In_Src_Query = System.Text.Encoding.UTF8.GetString((byte[])reader["ONLY_IN_SRC_QUERY"]);
              }

              if (!string.IsNullOrEmpty(reader["ONLY_IN_TARGET_QUERY"].ToString()))
              {
                runModel.Only_In_Target_Query = System.Text.Encoding.UTF8.GetString((byte[])reader["ONLY_IN_TARGET_QUERY"]);
              }

              if (!string.IsNullOrEmpty(reader["DATA_DIFF_QUERY"].ToString()))
              {
                runModel.Data_Diff_Query = System.Text.Encoding.UTF8.GetString((byte[])reader["DATA_DIFF_QUERY"]);
              }

              if (!string.IsNullOrEmpty(reader["MATCHED_DATA_QUERY"].ToString()))
              {
                runModel.Matched_Data_Query = System.Text.Encoding.UTF8.GetString((byte[])reader["MATCHED_DATA_QUERY"]);
              }

              if (!string.IsNullOrEmpty(reader["DUPLICATE_SOURCE_QUERY"].ToString()))
              {
                runModel.DuplicateQuerySource = System.Text.Encoding.UTF8.GetString((byte[])reader["DUPLICATE_SOURCE_QUERY"]);
              }

              if (!string.IsNullOrEmpty(reader["DUPLICATE_TARGET_QUERY"].ToString()))
              {
                runModel.DuplicateQueryTarget = System.Text.Encoding.UTF8.GetString((byte[])reader["DUPLICATE_TARGET_QUERY"]);
              }

              // Table names are copied only when present, which also skips DBNull.
              if (!string.IsNullOrEmpty(reader["SOURCE_TABLE_NAME"].ToString()))
              {
                runModel.Source_Table_Name = reader["SOURCE_TABLE_NAME"].ToString();
              }
              if (!string.IsNullOrEmpty(reader["TARGET_TABLE_NAME"].ToString()))
              {
                runModel.Target_Table_Name = reader["TARGET_TABLE_NAME"].ToString();
              }

              // Failures in this block are logged locally, so the code still reaches the line that
              // assigns Model even when markups, filters or parameters cannot be read.
              try
              {
                // Columns.Contains lets the same code read result sets that lack these optional
                // columns without indexer exceptions.
                if (reader.Table.Columns.Contains("MARKUPS_DATA") && reader["MARKUPS_DATA"] != (object)DBNull.Value)
                {
                  runModel.TargetMarksData = (byte[])reader["MARKUPS_DATA"];
                }

                if (reader.Table.Columns.Contains("FILTERS_DATA") && reader["FILTERS_DATA"] != (object)DBNull.Value
                    && reader.Table.Columns.Contains("FILTERS_DATA") && reader["FILTERS_DATA"] != (object)DBNull.Value)
                {
                  var filtersDefaultData = (byte[])reader["FILTERS_DATA"];

                  string filtersString = System.Text.Encoding.UTF8.GetString(filtersDefaultData);

                  try
                  {
                    // Filter bytes holding either collection name are treated as a JSON container
                    // and split into default and applied filters. Any other payload is stored
                    // unchanged as the applied filters.
                    if (filtersString.Contains("DefaultFiltersCollection") || filtersString.Contains("AppliedFiltersCollection"))
                    {
                      var filtersObject = Newtonsoft.Json.JsonConvert.DeserializeObject<TableauFiltersContainer>(filtersString,
                          new Converter.FilterValueConverter());

                      if (filtersObject.DefaultFiltersCollection != null)
                      {
                        var defaultFiltersString = Newtonsoft.Json.JsonConvert.SerializeObject(filtersObject.DefaultFiltersCollection);
                        // A collection that serializes to "[]" is skipped, so an empty list leaves
                        // the property unset instead of storing an empty JSON array.
                        if (!defaultFiltersString.Equals("[]"))
                        {
                          runModel.TargetDefaultFiltersData = System.Text.Encoding.UTF8.GetBytes(defaultFiltersString);
                        }
                      }
                      
                      if (filtersObject.AppliedFiltersCollection != null)
                      {
                        var filtersAppliedString = Newtonsoft.Json.JsonConvert.SerializeObject(filtersObject.AppliedFiltersCollection);
                        if (!filtersAppliedString.Equals("[]"))
                        {
                          runModel.TargetFiltersData = System.Text.Encoding.UTF8.GetBytes(filtersAppliedString);
                        }
                      }
                      
                    }
                    else
                    {
                      runModel.TargetFiltersData = (byte[])reader["FILTERS_DATA"];
                    }
                  } catch (Exception ex)
                  {
                    // A bad filter payload is logged, and the filter properties keep whatever was
                    // assigned before the failure.
                    Logger4Net.WriteException(ex);
                  }
                }

                if (reader.Table.Columns.Contains("PARAMS_DATA") && reader["PARAMS_DATA"] != (object)DBNull.Value)
                {
                  var paraams_data = reader["PARAMS_DATA"];
                  if (paraams_data != DBNull.Value)
                  {
                    // Parameter bytes are decoded as UTF-16 and deserialized as an XML list of
                    // TableauParameter.
                    var paraams_str = System.Text.Encoding.Unicode.GetString((byte[])paraams_data);

                    var paraams_objstr = new List<TableauParameter>();

                    try
                    {
                      paraams_objstr = XmlHelper.Deserialize<List<TableauParameter>>(paraams_str);
                    }
                    catch (Exception ex)
                    {
                      Logger4Net.WriteException(ex);
                    }

                    // When deserialization fails, the list initialised above is assigned, so
                    // TargetParametersCollection is an empty list rather than null.
                    runModel.TargetParametersCollection = paraams_objstr;
                  }
                }
              } catch (Exception ex)
              {
                Logger4Net.WriteException(ex);
              }

              // The report model is attached last, so any unguarded parse failure earlier in the
              // row leaves Model unset for that row.
              runModel.Model = reportModel;
            }
          }
          // Close runs only when every row loads without error; after an exception, only the using
          // block's disposal of the command happens.
          DB.Close(command);
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      return runModel;
    }

    /// <summary>
    /// Copies input from its current position to the end into memory and returns the bytes. The
    /// whole stream is buffered at once, and input is neither reset nor disposed here.
    /// </summary>
    public static byte[] ReadFully(Stream input)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        input.CopyTo(ms);

        return ms.ToArray();
      }
    }

  }
}
