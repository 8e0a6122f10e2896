/*
 * Keeps the bindable results and query text of a duplicate-row check, turns raw column names into
 * short unique identifiers, drops tables, and builds SQL for each database type that finds keys
 * occurring more than once. The three query builders walk the source and target mapping
 * collections together by index. Each returns a Queries object whose two strings stay empty unless
 * some source column is flagged as a join column. Column renaming is a chain: special characters
 * become underscores, reserved keywords get a numeric suffix, then a "C_" prefix and a
 * 23-character cap are applied, and "CR_" prefixes are added until the name is free. Table
 * dropping goes either through the shared database manager or straight to a local SQLite file
 * chosen by the two ids.
 */
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using FontAwesome.WPF;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using System.IO;
using System.Data.SQLite;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Reads and writes the _MATCHED_VAL_Count_Data field. Like the other notifying setters
        /// here, it raises the change notification on every assignment, even when the new value
        /// equals the old one, so bound views refresh each time.
        /// </summary>
        public string MATCHED_VAL_Data
        {
            get
            {
                return _MATCHED_VAL_Count_Data;
            }

            set
            {
                _MATCHED_VAL_Count_Data = value;
                OnPropertyChanged(() => MATCHED_VAL_Data);
            }
        }

        /// <summary>
        /// Source and target each have a status, count and data trio. Setting one of them notifies
        /// only that property, so a caller updating a whole result must set all three in turn.
        /// </summary>
        public EStatus DUPLICATE_SOURCE_STATUS
        {
            get
            {
                return _DUPLICATE_SOURCE_STATUS;
            }

            set
            {
                _DUPLICATE_SOURCE_STATUS = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_STATUS);
            }
        }

        public int DUPLICATE_SOURCE_CNT
        {
            get
            {
                return _DUPLICATE_SOURCE_CNT;
            }

            set
            {
                _DUPLICATE_SOURCE_CNT = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_CNT);
            }
        }

        public string DUPLICATE_SOURCE_DATA
        {
            get
            {
                return _DUPLICATE_SOURCE_DATA;
            }

            set
            {
                _DUPLICATE_SOURCE_DATA = value;
                OnPropertyChanged(() => DUPLICATE_SOURCE_DATA);
            }
        }
      
        public EStatus DUPLICATE_TARGET_STATUS
        {
            get
            {
                return _DUPLICATE_TARGET_STATUS;
            }

            set
            {
                _DUPLICATE_TARGET_STATUS = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_STATUS);
            }
        }

        public int DUPLICATE_TARGET_CNT
        {
            get
            {
                return _DUPLICATE_TARGET_CNT;
            }

            set
            {
                _DUPLICATE_TARGET_CNT = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_CNT);
            }
        }

        public string DUPLICATE_TARGET_DATA
        {
            get
            {
                return _DUPLICATE_TARGET_DATA;
            }

            set
            {
                _DUPLICATE_TARGET_DATA = value;
                OnPropertyChanged(() => DUPLICATE_TARGET_DATA);
            }
        }

        /// <summary>
        /// A null or empty backing value is replaced with String.Empty on read, so callers can
        /// concatenate or test length without a null check. The setter stores whatever it is given,
        /// including null, until the next read normalizes it.
        /// </summary>
        public string Only_In_Src_Query
        {
            get
            {
                if(String.IsNullOrEmpty(_Only_In_Src_Query))
                {
                    _Only_In_Src_Query = String.Empty;
                }

                return _Only_In_Src_Query;
            }

            set
            {
                _Only_In_Src_Query = value;
                OnPropertyChanged(() => Only_In_Src_Query);
            }
        }

        public string Only_In_Target_Query
        {
            get
            {
                if (String.IsNullOrEmpty(_Only_In_Target_Query))
                {
                    _Only_In_Target_Query = String.Empty;
                }

                return _Only_In_Target_Query;
            }

            set
            {
                _Only_In_Target_Query = value;
                OnPropertyChanged(() => Only_In_Target_Query);
            }
        }
      
        public string Data_Diff_Query
        {
            get
            {
                if (String.IsNullOrEmpty(_Data_Diff_Query))
                {
                    _Data_Diff_Query = String.Empty;
                }

                return _Data_Diff_Query;
            }

            set
            {
                _Data_Diff_Query = value;
                OnPropertyChanged(() => Data_Diff_Query);
            }
        }
               
        public string Matched_Data_Query
        {
            get
            {
                if (String.IsNullOrEmpty(_Matched_Data_Query))
                {
                    _Matched_Data_Query = String.Empty;
                }

                return _Matched_Data_Query;
            }

            set
            {
                _Matched_Data_Query = value;
                OnPropertyChanged(() => Matched_Data_Query);
            }
        }

        /// <summary>
        /// Unlike the query properties above, this setter and the target one below raise no change
        /// notification, so a view bound to them does not update when a new query is assigned.
        /// </summary>
        public string DuplicateQuerySource
        {
            get
            {
                if (String.IsNullOrEmpty(_duplicateQuerySource))
                {
                    _duplicateQuerySource = String.Empty;
                }

                return _duplicateQuerySource;
            }

            set
            {
                _duplicateQuerySource = value;
            }
        }

        public string DuplicateQueryTarget
        {
            get
            {
                if (String.IsNullOrEmpty(_duplicateQueryTarget))
                {
                    _duplicateQueryTarget = String.Empty;
                }

                return _duplicateQueryTarget;
            }

            set
            {
                _duplicateQueryTarget = value;
            }
        }

        /// <summary>
        /// Turns a raw column name into an identifier not yet present in ColumnsList. Example with
        /// three existing columns and a keyword DATE: "DATE" passes cleaning unchanged, matches the
        /// keyword and becomes "DATE_4", then "C_DATE_4". If the list already holds that, the loop
        /// yields "CR_DATE_4". The keyword test runs before the "C_" prefix is added, and its match
        /// is exact and case-sensitive against the trimmed keyword values.
        /// </summary>
        public string GetUpdatedColumn(string ColumnName, List<string> ColumnsList)
        {
            // The suffix is one more than the current column count, so with an empty list a
            // keyword match gets "_1".
            int cntIter = ColumnsList.Count + 1;

            ColumnName = RemoveSpecialCharectersInColumnName(ColumnName);

            // The keyword list is read from the shared TreeModelData instance on every call, so
            // changes to that collection take effect on the next rename.
            string[] _keywords = TreeModelData.Instance.Keywords_collection.Select(r => r.Keyword_Value.ToString().Trim()).ToArray();

            if (_keywords.Contains(ColumnName))
            {
                ColumnName = ColumnName + "_" + cntIter;
            }

            ColumnName = TrimColumnName(ColumnName);

            // Only a literal "C_" prefix is stripped, so the first pass turns "C_X" into "CR_X".
            // Later passes stack further prefixes ("CR_CR_X", "CR_CR_CR_X"), and once the name
            // passes 23 characters the cap cuts from its end. The loop stops at the first result
            // that ColumnsList does not contain.
            while (ColumnsList.Contains(ColumnName))
            {
                ColumnName = TrimRColumnName(ColumnName);
            };

            return ColumnName;
        }

        /// <summary>
        /// Worked example: "\"Unit Price ($)\"" loses its quotes, then "$", "(", ")" and the spaces
        /// each become "_", giving "Unit_Price____". The final collapse leaves "Unit_Price_".
        /// Letters, digits, existing underscores and any character not listed, such as a tab, pass
        /// through unchanged.
        /// </summary>
        public string RemoveSpecialCharectersInColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Replace("\"", "");

            string[] special_chars = new string[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "\"" , "{", "}" , "[", "]" , ","};
            for (int cntIter = 0; cntIter < special_chars.Length; cntIter++)
            {
                ColumnName = ColumnName.Replace(special_chars[cntIter], "_");
            }

            // \p{Z} covers every Unicode space separator, which catches characters such as the
            // no-break space that the literal " " entry misses.
            ColumnName = Regex.Replace(ColumnName, @"\p{Z}", "_");

            // Collapsing runs of underscores keeps the name short before the 23-character cap.
            // Leading and trailing underscores are left for TrimColumnName to remove.
            ColumnName = Regex.Replace(ColumnName, @"_+", "_");

            return ColumnName;
        }

        /// <summary>
        /// Strips outer underscores, adds the "C_" prefix and caps the result at 23 characters.
        /// "Unit_Price_" becomes "C_Unit_Price". "Customer_Account_Number_Long" becomes
        /// "C_Customer_Account_Number_Long" (30 characters) and is cut to
        /// "C_Customer_Account_Numb". An empty input yields just "C_".
        /// </summary>
        public string TrimColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim('_');

            ColumnName = "C_" + ColumnName;

            // Trimming after the cut drops an underscore left at the end when the 23rd character
            // is "_", so the result can be shorter than 23. The leading "C" keeps the front from
            // being trimmed.
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim('_');
            }

            return ColumnName;
        }

        /// <summary>
        /// Builds the alternative "CR_" form used when the "C_" name is taken. "C_Unit_Price"
        /// becomes "CR_Unit_Price", with the same 23-character cap and trailing-underscore trim as
        /// TrimColumnName.
        /// </summary>
        public string TrimRColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim('_');

            // A name already starting with "CR_" does not match "C_", so it keeps that prefix and
            // gains another; this is why repeated calls stack prefixes.
            if(ColumnName.Trim().StartsWith("C_"))
            {
                ColumnName = ColumnName.Substring(2, ColumnName.Length - 2);
            }

            ColumnName = "CR_" + ColumnName;

            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim('_');
            }

            return ColumnName;
        }

        /// <summary>
        /// Runs the given DDL statement against the repository's database. Oracle, SQL Server and
        /// PostgreSQL repositories go through DBManager, looked up by Display_name. Any other type
        /// is treated as a local SQLite file whose name combines tp_id and tc_id, so each pair of
        /// ids has its own file. Any exception is caught and logged, so a failing statement, such
        /// as dropping an absent table, does not interrupt the caller. Nothing is returned to say
        /// whether the statement ran.
        /// </summary>
        private static void DropTable(string srctable_ddl, Repository repository, int tc_id, int tp_id)
        {
            try
            {
                if (repository.DBType == Selvivik.Entities.SupportedDBType.Oracle ||
                    repository.DBType == Selvivik.Entities.SupportedDBType.SqlServer ||
                    repository.DBType == Selvivik.Entities.SupportedDBType.PostgreSql)
                {
                    // Registration comes first because the following lookup reads the entry by
                    // Display_name.
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    int comparestatus = DB.ExecuteNonQuery(db, srctable_ddl);
                }
                else
                {
                    // For tp_id 7 and tc_id 12 the file is Database\SelvivikSQLLite7_12.db under
                    // the application directory.
                    string local_db_file = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                    string connString = "Data Source=" + local_db_file.ToString() + ";Version=3;New=False;Compress=True;";
                    using (SQLiteConnection conn = new SQLiteConnection(connString))
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        conn.Open();
                        command.CommandText = srctable_ddl;
                        command.ExecuteNonQuery();
                        // The connection is closed explicitly with any error ignored; disposal at
                        // the end of the using block closes it in any case.
                        try
                        {
                            conn.Close();
                        }
                        catch
                        { }
                    }
                }

            }
            catch (Exception)
            {
                // Logged at Info level and without the DDL text, unlike the WorkschemaModel
                // overload below, which includes the statement.
                Logger4Net.Write(LogLevel.Info, "Error while dropping table");
            }

        }

        /// <summary>
        /// Runs the DDL through DBManager using the work schema's Display_name, whatever its
        /// database type, and logs a failure together with the statement text.
        /// </summary>
        private static void DropTable(string srctable_ddl , WorkschemaModel workschema ,int tc_id, int tp_id)
        {
            try
            {
                DBManager.AddDatabase(workschema);
                Database db = DBManager.Databases[workschema.Display_name];
                int comparestatus = DB.ExecuteNonQuery(db, srctable_ddl);
            }
            catch (Exception)
            {
                Logger4Net.Write(LogLevel.Info, "Error while dropping table " + srctable_ddl);
            }

        }
       

        /// <summary>
        /// Builds Oracle queries that list each join-key combination occurring more than once in
        /// the source and target tables, with its row count in a column named cnt. Columns are
        /// paired by position: target entry i is read whenever source entry i is mapped or is a
        /// join column. The target collection must therefore be at least as long as the source and
        /// in the same order, or ElementAt throws. Only the source entry's Is_Join decides whether
        /// a column is a join column.
        /// </summary>
        public static Queries GenerateOracleDuplicateQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();
            StringBuilder selectList_Source = new StringBuilder("");
            StringBuilder selectList_Target = new StringBuilder("");

            StringBuilder joinSelectList_Source = new StringBuilder("");
            StringBuilder joinSelectList_Target = new StringBuilder("");

            StringBuilder grpSelectList_Source = new StringBuilder("");
            StringBuilder grpSelectList_Target = new StringBuilder("");

            StringBuilder joinGrpSelectList_Source = new StringBuilder("");
            StringBuilder joinGrpSelectList_Target = new StringBuilder("");

            string src_expr = "";
            string target_expr = "";
            string grp_src_expr = "";
            string grp_target_expr = "";
            // Every mapped or join column goes into the full select and group lists. Join columns
            // also go into the separate join lists, and those are the lists the final queries use
            // whenever any join column exists.
            for (var i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn m = sourceMappingCollection.ElementAt(i);

                if (m.Is_Mapped || m.Is_Join)
                {
                    // Values are compared after TRIM, so "ABC " and "ABC" fall in the same group
                    // and count as duplicates. Column names are double-quoted, so they must match
                    // the stored identifier's case exactly, while the table name is inserted
                    // unquoted.
                    src_expr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    target_expr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    grp_src_expr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    grp_target_expr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    if (i != 0)
                    {
                        selectList_Source.Append(",");
                        selectList_Target.Append(",");

                        grpSelectList_Source.Append(",");
                        grpSelectList_Target.Append(",");
                    }

                    selectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    grpSelectList_Source.Append(grp_src_expr);
                    grpSelectList_Target.Append(grp_target_expr);

                    // The join lists place commas by checking whether the list is empty rather
                    // than by index. They therefore never start with a separator, even when the
                    // first join column is not at position 0.
                    if (m.Is_Join)
                    {
                        if (string.IsNullOrEmpty(joinSelectList_Source.ToString()))
                        {
                            joinSelectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append(src_expr);
                        }
                        else
                        {
                            joinSelectList_Source.Append("," + src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append("," + src_expr);
                        }

                        if (string.IsNullOrEmpty(joinSelectList_Target.ToString()))
                        {
                            joinSelectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append(target_expr);
                        }
                        else
                        {
                            joinSelectList_Target.Append("," + target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append("," + target_expr);
                        }
                    }
                }
            }

            // Queries are produced only when at least one source column is a join column;
            // otherwise both strings are empty and no duplicate check is run.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                // Example with join columns ID and CODE on table ORDERS: Select TRIM(A."ID") as
                // "ID",TRIM(A."CODE") as "CODE", COUNT(*) cnt from ORDERS A GROUP BY
                // TRIM(A."ID"),TRIM(A."CODE") HAVING count(*)>1. Rows whose keys are NULL form one
                // group under GROUP BY, so several such rows are also reported.
                queries.DuplicateQuerySource = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Source.ToString())) ? selectList_Source : joinSelectList_Source)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Source_Table_Name + " " + "A GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Source.ToString())) ? grpSelectList_Source : joinGrpSelectList_Source)
                                     + " HAVING count(*)>1";

                // The target query mirrors the source one, using alias B and the target column
                // names at the same positions.
                queries.DuplicateQueryTarget = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Target.ToString())) ? selectList_Target : joinSelectList_Target)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Target_Table_Name + " " + "B GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Target.ToString())) ? grpSelectList_Target : joinGrpSelectList_Target)
                                     + " HAVING count(*)>1";
            }
            else
            {
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }

            return queries;
        }

        /// <summary>
        /// Same construction as the Oracle builder, for SQL Server. Pairing by position, grouping
        /// by join columns only and the empty result without join columns all carry over.
        /// </summary>
        public static Queries GenerateSqlServerDuplicateQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();
            StringBuilder selectList_Source = new StringBuilder("");
            StringBuilder selectList_Target = new StringBuilder("");

            StringBuilder joinSelectList_Source = new StringBuilder("");
            StringBuilder joinSelectList_Target = new StringBuilder("");

            StringBuilder grpSelectList_Source = new StringBuilder("");
            StringBuilder grpSelectList_Target = new StringBuilder("");

            StringBuilder joinGrpSelectList_Source = new StringBuilder("");
            StringBuilder joinGrpSelectList_Target = new StringBuilder("");

            string src_expr = "";
            string target_expr = "";
            string grp_src_expr = "";
            string grp_target_expr = "";
            for (var i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn m = sourceMappingCollection.ElementAt(i);

                if (m.Is_Mapped || m.Is_Join)
                {
                    // Trimming on both sides is written as RTRIM(LTRIM(...)). Double-quoted column
                    // names are read as identifiers only while the connection has
                    // QUOTED_IDENTIFIER on.
                    src_expr = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    target_expr = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    grp_src_expr = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    grp_target_expr = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    if (i != 0)
                    {
                        selectList_Source.Append(",");
                        selectList_Target.Append(",");

                        grpSelectList_Source.Append(",");
                        grpSelectList_Target.Append(",");
                    }

                    selectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    grpSelectList_Source.Append(grp_src_expr);
                    grpSelectList_Target.Append(grp_target_expr);

                    if (m.Is_Join)
                    {
                        if (string.IsNullOrEmpty(joinSelectList_Source.ToString()))
                        {
                            joinSelectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append(src_expr);
                        }
                        else
                        {
                            joinSelectList_Source.Append("," + src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append("," + src_expr);
                        }

                        if (string.IsNullOrEmpty(joinSelectList_Target.ToString()))
                        {
                            joinSelectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append(target_expr);
                        }
                        else
                        {
                            joinSelectList_Target.Append("," + target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append("," + target_expr);
                        }
                    }
                }
            }

            // As in the Oracle builder, any source join column turns the queries on. The select
            // list then holds only the join columns plus cnt, and the table name is appended
            // exactly as stored in the model.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                queries.DuplicateQuerySource = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Source.ToString())) ? selectList_Source : joinSelectList_Source)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Source_Table_Name + " " + "A GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Source.ToString())) ? grpSelectList_Source : joinGrpSelectList_Source)
                                     + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Target.ToString())) ? selectList_Target : joinSelectList_Target)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Target_Table_Name + " " + "B GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Target.ToString())) ? grpSelectList_Target : joinGrpSelectList_Target)
                                     + " HAVING count(*)>1";
            }
            else
            {
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }

            return queries;
        }

        /// <summary>
        /// Same construction for SQLite. The generated text is identical to the Oracle builder's,
        /// since SQLite also accepts TRIM and double-quoted identifiers.
        /// </summary>
        public static Queries GenerateSQLiteDuplicateQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();
            StringBuilder selectList_Source = new StringBuilder("");
            StringBuilder selectList_Target = new StringBuilder("");

            StringBuilder joinSelectList_Source = new StringBuilder("");
            StringBuilder joinSelectList_Target = new StringBuilder("");

            StringBuilder grpSelectList_Source = new StringBuilder("");
            StringBuilder grpSelectList_Target = new StringBuilder("");

            StringBuilder joinGrpSelectList_Source = new StringBuilder("");
            StringBuilder joinGrpSelectList_Target = new StringBuilder("");

            string src_expr = "";
            string target_expr = "";
            string grp_src_expr = "";
            string grp_target_expr = "";
            for (var i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn m = sourceMappingCollection.ElementAt(i);

                if (m.Is_Mapped || m.Is_Join)
                {
                    // TRIM without a second argument removes spaces only, so tabs or line breaks
                    // at the ends stay part of the grouped value.
                    src_expr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    target_expr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    grp_src_expr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    grp_target_expr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    if (i != 0)
                    {
                        selectList_Source.Append(",");
                        selectList_Target.Append(",");

                        grpSelectList_Source.Append(",");
                        grpSelectList_Target.Append(",");
                    }

                    selectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    grpSelectList_Source.Append(grp_src_expr);
                    grpSelectList_Target.Append(grp_target_expr);

                    if (m.Is_Join)
                    {
                        if (string.IsNullOrEmpty(joinSelectList_Source.ToString()))
                        {
                            joinSelectList_Source.Append(src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append(src_expr);
                        }
                        else
                        {
                            joinSelectList_Source.Append("," + src_expr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Source.Append("," + src_expr);
                        }

                        if (string.IsNullOrEmpty(joinSelectList_Target.ToString()))
                        {
                            joinSelectList_Target.Append(target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append(target_expr);
                        }
                        else
                        {
                            joinSelectList_Target.Append("," + target_expr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinGrpSelectList_Target.Append("," + target_expr);
                        }
                    }
                }
            }

            // A cnt above one is what marks a key as duplicated; a table whose join keys are all
            // unique returns no rows.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                queries.DuplicateQuerySource = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Source.ToString())) ? selectList_Source : joinSelectList_Source)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Source_Table_Name + " " + "A GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Source.ToString())) ? grpSelectList_Source : joinGrpSelectList_Source)
                                     + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = @"Select " + ((string.IsNullOrEmpty(joinSelectList_Target.ToString())) ? selectList_Target : joinSelectList_Target)
                                     + ", COUNT(*) cnt"
                                     + " from "
                                     + dataCompareModel.Target_Table_Name + " " + "B GROUP BY "
                                     + ((string.IsNullOrEmpty(joinGrpSelectList_Target.ToString())) ? grpSelectList_Target : joinGrpSelectList_Target)
                                     + " HAVING count(*)>1";
            }
            else
            {
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }

            return queries;
        }
    }
}
