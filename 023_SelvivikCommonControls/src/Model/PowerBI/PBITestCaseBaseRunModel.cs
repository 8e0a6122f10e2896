/*
 * Compares a benchmark CSV extract with a target CSV extract for one Power BI test case by loading
 * both into database tables and running generated difference queries against them. Compare_Data
 * parses both byte buffers, makes column names comma-free and lines up the shared columns, and
 * builds mapping descriptors from the model's run settings. It then creates and fills
 * per-test-case tables in the current workschema and picks SQL Server, Oracle or file-backed
 * (Postgres-style) query generators. Results are saved through the run helpers, and RunStatus and
 * Differences are set from the returned counts. Message, RunStatus, the table names, the query
 * strings and the result data and counts are view-model members that this method writes and later
 * steps read.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
		/// <summary>
		/// Runs one full comparison and reports its outcome only through view-model members such as
		/// Message, RunStatus and Differences, never through a return value; row_count is used only
		/// as the row argument to ExceuteDifferenceQueries_PowerBI.
		/// </summary>
		private void Compare_Data(int row_count)
		{
			int value = 0;
			// If MaxRowsCount does not parse as an integer, value stays 0 and that 0 is passed to
			// both reads as the row limit.
			int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out value);
			var src_data_Table = ByteDataHelper.ReadToDataTable(BenchmarkData, value, true, false, ".csv");
			var trg_data_Table = ByteDataHelper.ReadToDataTable(TargetData, value, true, false, ".csv");
			// A null table stops the run before any database file is copied or any table is
			// created, leaving RunStatus at Error with the reason appended to Message.
			if (src_data_Table == null)
			{
				Message += "No Data Returned for Benchmark";
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				return;
			}
			if (trg_data_Table == null)
			{
				Message += "No Data Returned for Target";
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				return;
			}

			// Commas become underscores because names are later joined with "," into sourceString
			// and split again on ","; a comma inside a name would split it in two. On a clash the
			// counter is appended cumulatively: "a,b" with "a_b" present tries "a_b0", then
			// "a_b01", and so on.
			foreach (DataColumn col in src_data_Table.Columns)
			{
				var str = col.ColumnName.Replace(",", "_");
				if (col.ColumnName != str)
				{
					int count = 0;
					while (src_data_Table.Columns.Contains(str))
					{
						str += count;
						count++;
					}

					col.ColumnName = str;
				}


			}


			foreach (DataColumn col in trg_data_Table.Columns)
			{
				var str = col.ColumnName.Replace(",", "_");
				if (col.ColumnName != str)
				{
					int count = 0;
					while (trg_data_Table.Columns.Contains(str))
					{
						str += count;
						count++;
					}

					col.ColumnName = str;
				}


			}

			// The base SQLite file is copied once per plan and test case; an existing copy is
			// kept, and nothing is copied when the base file is absent.
			string path = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite.db").ToString();
			if (System.IO.File.Exists(path))
			{
				string destination = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + Test_Plan.Id + "_" + this.Model.TestCaseId + ".db").ToString();

				if (!System.IO.File.Exists(destination))
				{
					System.IO.File.Copy(path, destination);
				}
			}

			// Hyphens are stripped so the id fits in a table name, for example a case id "ab-12"
			// gives T_ab12_SRC and T_ab12_TRG.
			Source_Table_Name = "T_" + this.Model.Test_CaseId.Replace("-", "") + "_SRC";
			Target_Table_Name = "T_" + this.Model.Test_CaseId.Replace("-", "") + "_TRG";

			MappingColumnCollection src_mappingColl = new MappingColumnCollection();
			MappingColumnCollection trg_mappingColl = new MappingColumnCollection();
			MappingColumn MapCol = null;


			// Which columns count as common is decided by DataColumnComparer; the names come from
			// the source side because Intersect yields elements of its first sequence.
			IEnumerable<DataColumn> commonColumns = src_data_Table.Columns.OfType<DataColumn>().Intersect(trg_data_Table.Columns.OfType<DataColumn>(), new DataColumnComparer());
			var commonColumnNames = commonColumns.Select(r => (r as DataColumn).ColumnName).ToArray();

			int commCol = 0;
			// Moving each common column to the same ordinal in both tables puts shared columns at
			// positions 0..k-1 in the same order on both sides.
			foreach (var item in commonColumnNames)
			{
				src_data_Table.Columns[item].SetOrdinal(commCol);
				trg_data_Table.Columns[item].SetOrdinal(commCol);
				commCol++;
			}
			// Column counts are then equalised. A wider target gives the source blank columns
			// named after its trailing columns, with "_" and the index added when the name is
			// taken. A wider source loses its columns past the target's count; with 5 source and 3
			// target columns, ordinals 3 and 4 are dropped.
			if (trg_data_Table.Columns.Count > src_data_Table.Columns.Count)
			{
				for (int i = src_data_Table.Columns.Count; i < trg_data_Table.Columns.Count; i++)
				{
					if (!src_data_Table.Columns.Contains(trg_data_Table.Columns[i].ColumnName))
					{
						src_data_Table.Columns.Add(new DataColumn(trg_data_Table.Columns[i].ColumnName));
					}
					else
						src_data_Table.Columns.Add(new DataColumn(trg_data_Table.Columns[i].ColumnName + "_" + i));
				}
			}
			else if (src_data_Table.Columns.Count > trg_data_Table.Columns.Count)
			{
				var tempCnt = src_data_Table.Columns.Count;
				// The doomed columns are gathered first because removing them inside the index
				// loop would shift later ordinals.
				var lstCol = new List<DataColumn>();
				for (int i = trg_data_Table.Columns.Count; i < tempCnt; i++)
				{
					lstCol.Add(src_data_Table.Columns[i]);
				}
				foreach (var itm in lstCol)
				{
					src_data_Table.Columns.Remove(itm);
				}
			}
			// The empty checks come after the column work above.
			if (src_data_Table.Rows.Count == 0)
			{
				Message += "Empty Data Returned for Benchmark";
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				return;
			}
			if (trg_data_Table.Rows.Count == 0)
			{
				Message += "Empty Data Returned for Target";
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				return;
			}
			// One MappingColumn per source column. The type is the first entry of the new column's
			// Column_DataTypeCollection whose DATATYPE equals BENCHMARK_DATATYPE, else "STRING".
			// Without a matching run setting the column stays mapped and not a join.
			foreach (DataColumn dc in src_data_Table.Columns)
			{

				MapCol = new MappingColumn();
				MapCol.Column_Name = dc.ColumnName;

				var value_type = MapCol.Column_DataTypeCollection.Where(r => r.DATATYPE == r.BENCHMARK_DATATYPE).FirstOrDefault();
				if (value_type != null)
				{
					MapCol.DataType = value_type.DATATYPE;
				}


				else
					MapCol.DataType = "STRING";
				MapCol.Column_Format = "NONE";


				// The match is an exact, case-sensitive comparison against the comma-normalised
				// name, and the first matching setting wins.
				var mapSetting = this.Model.Run_Settings.Where(r => r.Column_Name == MapCol.Column_Name).FirstOrDefault();
				bool FlagJoin = false, FlagMatched = false;
				bool is_mapped = true;
				if (mapSetting != null)
				{

					// Renaming the DataTable column here means the later name lists, CREATE TABLE
					// and bulk upload all use SpecialisedColumnName; a name already in the table
					// makes the ColumnName setter throw DuplicateNameException.
					dc.ColumnName = mapSetting.SpecialisedColumnName;
					MapCol.Column_Name = dc.ColumnName;
					// bool.TryParse sets its out value to false when the text is not "True" or
					// "False", so an unparsable Is_Mapped turns the default true into false.
					bool.TryParse(mapSetting.Is_Primary.ToString(), out FlagJoin);
					bool.TryParse(mapSetting.Is_Integer.ToString(), out FlagMatched);
					bool.TryParse(mapSetting.Is_Mapped.ToString(), out is_mapped);

					// A variance percentage is kept only when Is_Integer parses as true;
					// non-numeric text parses to 0, and 0 is stored in every other case.
					if (FlagMatched)
					{
						int varPercentage = 0;

						int.TryParse(mapSetting.Var_Percentage.ToString(), out varPercentage);

						try
						{
							if (Convert.ToInt32(varPercentage) == 0)
							{
								MapCol.Var_Percentage = 0;
							}
							else
							{
								MapCol.Var_Percentage = Convert.ToInt32(varPercentage);
							}
						}
						catch
						{
							MapCol.Var_Percentage = 0;
						}
					}
					else
					{
						MapCol.Var_Percentage = 0;
					}


				}
				MapCol.Is_Mapped = is_mapped;
				MapCol.Is_Join = FlagJoin;
				src_mappingColl.Add(MapCol);


			}
			// Same construction for the target side, except the type entry must have DATATYPE
			// equal to TARGET_DATATYPE.
			foreach (DataColumn dc in trg_data_Table.Columns)
			{

				MapCol = new MappingColumn();
				MapCol.Column_Name = dc.ColumnName;
				var value_type = MapCol.Column_DataTypeCollection.Where(r => r.DATATYPE == r.TARGET_DATATYPE).FirstOrDefault();
				if (value_type != null)
				{
					MapCol.DataType = value_type.DATATYPE;
				}


				else
					MapCol.DataType = "STRING";
				MapCol.Column_Format = "NONE";
				var mapSetting = this.Model.Run_Settings.Where(r => r.Column_Name == MapCol.Column_Name).FirstOrDefault();
				bool FlagJoin = false, FlagMatched = false;
				bool is_mapped = true;
				if (mapSetting != null)
				{
					dc.ColumnName = mapSetting.SpecialisedColumnName;
					MapCol.Column_Name = dc.ColumnName;
					bool.TryParse(mapSetting.Is_Primary.ToString(), out FlagJoin);
					bool.TryParse(mapSetting.Is_Integer.ToString(), out FlagMatched);
					bool.TryParse(mapSetting.Is_Mapped.ToString(), out is_mapped);

					if (FlagMatched)
					{
						int varPercentage = 0;

						int.TryParse(mapSetting.Var_Percentage.ToString(), out varPercentage);

						try
						{
							if (Convert.ToInt32(varPercentage) == 0)
							{
								MapCol.Var_Percentage = 0;
							}
							else
							{
								MapCol.Var_Percentage = Convert.ToInt32(varPercentage);
							}
						}
						catch
						{
							MapCol.Var_Percentage = 0;
						}
					}
					else
					{
						MapCol.Var_Percentage = 0;
					}


				}
				MapCol.Is_Mapped = is_mapped;
				MapCol.Is_Join = FlagJoin;
				trg_mappingColl.Add(MapCol);


			}

			// Serialising and deserialising through XML yields new MappingColumn objects for each
			// side; sJobRuns2 holds the source XML and sJobRuns3 the target XML, since sJobRuns1
			// is reused.
			string sJobRuns1 = Selvivik.Common.Helper.XmlHelper.Serialize(src_mappingColl);
			string sJobRuns2 = sJobRuns1;
			sJobRuns1 = Selvivik.Common.Helper.XmlHelper.Serialize(trg_mappingColl);
			string sJobRuns3 = sJobRuns1;

			var newSrcColl = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(sJobRuns2));
			// Columns that are neither a join key nor mapped are left out of srcCollection1 and
			// trgCollection1, and so out of the created tables and the queries.
			var ColumnMapping_One = new MappingColumnCollection(newSrcColl.Where(r => r.Is_Mapped == true));
			var srcCollection1 = new MappingColumnCollection(newSrcColl.Where(r => r.Is_Join == true || r.Is_Mapped == true));


			var newTrgColl = new MappingColumnCollection(Selvivik.Common.Helper.XmlHelper.Deserialize<MappingColumnCollection>(sJobRuns3));
			var ColumnMapping_Two = new MappingColumnCollection(newTrgColl.Where(r => r.Is_Mapped == true));
			var trgCollection1 = new MappingColumnCollection(newTrgColl.Where(r => r.Is_Join == true || r.Is_Mapped == true));

			Dictionary<string, string> src_col_strings = new Dictionary<string, string>();
			Dictionary<string, string> trg_col_strings = new Dictionary<string, string>();

			var sourceString = string.Empty;
			var targetString = string.Empty;

			// GetUpdatedColumn turns each DataTable name into its database column name, given all
			// names in the table. If an earlier column already produced the same result,
			// underscores are trimmed and the index added, so "_x_" colliding at index 4 becomes
			// "x_4". Keys are unique because DataTable column names are unique.
			for (int i = 0; i < src_data_Table.Columns.Count; i++)
			{
				var srcCol = src_data_Table.Columns[i];

				var newCol = GetUpdatedColumn(srcCol.ColumnName, src_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
				if (src_col_strings.ContainsValue(newCol))
				{
					newCol = newCol.Trim(new char[] { '_' }) + "_" + i;
				}

				src_col_strings.Add(srcCol.ColumnName, newCol);
			}
			for (int i = 0; i < trg_data_Table.Columns.Count; i++)
			{
				var trgCol = trg_data_Table.Columns[i];

				var newCol = GetUpdatedColumn(trgCol.ColumnName, trg_data_Table.Columns.Cast<DataColumn>().ToList().Select(r => r.ColumnName).ToList());
				if (trg_col_strings.ContainsValue(newCol))
				{
					newCol = newCol.Trim(new char[] { '_' }) + "_" + i;
				}

				trg_col_strings.Add(trgCol.ColumnName, newCol);

			}

			// The {0} placeholder later receives the column definition list; a set Table_Name
			// replaces the generated target table name.
			string src_create = "Create Table " + Source_Table_Name + " ( {0} )";
			string trg_create = "";
			if (string.IsNullOrEmpty(Table_Name))
				trg_create = "Create Table " + Target_Table_Name + " ( {0} )";
			else
				trg_create = "Create Table " + Table_Name + " ( {0} )";

			// selected_repo drives the final result wrapping and the purge, while ws is the
			// database that tables are created, filled and queried in.
			Repository selected_repo = TreeModelData.Instance.SelectedRepository;

			var ws = TreeModelData.Instance.CurrentWorkschema;

			string srcColumns = string.Empty;
			string trgColumns = string.Empty;
			Dictionary<string, string> dictSrc = new Dictionary<string, string>();
			Dictionary<string, string> dictTrg = new Dictionary<string, string>();
			var varchar = string.Empty;

			// Every column is created with this one text type. For a connection type outside these
			// three, varchar stays empty and no definitions are built, which leads to the "Unable
			// to get ... columns" exit below.
			if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.File)
			{
				varchar = "TEXT";
			}
			else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.Oracle)
			{
				varchar = "VARCHAR2(4000)";
			}
			else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.SqlServer)
			{
				varchar = "NVARCHAR(MAX)";
			}

			// Walks the target mapping collection: targetString gathers the mapping names, and
			// trg_col takes the database name from trg_col_strings. Double-quoted identifiers
			// double any embedded quote, and bracketed ones double "]", so a]b becomes [a]]b].
			// dictTrg.Add throws on a repeated name.
			foreach (var src_col in trgCollection1)
			{
				targetString = targetString + src_col.Column_Name + ",";
				var trg_col = src_col.Column_Name.Trim();
				try
				{
					trg_col = trg_col_strings.Where(r => r.Key.Trim() == src_col.Column_Name.Trim()).FirstOrDefault().Value;

				}

				catch
				{
				}


				if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.Oracle)
				{
					trgColumns = trgColumns + "\"" + trg_col.Replace("\"", "\"\"") + "\" " + varchar + ", ";
				}

				else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.SqlServer)
				{
					trgColumns = trgColumns + "[" + trg_col.Replace("]", "]]") + "] " + varchar + ", ";
				}
				else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.File)
				{
					trgColumns = trgColumns + "\"" + trg_col.Replace("\"", "\"\"") + "\" " + varchar + ", ";
				}


				dictTrg.Add(trg_col, varchar);
			}
			// Mirrors the target loop for the source mapping collection, filling sourceString,
			// srcColumns and dictSrc.
			foreach (var src_col in srcCollection1)
			{
				sourceString = sourceString + src_col.Column_Name + ",";
				var src_col1 = src_col.Column_Name.Trim();
				try
				{
					src_col1 = src_col_strings.Where(r => r.Key.Trim() == src_col.Column_Name.Trim()).FirstOrDefault().Value;

				}

				catch
				{
				}



				if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.Oracle)
				{
					srcColumns = srcColumns + "\"" + src_col1.Replace("\"", "\"\"") + "\" " + varchar + ", ";
				}
				else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.SqlServer)
				{
					srcColumns = srcColumns + "[" + src_col1.Replace("]", "]]") + "] " + varchar + ", ";
				}
				else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.File)
				{
					srcColumns = srcColumns + "\"" + src_col1.Replace("\"", "\"\"") + "\" " + varchar + ", ";
				}

				dictSrc.Add(src_col1, varchar);
			}
			// Each definition ends in ", ", so trimming and cutting the last character removes the
			// final separator: "[a] TEXT, [b] TEXT, " becomes "[a] TEXT, [b] TEXT".
			if (srcColumns.Trim().EndsWith(","))
			{
				srcColumns = srcColumns.Trim().Substring(0, srcColumns.Trim().Length - 1);
			}

			if (trgColumns.Trim().EndsWith(","))
			{
				trgColumns = trgColumns.Trim().Substring(0, trgColumns.Trim().Length - 1);
			}

			if (sourceString.Trim().EndsWith(","))
			{
				sourceString = sourceString.Trim().Substring(0, sourceString.Trim().Length - 1);
			}

			if (targetString.Trim().EndsWith(","))
			{
				targetString = targetString.Trim().Substring(0, targetString.Trim().Length - 1);
			}

			src_create = string.Format(src_create, srcColumns);
			trg_create = string.Format(trg_create, trgColumns);

			// An empty definition list means no table can be created, so the run ends as Error
			// with Differences set to NotExecuted and the message logged as fatal.
			if (string.IsNullOrEmpty(srcColumns.Trim()))
			{
				Message += "Unable to get source columns";
				Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Fatal, Message);
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				Differences = Selvivik.ArchitectedInterfaces.RunStatus.NotExecuted;
				return;
			}

			if (string.IsNullOrEmpty(trgColumns.Trim()))
			{
				Message += "Unable to get target columns";
				Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Fatal, Message);
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Error;
				Differences = Selvivik.ArchitectedInterfaces.RunStatus.NotExecuted;
				return;
			}

			// RemoveEmptyEntries discards the empty piece that an empty or comma-edged string
			// would produce.
			string[] src_col_Insert_List = sourceString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			string[] trg_col_Insert_List = targetString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			List<string> src_col_names = src_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();
			List<string> trg_col_names = trg_data_Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList();

			ApplicationDispatcher.Instance.Dispatch(() =>
			{
			});

			// Tables from an earlier run of the same case are dropped before creation. Failures
			// are swallowed, for example when the tables do not exist yet on a first run.
			try
			{
				if (string.IsNullOrEmpty(Table_Name))
				{
					DropTable("Drop Table " + Source_Table_Name, ws, this.Model.Test_CaseId.Replace("-", ""), Test_Plan.Id);
					DropTable("Drop Table " + Target_Table_Name, ws, this.Model.Test_CaseId.Replace("-", ""), Test_Plan.Id);
				}
			}
			catch
			{

			}

			// Without Table_Name both generated tables are created and filled. With Table_Name no
			// source table is created here and the queries read Table_Name + "_BM". The target is
			// dropped and recreated under Table_Name, and that drop sits outside any try block.
			if (string.IsNullOrEmpty(Table_Name))
			{
				CreateTable(src_create, ws, this.Model.TestCaseId, Test_Plan.Id);
				if (src_data_Table.Rows.Count > 0)
				{
					DBManager.BulkUploadData(ws, src_data_Table, Source_Table_Name, this.Model.TestCaseId, Test_Plan.Id, dictSrc);
				}
			}
			else
			{
				Source_Table_Name = Table_Name + "_BM";
			}


			if (string.IsNullOrEmpty(Table_Name))
			{
				CreateTable(trg_create, ws, this.Model.TestCaseId, Test_Plan.Id);
				if (trg_data_Table.Rows.Count > 0)
				{
					DBManager.BulkUploadData(ws, trg_data_Table, Target_Table_Name, this.Model.TestCaseId, Test_Plan.Id, dictTrg);
				}
			}
			else
			{
				Target_Table_Name = Table_Name;
				DropTable("Drop Table " + Target_Table_Name, ws, this.Model.Test_CaseId, Test_Plan.Id);
				CreateTable(trg_create, ws, this.Model.TestCaseId, Test_Plan.Id);
				if (trg_data_Table.Rows.Count > 0)
				{
					DBManager.BulkUploadData(ws, trg_data_Table, Table_Name, this.Model.TestCaseId, Test_Plan.Id, dictTrg);
				}
			}

			// The mapping entries are renamed to the database-side names, so the query generators
			// refer to the columns actually created. A name missing from the lookup keeps its
			// trimmed form.
			MappingColumnCollection diffColumnMapping1 = new MappingColumnCollection(srcCollection1);
			MappingColumnCollection diffColumnMapping2 = new MappingColumnCollection(trgCollection1);
			foreach (MappingColumn srCol in diffColumnMapping1)
			{
				var col = srCol.Column_Name.Trim();
				try
				{
					col = src_col_strings.Where(r => r.Key.Trim() == srCol.Column_Name.Trim()).FirstOrDefault().Value;
				}
				catch
				{
				}
				srCol.Column_Name = col;
			}
			foreach (MappingColumn srCol in diffColumnMapping2)
			{
				var col = srCol.Column_Name.Trim();
				try
				{
					col = trg_col_strings.Where(r => r.Key.Trim() == srCol.Column_Name.Trim()).FirstOrDefault().Value;
				}
				catch
				{
				}
				srCol.Column_Name = col;
			}

			// For multi-cell data each backend first builds duplicate-detection queries, and
			// GetDuplicateCount decides whether the main queries are built in duplicate-aware
			// form. The duplicate queries are attached only when duplicates exist. A connection
			// type outside the three branches leaves every query from an empty Queries object.
			Queries diffResult = new Queries();

			if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.SqlServer)
			{
				var duplicateQuery = GenerateSqlServerDuplicateQueries(this, diffColumnMapping1, diffColumnMapping2);
				var hasDuplicates = GetDuplicateCount(this, duplicateQuery);

				diffResult = GenerateSqlServerQueries(this, diffColumnMapping1, diffColumnMapping2, hasDuplicates);
				if (hasDuplicates)
				{
					diffResult.DuplicateQuerySource = duplicateQuery.DuplicateQuerySource;
					diffResult.DuplicateQueryTarget = duplicateQuery.DuplicateQueryTarget;
				}
			}
			else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.Oracle)
			{
				// When both sides are exactly one column by one row, the first entries lose their
				// join flag and a single-value generator is used without any duplicate check; SQL
				// Server has no such branch.
				if (trg_data_Table.Columns.Count == 1 && trg_data_Table.Rows.Count == 1 && src_data_Table.Columns.Count == 1 && src_data_Table.Rows.Count == 1)
				{
					diffColumnMapping1[0].Is_Join = false;
					trgCollection1[0].Is_Join = false;
					diffResult = GenerateOracleQueries_Single_Column_Row(this, diffColumnMapping1, diffColumnMapping2, false);
					Data_Diff_Query = diffResult.DifferenceQuery;
					Matched_Data_Query = diffResult.MatchedQuery;
				}
				else
				{
					var duplicateQuery = GenerateOracleDuplicateQueries(this, diffColumnMapping1, diffColumnMapping2);
					var hasDuplicates = GetDuplicateCount(this, duplicateQuery);

					diffResult = GenerateOracleQueries(this, diffColumnMapping1, diffColumnMapping2, hasDuplicates);
					if (hasDuplicates)
					{
						diffResult.DuplicateQuerySource = duplicateQuery.DuplicateQuerySource;
						diffResult.DuplicateQueryTarget = duplicateQuery.DuplicateQueryTarget;
					}
				}
			}

			else if (((Selvivik.Entities.Repository)ws).DBType_Connection == SupportedDBType_Connection.File)
			{

				if (trg_data_Table.Columns.Count == 1 && trg_data_Table.Rows.Count == 1 && src_data_Table.Columns.Count == 1 && src_data_Table.Rows.Count == 1)
				{
					diffColumnMapping1[0].Is_Join = false;
					trgCollection1[0].Is_Join = false;
					diffResult = GeneratePostgresQueries_Single_Column_Row(this, diffColumnMapping1, diffColumnMapping2, false);
					Data_Diff_Query = diffResult.DifferenceQuery;
					Matched_Data_Query = diffResult.MatchedQuery;
				}
				else
				{
					var duplicateQuery = GeneratePostgresDuplicateQueries(this, diffColumnMapping1, diffColumnMapping2);
					var hasDuplicates = GetDuplicateCount(this, duplicateQuery);

					diffResult = GeneratePostgresQueries(this, diffColumnMapping1, diffColumnMapping2, hasDuplicates);
					if (hasDuplicates)
					{
						diffResult.DuplicateQuerySource = duplicateQuery.DuplicateQuerySource;
						diffResult.DuplicateQueryTarget = duplicateQuery.DuplicateQueryTarget;
					}

				}
			}



			// These assignments overwrite the single-cell branch's earlier query assignments with
			// the same values from diffResult.
			Only_In_Src_Query = diffResult.OnlyAQuery;
			Only_In_Target_Query = diffResult.OnlyBQuery;
			Data_Diff_Query = diffResult.DifferenceQuery;
			Matched_Data_Query = diffResult.MatchedQuery;
			DuplicateQuerySource = diffResult.DuplicateQuerySource;
			DuplicateQueryTarget = diffResult.DuplicateQueryTarget;

			// An empty Tc_RunId saves a new run record; otherwise the run is updated, and the
			// workschema record is updated too when ws has a different Id from the selected
			// repository.
			if (Tc_RunId == string.Empty)
				SaveTestCaseRun(this, Test_Plan.BIModel, Test_Plan);
			else {
			    UpdateTestCase_Run_Visual(this, Test_Plan.BIModel, Test_Plan);
			    if(!selected_repo.Id.Equals(((Selvivik.Entities.Repository)ws).Id))
			        UpdateTestCase_Run_Visual_Workschema(this, Test_Plan.BIModel, Test_Plan, ws);
            }



            // Runs after the run record is saved or updated and before the status checks below
            // read ONLY_IN_SRC_Count, KEY_DATA_DIFF_Count and MATCHED_VAL_Count.
            ExceuteDifferenceQueries_PowerBI(Test_Plan, this, row_count);
            LoadRunTestCases_Json(Test_Plan.BIModel, this);
            // Each result string gets a <DataSet> root element only when the selected repository
            // is SQL Server; this is chosen by selected_repo.DBType, not by the workschema
            // connection type.
            if(selected_repo.DBType == SupportedDBType.SqlServer)
            {
				ONLY_IN_SRC_Data = "<DataSet>" + ONLY_IN_SRC_Data + "</DataSet>";
			}
            else
			{
				ONLY_IN_SRC_Data =ONLY_IN_SRC_Data ;
			}
            if (selected_repo.DBType == SupportedDBType.SqlServer)
            {
				ONLY_IN_TGT_Data = "<DataSet>" + ONLY_IN_TGT_Data + "</DataSet>";
			}
			else
			{
				ONLY_IN_TGT_Data = ONLY_IN_TGT_Data;
			}

            if (selected_repo.DBType == SupportedDBType.SqlServer)
            {
				KEY_DATA_DIFF_Data = "<DataSet>" + KEY_DATA_DIFF_Data + "</DataSet>";
			}
			else
			{
				KEY_DATA_DIFF_Data = KEY_DATA_DIFF_Data;
			}

			if (selected_repo.DBType == SupportedDBType.SqlServer)
			{
				MATCHED_VAL_Data = "<DataSet>" + MATCHED_VAL_Data + "</DataSet>";
			}
			else
			{
				MATCHED_VAL_Data = MATCHED_VAL_Data;
			}

			if (selected_repo.DBType == SupportedDBType.SqlServer)
			{
				DUPLICATE_SOURCE_DATA = "<DataSet>" + DUPLICATE_SOURCE_DATA + "</DataSet>";
			}
			else
			{
				DUPLICATE_SOURCE_DATA = DUPLICATE_SOURCE_DATA;
			}

			if (selected_repo.DBType == SupportedDBType.SqlServer)
			{
				DUPLICATE_TARGET_DATA = "<DataSet>" + DUPLICATE_TARGET_DATA + "</DataSet>";
			}
			else
			{
				DUPLICATE_TARGET_DATA = DUPLICATE_TARGET_DATA;
			}

			// Any only-in-source, only-in-target or key-difference row fails the run. Otherwise a
			// one-cell comparison passes. Otherwise rows with zero matches fail: for example, 10
			// rows per side with no differences and MATCHED_VAL_Count 0 gives Failed.
			if (ONLY_IN_SRC_Count + ONLY_IN_TGT_Count + KEY_DATA_DIFF_Count > 0)
			{
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
				Differences = Selvivik.ArchitectedInterfaces.RunStatus.DifferencesFound;
			}
			else if (trg_data_Table.Columns.Count == 1 && trg_data_Table.Rows.Count == 1 && src_data_Table.Columns.Count == 1 && src_data_Table.Rows.Count == 1)
			{
				RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Passed;
				Differences = Selvivik.ArchitectedInterfaces.RunStatus.NoDifferencesFound;
			}
			else
			{                        
				if (Convert.ToInt32(src_data_Table.Rows.Count + trg_data_Table.Rows.Count) > 0)
				{
					if(this.MATCHED_VAL_Count == 0)
                    {
						RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Failed;
						Differences = Selvivik.ArchitectedInterfaces.RunStatus.DifferencesFound;
					}
					else
					{
						RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Passed;
						Differences = Selvivik.ArchitectedInterfaces.RunStatus.NoDifferencesFound;
					}
					
				}
                else
                {
					RunStatus = Selvivik.ArchitectedInterfaces.RunStatus.Passed;
					Differences = Selvivik.ArchitectedInterfaces.RunStatus.NoDifferencesFound;
				}
			}
            // Rules are asserted only when the visual has Is_Table_Created set and at least one
            // rule.
            if((this.Model as PBIVisual).Is_Table_Created && (this.Model as PBIVisual).Rule_Collection.Count() > 0)
            {
                Assert_Rules((this.Model as PBIVisual).Rule_Collection);
            }
            // Working tables are kept when Is_Table_Created is set. Otherwise they are dropped
            // only if PurgeTablesAfterDiffCalculation parses as true, against selected_repo rather
            // than ws, and any drop error is ignored.
            if (!(this.Model as PBIVisual).Is_Table_Created)
            {
                try
                {
					var deleteCacheTable = false;
					if (bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PurgeTablesAfterDiffCalculation"].ToString(), out deleteCacheTable) && deleteCacheTable == true)
					{
						DropTable("Drop Table " + Source_Table_Name, selected_repo, this.Model.Test_CaseId, Test_Plan.Id);
						DropTable("Drop Table " + Target_Table_Name, selected_repo, this.Model.Test_CaseId, Test_Plan.Id);
					}
				}
                catch
                {
                }
            }
        }
    }
}
