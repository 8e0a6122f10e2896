/*
 * Builds and runs SQL for a report run: it makes duplicate-detection queries over the mapped
 * source and target columns, runs SQL against the run's repository database, creates tables on a
 * server database or in a SQLite file, and turns a DataTable into XML.
 * GeneratePostgresDuplicateQueries fills a Queries pair, and GetDuplicateCount runs each non-empty
 * query through ExceuteQuery. Any returned row on either side counts as a duplicate. Execution and
 * table-creation errors are logged and come back as an empty DataSet or false rather than being
 * thrown. A database is reached by registering its repository or workschema with DBManager and
 * then looking it up by display name, so registration must come first.
 */
using System;
using System.IO;
using System.Text;

using System.Data;

using System.Linq;

using System.Data.SQLite;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Entities;
using Selvivik.Data;


namespace Selvivik.CommonControls.Model.Report
{
	#region REPORT

	public partial class ReportRunModel : SelvivikViewModelBase
	{
		#region Properties
		public TestPlan Test_Plan { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Walks the source mappings by index and reads the target mapping at the same index, so
		/// the target collection must hold at least as many entries as the source or ElementAt
		/// throws. Only mapped or join columns take part. Queries are produced only when some
		/// source column is a join column, and they then select and group by the join columns, each
		/// with a COUNT(*) that must exceed 1.
		/// </summary>
		public Queries GeneratePostgresDuplicateQueries(ReportRunModel dataCompareModel,MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
		{
			Queries duplicateQuery = new Queries();
			StringBuilder groupBy = new StringBuilder("");
			StringBuilder groupByTrgt = new StringBuilder("");
			StringBuilder groupByCounted = new StringBuilder("");
			StringBuilder groupByTrgtCounted = new StringBuilder("");
			StringBuilder groupBySrc  = new StringBuilder("");
			StringBuilder groupByTrg  = new StringBuilder("");
			StringBuilder groupBySrcCounted = new StringBuilder("");
			StringBuilder groupByTrgCounted = new StringBuilder("");
			string srcCol = "";
			string trgCol = "";
			string srcColCounted = "";
			string trgColCounted = "";

			for (int i = 0; i < sourceMappingCollection.Count; i++)
			{
				var srcCurrent = sourceMappingCollection.ElementAt(i);

				if (srcCurrent.Is_Mapped || srcCurrent.Is_Join)
				{
					// DOUBLE, NUMBER, OBJECT and DATETIME columns are used as they are, and every
					// other type is wrapped in TRIM. For example, a VARCHAR column named code
					// becomes TRIM(A."code").
					if ((sourceMappingCollection.ElementAt(i).DataType != "DOUBLE") && (sourceMappingCollection.ElementAt(i).DataType != "NUMBER") && (sourceMappingCollection.ElementAt(i).DataType != "OBJECT") && (sourceMappingCollection.ElementAt(i).DataType != "DATETIME"))
					{
						srcCol = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
						srcColCounted = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
					}
					else
					{
						srcCol = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
						srcColCounted = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
					}

					if ((targetMappingCollection.ElementAt(i).DataType != "DOUBLE") && (targetMappingCollection.ElementAt(i).DataType != "NUMBER") && (targetMappingCollection.ElementAt(i).DataType != "OBJECT") && (targetMappingCollection.ElementAt(i).DataType != "DATETIME"))
					{
						trgColCounted = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
						trgCol = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
					}
					else
					{
						trgCol = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
						trgColCounted = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
					}

					// A separator goes before each entry whose index is above 0.
					if (i != 0)
					{
						groupBy.Append(",");
						groupByTrgt.Append(",");
						groupBySrc.Append(",");
						groupByTrg.Append(",");
					}

					groupBy.Append(srcCol + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
					groupByTrgt.Append(trgCol + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
					groupBySrc.Append(srcColCounted);
					groupByTrg.Append(trgColCounted);
					// Join columns also go into the counted lists, which the final queries use.
					// These lists get a leading comma only once they already hold text.
					if (srcCurrent.Is_Join)
					{
						if (string.IsNullOrEmpty(groupByCounted.ToString()))
						{
							groupByCounted.Append(srcCol + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							groupBySrcCounted.Append(srcCol);
						}
						else
						{
							groupByCounted.Append("," + srcCol + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
							groupBySrcCounted.Append("," + srcCol);
						}
						if (string.IsNullOrEmpty(groupByTrgtCounted.ToString()))
						{
							groupByTrgtCounted.Append(trgCol + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							groupByTrgCounted.Append(trgCol);
						}
						else
						{
							groupByTrgtCounted.Append("," + trgCol + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
							groupByTrgCounted.Append("," + trgCol);
						}
					}

				}


			}

			// Example: source join columns id (NUMBER) and code (VARCHAR) on table T give: Select
			// A."id" as "id",TRIM(A."code") as "code", COUNT(*) cnt from T A GROUP BY
			// A."id",TRIM(A."code") HAVING count(*)>1.
			if (sourceMappingCollection.Where(k=> k.Is_Join).Count() > 0)
			{

				duplicateQuery.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(groupByCounted.ToString()) ? groupBy : groupByCounted) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(groupBySrcCounted.ToString()) ? groupBySrc : groupBySrcCounted) + " HAVING count(*)>1";
				duplicateQuery.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(groupByTrgtCounted.ToString()) ? groupByTrgt : groupByTrgtCounted) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(groupByTrgCounted.ToString()) ? groupByTrg : groupByTrgCounted) + " HAVING count(*)>1";
			}
			else
			{
				// Empty strings mean no duplicate check, and GetDuplicateCount skips them.
				duplicateQuery.DuplicateQuerySource = "";
				duplicateQuery.DuplicateQueryTarget = "";
			}

			return duplicateQuery;
		}

		/// <summary>
		/// Registers the run's repository, fetches it by display name and loads the result into a
		/// table named "Table". On any exception the empty DataSet created first is returned, so
		/// callers see zero tables.
		/// </summary>
		public static DataSet ExceuteQuery(TestPlan testPlan, ReportRunModel runModel, string sql)
		{
			DataSet set = new DataSet();
			try
			{
				ConfigurationHelper.SetCultureSettings();
				DBManager.AddDatabase(runModel.Model.BIModel.Repository);
				Database database = DBManager.Databases[runModel.Model.BIModel.Repository.Display_name];

				set = DB.CreateDataSet(database, sql, "Table");
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			return set;
		}
		/// <summary>
		/// Oracle and PostgreSql repositories run the DDL through DBManager. Every other type runs
		/// it against a SQLite file under the application's Database folder, named from the plan
		/// and case ids; for example, tp_id 3 and tc_id 7 give SelvivikSQLLite3_7.db. Any exception
		/// is logged along with the DDL text, and false is returned.
		/// </summary>
		private static bool CreateTable(string srctable_ddl, Repository repository, int tc_id, int tp_id)
		{
			bool result = false;

			try
			{
				if (repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.Oracle || repository.DBType == SupportedDBType.PostgreSql)
				{
					DBManager.AddDatabase(repository);
					Database destdb = DBManager.Databases[repository.Display_name];
					int ret = DB.ExecuteNonQuery(destdb, srctable_ddl);
					// A DDL statement reports -1 rows; a failure inside ExecuteNonQuery is logged
					// and returns 0.
					if (ret == -1)
					{
						result = true;
					}
				}
				else
				{
					SQLiteConnection myConnection;

					string srcPath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();

					string myConnectionString = "Data Source=" + srcPath.ToString() + ";Version=3;New=False;Compress=True;";

					using (myConnection = new SQLiteConnection(myConnectionString))
					{
						using (SQLiteCommand cmd = myConnection.CreateCommand())
						{
							myConnection.Open();   //The database connection opens
							cmd.CommandText = srctable_ddl;  //Preparing SQLite query sentences
							cmd.ExecuteNonQuery();    //Execution of query statements
							// On the SQLite path, success means only that ExecuteNonQuery returned
							// without throwing.
							result = true;
							// A failure while closing is ignored because the DDL has already run,
							// and the using block disposes the connection anyway.
							try
							{
								myConnection.Close();
							}
							catch
							{
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same flow as the Repository overload, but the connection type and registration come from
		/// a workschema.
		/// </summary>
		private static bool CreateTable(string srctable_ddl, WorkschemaModel workschema, int tc_id, int tp_id)
		{
			bool result = false;

			try
			{
				if (workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.Oracle || workschema.DBType_Connection == SupportedDBType_Connection.PostgreSql)
				{
					DBManager.AddDatabase(workschema);
					Database destdb = DBManager.Databases[workschema.Display_name];
					int ret = DB.ExecuteNonQuery(destdb, srctable_ddl);
					// As in the Repository overload, only the -1 that DDL reports counts as
					// success.
					if (ret == -1)
					{
						result = true;
					}
				}
				else
				{
					SQLiteConnection myConnection;

					string srcPath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_"  + tc_id + ".db").ToString();

					string myConnectionString = "Data Source=" + srcPath.ToString() + ";Version=3;New=False;Compress=True;";

					using (myConnection = new SQLiteConnection(myConnectionString))
					{
						using (SQLiteCommand cmd = myConnection.CreateCommand())
						{
							myConnection.Open();   //The database connection opens
							cmd.CommandText = srctable_ddl;  //Preparing SQLite query sentences
							cmd.ExecuteNonQuery();    //Execution of query statements
							result = true;
							try
							{
								myConnection.Close();
							}
							catch { }
						}
					}
				}

			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
				Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// WriteXml needs a table name, so an unnamed table is given a unique GUID-based name; this
		/// changes the caller's DataTable.
		/// </summary>
		public static string ConvertDatatableToXML(DataTable dt)
		{
			if (string.IsNullOrEmpty(dt.TableName))
			{
				dt.TableName = "Table_" + Guid.NewGuid().ToString();
			}
			string xml = string.Empty;
      try
      {
        var memoryStream = new MemoryStream();
        // The second argument writes the schema inline with the data, and the stream is rewound so
        // the reader starts at the beginning.
        dt.WriteXml(memoryStream, true);
        memoryStream.Seek(0, SeekOrigin.Begin);
        var reader = new StreamReader(memoryStream);
        xml = reader.ReadToEnd();
      }
      catch (Exception)
      {
        // Any serialization failure yields an empty string instead of an exception.
        xml = "";
      }

      return xml;
		}
		/// <summary>
		/// Each returned row is one key group that appears more than once, so the row counts are
		/// numbers of duplicated groups. For example, 2 source groups and 0 target groups give
		/// true. A query that fails also gives 0, because ExceuteQuery returns an empty DataSet.
		/// </summary>
		private bool GetDuplicateCount(ReportRunModel run_model, Queries dupQueries)
		{
			int cntsrc = 0;
			int cnttrgt = 0;
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQuerySource.Trim()))
			{
				DataSet ds = ExceuteQuery(Test_Plan, run_model, dupQueries.DuplicateQuerySource);
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					cntsrc = ds.Tables[0].Rows.Count;
				}
			}
			if (!string.IsNullOrEmpty(dupQueries.DuplicateQueryTarget.Trim()))
			{
				DataSet ds = ExceuteQuery(Test_Plan, run_model, dupQueries.DuplicateQueryTarget);
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					cnttrgt = ds.Tables[0].Rows.Count;
				}
			}
			if(cntsrc>0 || cnttrgt>0)
			{
				return  true;
			}
			return false;
		}
		#endregion
	}

	#endregion REPORT
}
