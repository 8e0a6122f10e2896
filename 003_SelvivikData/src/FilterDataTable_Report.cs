/*
 * Compares a benchmark DataTable with a result DataTable and sorts the rows into matched and
 * unmatched report tables whose cells are all strings. DiffCompareTables is the entry point. It
 * builds one report layout from both tables, and then GetBMorRES_UnmatchedRecords uses set
 * differences to split the rows into benchmark-only, result-only and shared rows. Benchmark-only
 * rows are then paired with result-only rows: CreateDynamicChildQuery picks candidates by exact
 * text on the key columns, CreateDynamicFilterQuery narrows them with percentage ranges, and
 * GetDifferenceRecords writes Benchmark, Result and Outcome text for each cell. The report tables
 * are instance state that these methods share, and each DiffCompareTables call replaces them.
 */
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Selvivik.Data
{
    public class FilterDataTable_Report
    {
        /// <summary>
        /// Holds report rows whose every compared cell passed. Cells hold the
        /// Benchmark/Result/Outcome text from GetDifferenceRecords, or the raw value for rows found
        /// unchanged in both tables. DiffCompareTables replaces this table on each call.
        /// </summary>
        private DataTable _dt_Matched = new DataTable();

        public DataTable dt_Matched
        {
            get { return _dt_Matched; }
            set { _dt_Matched = value; }
        }

        /// <summary>
        /// Holds rows with at least one failing cell and rows present in only one of the two
        /// tables. Comparison_Result names the group each row belongs to.
        /// </summary>
        private DataTable _dt_UnMatched = new DataTable();

        public DataTable dt_UnMatched
        {
            get { return _dt_UnMatched; }
            set { _dt_UnMatched = value; }
        }

        /// <summary>
        /// Gets the same report layout as the other two tables on each DiffCompareTables call, and
        /// is renamed and passed through the distinct step along with them.
        /// </summary>
        private DataTable _dt_Differences = new DataTable();

        public DataTable dt_Differences
        {
            get { return _dt_Differences; }
            set { _dt_Differences = value; }
        }

        /// <summary>
        /// Builds a DataTable.Select filter that finds the candidate result rows for one benchmark
        /// row. When any setting is marked Is_Primary, only primary columns take part. Otherwise
        /// every shared column takes part. A non-string column with a nonzero Var_Percentage adds
        /// no condition here, because its tolerance is checked later by CreateDynamicFilterQuery
        /// and GetDifferenceRecords. A column with no matching setting reads as not primary and
        /// with a zero tolerance.
        /// </summary>
        private string CreateDynamicChildQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string retStr = string.Empty;
            // Only columns whose names appear in both tables take part. string[].Contains is
            // case-sensitive, so 'Amount' and 'amount' count as different columns here, even
            // though the settings lookups below ignore case.
            string[] targetColumns = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();

            int i = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (targetColumns.Contains(dc.ColumnName))
                {
                    var val = parentrow[dc];
                    int var_Percentage = 0;
                    // Whether any setting is primary decides the mode for the whole query. A
                    // single primary setting anywhere drops every non-primary column from the
                    // candidate search.
                    if (runSettings.Where(r => r.Is_Primary).Count() > 0)
                    {
                        bool Is_Primary = false;
                        // This lookup runs for every shared column, string ones included. A column
                        // with no matching setting row is not primary.
                        bool.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out Is_Primary);
                        if (Is_Primary)
                        {
                            // A primary setting exists whenever this branch runs, so
                            // runSettings.Count is above zero and only the column type decides.
                            // Primary string columns are always matched exactly, whatever their
                            // Var_Percentage.
                            if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                            {
                                // Settings are matched by lower-cased, trimmed name, and the first
                                // match wins if names repeat. int.TryParse accepts whole numbers
                                // only, so a tolerance whose text is 2.5 reads as 0 and the column
                                // is matched exactly.
                                int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_Percentage);
                                if (Convert.ToInt32(var_Percentage) == 0)
                                {
                                    // DBNull turns into empty text, so a null or empty benchmark
                                    // cell matches a result cell that is null, empty or blank
                                    // after trimming. A non-empty cell must equal the trimmed text
                                    // of the result cell, so benchmark 42 matches the text ' 42 '.
                                    if (!string.IsNullOrEmpty(val.ToString()))
                                        retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "' and ";
                                    else
                                        retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                                }
                                //BasedOnVariance return empty condition
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(val.ToString()))
                                    retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "' and ";
                                else
                                    retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                            }
                        }
                    }
                    else
                    {
                        // With no primary settings every shared column is searched. An empty
                        // runSettings makes every column, numeric or not, an exact text match.
                        if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                        {
                                int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_Percentage);
                            if (Convert.ToInt32(var_Percentage) == 0)
                            {
                                if (!string.IsNullOrEmpty(val.ToString()))
                                    retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "' and ";
                                else
                                    retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                            }
                            //BasedOnVariance return empty condition
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(val.ToString()))
                                retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "' and ";
                            else
                                retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                        }
                    }
                    
                }
                i++;
            }
            // Each condition ends with ' and ', so the last five characters are cut. When no
            // column adds a condition the query stays empty, and DataTable.Select with an empty
            // filter returns every row, so every result row becomes a candidate.
            if (retStr.EndsWith(" and "))
                retStr = retStr.Substring(0, retStr.Length - 5);

            return retStr;
        }
        /// <summary>
        /// Builds a filter that requires every column shared by both tables to be equal as trimmed
        /// text, with no settings and no tolerance. CompareTables uses it to test whether a row of
        /// its first table has any exact counterpart in its second.
        /// </summary>
        private string CreateChildQuery(DataSet ds, DataRow parentrow)
        {
            string retStr = string.Empty;
            string[] targetColumns = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (targetColumns.Contains(dc.ColumnName))
                {
                    var val = parentrow[dc];
                    if (!string.IsNullOrEmpty(val.ToString()))
                        retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(val.ToString()) + "' and ";
                    else
                        retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                }
            }
            if (retStr.EndsWith(" and "))
                retStr = retStr.Substring(0, retStr.Length - 5);

            return retStr;
        }
        /// <summary>
        /// Builds the filter that narrows candidate rows by tolerance. It ignores Is_Primary and
        /// matches zero-tolerance and string columns as trimmed text. Each numeric column with a
        /// nonzero Var_Percentage becomes a closed range around the benchmark value.
        /// GetUnMatchedRecords applies it only to the candidates that CreateDynamicChildQuery
        /// found.
        /// </summary>
        private string CreateDynamicFilterQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string retStr = string.Empty;
            string[] targetColumns = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();

            int i = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (targetColumns.Contains(dc.ColumnName))
                {
                    var val = parentrow[dc];
                    int var_Percentage = 0;

                    // An empty runSettings sends every column to the text branch below, so no
                    // ranges are built.
                    if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                    {
                        int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_Percentage);
                        if (Convert.ToInt32(var_Percentage) == 0)
                        {
                            if (!string.IsNullOrEmpty(val.ToString()))
                                retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(val.ToString()) + "' and ";
                            else
                                retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                        }
                        else
                        {
                            // The band is value ± value × percent / 100. Benchmark 200 with 5
                            // gives 190 to 210. Benchmark 0 gives 0 to 0, so only an exact zero
                            // passes that column.
                            double var_start_value = GetDoubleValue(val) - ((GetDoubleValue(val)) * (GetDoubleValue(var_Percentage)) / 100);
                            double var_end_value = GetDoubleValue(val) + ((GetDoubleValue(val)) * (GetDoubleValue(var_Percentage)) / 100);

                            // For a negative value the start lies above the end (-200 with 5 gives
                            // -190 and -210), so the comparison signs swap and the range stays
                            // between -210 and -190.
                            if (GetDoubleValue(val) < 0)
                                retStr += "[" + dc.ColumnName + "]<=(" + var_start_value + " ) and [" + dc.ColumnName + "]>=(" + var_end_value + ") and ";
                            else
                                retStr += "[" + dc.ColumnName + "]>=(" + var_start_value + " ) and [" + dc.ColumnName + "]<=(" + var_end_value + ") and ";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(val.ToString()))
                            retStr += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "' and ";
                        else
                            retStr += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(val.ToString()) + "') and ";
                    }
                }
                i++;
            }
            
            if (retStr.EndsWith(" and "))
                retStr = retStr.Substring(0, retStr.Length - 5);

            return retStr;
        }
        /// <summary>
        /// Builds the empty report layout. All benchmark columns come first, then each result
        /// column not already present, inserted at its position in the result table. Every column
        /// is string-typed, spaces in names become underscores, and Comparison_Result goes last.
        /// Example: benchmark [Id, Name] and result [Id, Score, Name] give [Id, Score, Name,
        /// Comparison_Result].
        /// </summary>
        private DataTable DesignResultTable(DataSet ds)
        {
            DataTable dt = new DataTable();
            
            try
            {
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                        // Every report column is string because its cells hold either the raw
                        // value or the multi-line Benchmark/Result/Outcome text.
                        dt.Columns.Add(ds.Tables[0].Columns[j].ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                }
                foreach (DataColumn col in ds.Tables[1].Columns)
                {
                    if (!dt.Columns.Contains(col.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn var_new_col = new DataColumn(col.ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                        dt.Columns.Add(var_new_col);
                        // Two benchmark columns such as 'A B' and 'A_B' map to the same report
                        // name. Adding the second throws, and the empty catch below then stops
                        // adding columns, keeping those added so far. Comparison_Result is still
                        // appended after the catch.
                        var_new_col.SetOrdinal(col.Ordinal);
                    }
                }
            }
            catch { }
            dt.Columns.Add("Comparison_Result");
            return dt;
        }
        /// <summary>
        /// Builds the same layout as the one-argument overload, taken from ds.
        /// </summary>
        private DataTable DesignResultTable(string[] var_value, DataSet ds)
        {
            DataTable dt = new DataTable();
            
            try
            {
                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    dt.Columns.Add(ds.Tables[0].Columns[j].ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                }
                foreach (DataColumn col in ds.Tables[1].Columns)
                {
                    if (!dt.Columns.Contains(col.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn var_new_col = new DataColumn(col.ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                        dt.Columns.Add(var_new_col);
                        var_new_col.SetOrdinal(col.Ordinal);
                    }
                }
            }
            catch { }
            dt.Columns.Add("Comparison_Result");
            return dt;
        }

        /// <summary>
        /// Compares first (benchmark) with second (result) and returns counts, status and the
        /// matched and unmatched report tables. Errors do not escape: they are logged,
        /// SuccessfullyCompared is false and ErrMsg holds the exception message, while the report
        /// tables keep whatever rows were added before the failure.
        /// </summary>
        public CompareResults DiffCompareTables(DataTable first, DataTable second, RunSettingsCollection runSettings)
        {
            CompareResults returnCResults = new CompareResults();

            int var_compared_rowCount = 0;
            bool var_SuccessfullyCompared = false;
            string var_ErrorMessage = string.Empty;
            dt_Matched = new System.Data.DataTable("Matched");
            dt_UnMatched = new System.Data.DataTable("UnMatched");
            dt_Differences = new System.Data.DataTable("Differences");
            
            try
            {
                // The caller's tables are renamed in place, and the copies below carry these
                // distinct names into the DataSet.
                first.TableName = "FirstTable";
                second.TableName = "SecondTable";
                

                using (DataSet ds = new DataSet())
                {
                    // Copies are added because a DataTable can belong to only one DataSet at a
                    // time.
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });
                    DataTable var_ResultsCheck = DesignResultTable(ds);
                    // The three report tables share one layout, so rows for any of them can be
                    // filled with the same underscore column names.
                    dt_Matched = var_ResultsCheck.Clone();
                    dt_UnMatched = var_ResultsCheck.Clone();
                    dt_Differences = var_ResultsCheck.Clone();

                    // The comparison reads the caller's first and second directly. The DataSet
                    // here only supplies the layout.
                    GetBMorRES_UnmatchedRecords(first, second, ref var_compared_rowCount, ref  runSettings);
                   
                }
                var_SuccessfullyCompared = true;
                var_ErrorMessage = "COMPLETED";
            }

            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                var_SuccessfullyCompared = false;
                var_ErrorMessage = ex.Message;
            }
            
            dt_Matched.TableName = "Matched";
            dt_UnMatched.TableName = "UnMatched";
            dt_Differences.TableName = "Differences";
            // ToTable(true) keeps only rows that are distinct across all columns, so report rows
            // produced twice with identical text collapse into one. It returns new tables, so the
            // properties are reassigned.
            dt_Matched = dt_Matched.DefaultView.ToTable(true);
            dt_UnMatched = dt_UnMatched.DefaultView.ToTable(true);
            dt_Differences = dt_Differences.DefaultView.ToTable(true);
            returnCResults = new CompareResults
            {
                ComparedRows = var_compared_rowCount,
                ErrMsg = var_ErrorMessage,
                IsDataEqual = true,
                SuccessfullyCompared = var_SuccessfullyCompared,
                dtUnMatched = dt_UnMatched,
                dtMatched = dt_Matched
            };
            // Only the unmatched table decides equality. Ten matched rows and no unmatched rows
            // leave IsDataEqual true. A single unmatched row of any kind, including a row present
            // in only one table, makes it false.
            if (dt_UnMatched.Rows.Count > 0)
            {
                returnCResults.IsDataEqual = false;
            }
            return returnCResults;
        }

        /// <summary>
        /// Splits the rows into benchmark rows with no equal result row, result rows with no equal
        /// benchmark row, and benchmark rows that do have an equal result row. GetUnMatchedRecords
        /// first pairs the leftover rows of both tables, and then the three sets are written to the
        /// report tables.
        /// </summary>
        private void GetBMorRES_UnmatchedRecords(DataTable first, DataTable second, ref int compared_rowCount, ref RunSettingsCollection runSettings)
        {

            //Get benchmark records
            IEqualityComparer<DataRow> result1 = System.Data.DataRowComparer.Default;
            //Get result records
            IEqualityComparer<DataRow> result2 = System.Data.DataRowComparer.Default;

            //Get matched records
            IEqualityComparer<DataRow> result3 = System.Data.DataRowComparer.Default;
            DataTable benchmarkTable = new DataTable();
            DataTable resultTable = new DataTable();
            DataTable commonTable = new DataTable();
            // DataRowComparer.Default is swapped for a custom comparer when
            // CheckEnumeration.CompareStruture reports that the layouts differ.
            if (!CheckEnumeration.CompareStruture(first, second))
            {
                var comparer = new CustomRowComparerOne();
                result1 = comparer;
            }
                // Except is a set difference, so two identical benchmark rows that lack a result
                // counterpart yield one row here.
                var r1 = first.AsEnumerable().Except(second.AsEnumerable(), result1);
            // CopyToDataTable throws on an empty sequence, so the copy is made only when the check
            // passes. Otherwise benchmarkTable stays a table with no columns and no rows.
            if (!CheckEnumeration.IsNullOrEmpty(r1))
                benchmarkTable = r1.CopyToDataTable();
            if (!CheckEnumeration.CompareStruture(second, first))
            {
                var comparer2 = new CustomRowComparerTwo();
                result2 = comparer2;
            }
            // These are the result-only rows, the rows of second with no equal row in first.
            var r2 = second.AsEnumerable().Except(first.AsEnumerable(), result2);
            if (!CheckEnumeration.IsNullOrEmpty(r2))
                resultTable = r2.CopyToDataTable();
            
            if (!CheckEnumeration.CompareStruture(first, benchmarkTable))
            {
                var comparer3 = new CustomRowComparerCommon();
                result3 = comparer3;
            }
            // Removing the benchmark-only rows from first leaves the benchmark rows that have an
            // equal row in second, again distinct under the comparer.
            var r3 = first.AsEnumerable().Except(benchmarkTable.AsEnumerable(), result3);

            if (!CheckEnumeration.IsNullOrEmpty(r3))
                commonTable = r3.CopyToDataTable();
            

            using (DataSet ds = new DataSet())
            {
                // benchmarkTable becomes table 0 and resultTable table 1. The query builders and
                // GetUnMatchedRecords read the tables by these positions.
                ds.Tables.AddRange(new DataTable[] { benchmarkTable.Copy(), resultTable.Copy() });
                DataTable dTable_ResultsCheck = ds.Tables[0].Clone();
                GetUnMatchedRecords(ref compared_rowCount, runSettings, ds, ref dTable_ResultsCheck);

            }
            

            DataRow dr_Matched = null;
            DataRow dr_UnMatched = null;
            // Rows found in both tables are copied into the report as raw values. Report column
            // names are the source names with spaces turned into underscores, as in
            // DesignResultTable.
            foreach (DataRow parentrow in commonTable.Rows)
            {
                bool dataMatched = true;

                dr_Matched = dt_Matched.NewRow();

                dr_UnMatched = dt_UnMatched.NewRow();
                for (int ColI = 0; ColI < first.Columns.Count; ColI++)
                {
                    DataColumn dc = first.Columns[ColI];
                    // commonTable is made from first's rows, so its columns come from first. A
                    // column it lacks gets DBNull and sends the row to dt_UnMatched instead.
                    if (parentrow.Table.Columns.Contains(dc.ColumnName))
                    {
                        dr_Matched[dc.ColumnName.Replace(' ', '_')] = parentrow[dc.ColumnName];
                        dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = parentrow[dc.ColumnName];
                    }
                    else
                    {
                        try
                        {
                            dr_Matched[dc.ColumnName.Replace(' ', '_')] = DBNull.Value;
                            dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = DBNull.Value;
                        }
                        catch { }
                        dataMatched = false;
                    }
                }
                if (dataMatched)
                {
                    dr_Matched["Comparison_Result"] = "Data Matched";
                    dt_Matched.Rows.Add(dr_Matched);
                }
                else
                {
                    dr_UnMatched["Comparison_Result"] = "Differences";
                    dt_UnMatched.Rows.Add(dr_UnMatched);
                }
                compared_rowCount = compared_rowCount + 1;
            }
            // Counts the rows labelled plain 'Differences' at this point, including those
            // GetUnMatchedRecords added, and writes the count into each label. Three such rows
            // each become 'Differences (3)'.
            int var_diffrows_count = dt_UnMatched.Select("Comparison_Result ='Differences'").Count();
            dt_UnMatched.Select("Comparison_Result ='Differences'").ToList().ForEach(p => p.SetField<string>("Comparison_Result", "Differences (" + var_diffrows_count + ")"));
            // Every benchmark-only row is also listed here on its own, whether or not
            // GetUnMatchedRecords found candidate result rows for it. The label carries the size
            // of benchmarkTable, so with 4 rows each label ends in '(4)'.
            foreach (DataRow parentrow in benchmarkTable.Rows)
            {
                dr_UnMatched = dt_UnMatched.NewRow();
                for (int ColI = 0; ColI < first.Columns.Count; ColI++)
                {
                    DataColumn dc = first.Columns[ColI];
                    // Values are copied by name, and report columns the row lacks stay DBNull.
                    if (parentrow.Table.Columns.Contains(dc.ColumnName))
                    {
                        dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = parentrow[dc.ColumnName];
                    }
                }
                dr_UnMatched["Comparison_Result"] = "Records that exist in Benchmark and not in Result (" + benchmarkTable.Rows.Count + ")";
                dt_UnMatched.Rows.Add(dr_UnMatched);
                compared_rowCount = compared_rowCount + 1;
            }
            // Result-only rows are filled from second's columns, so report columns that exist only
            // in the benchmark stay DBNull.
            foreach (DataRow parentrow in resultTable.Rows)
            {
                dr_UnMatched = dt_UnMatched.NewRow();
                for (int ColI = 0; ColI < second.Columns.Count; ColI++)
                {
                    DataColumn dc = second.Columns[ColI];
                    if (parentrow.Table.Columns.Contains(dc.ColumnName))
                    {
                        dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = parentrow[dc.ColumnName];
                    }
                }
                dr_UnMatched["Comparison_Result"] = "Records that exist in Result and not in Benchmark (" + resultTable.Rows.Count + ")";
                dt_UnMatched.Rows.Add(dr_UnMatched);
                compared_rowCount = compared_rowCount + 1;
            }
        }

        /// <summary>
        /// Merges dt2 into dt1 and then returns dt1's pending changes. GetChanges returns null when
        /// dt1 has none. MissingSchemaAction.Error throws if dt2 has a column that dt1 lacks.
        /// </summary>
        public static DataTable CompareTwoDataTable(DataTable dt1, DataTable dt2)
        {
            // dt1 itself changes: dt2's rows are merged into it, matched by primary key when dt1
            // has one and appended otherwise, before the changes are read.
            dt1.Merge(dt2, false, MissingSchemaAction.Error);

            System.Data.DataTable dt3 = dt1.GetChanges();
            return dt3;
        }

        /// <summary>
        /// Pairs each benchmark-only row (table 0 of ds) with result-only rows (table 1) and passes
        /// the pairs to GetDifferenceRecords. The query builders read ds.Tables[0] and
        /// ds.Tables[1], so both tables must sit in that order in the DataSet.
        /// </summary>
        private void GetUnMatchedRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, ref DataTable dTable_ResultsCheck)
        {
            try
            {
                foreach (DataRow parentrow in ds.Tables[0].Rows)
                {
                    // childrow finds candidates by exact text on the key columns chosen from the
                    // settings. matchrow adds the tolerance ranges and is applied only to those
                    // candidates.
                    string childrow = CreateDynamicChildQuery(runSettings, ds, parentrow);
                    string matchrow = CreateDynamicFilterQuery(runSettings, ds, parentrow);
                    DataRow[] drs = null;
                    // A benchmark row with no candidate produces nothing here. It still reaches
                    // dt_UnMatched through the benchmark-only loop in GetBMorRES_UnmatchedRecords.
                    drs = ds.Tables[1].Select(childrow);
                    if (drs != null)
                        if (drs.Count() > 0)
                        {
                            DataRow[] drsmatched = null;
                            try
                            {
                                // The candidates are copied into a standalone table so the
                                // tolerance filter sees only them. If that filter cannot be
                                // evaluated, the exception is logged and every candidate counts as
                                // within tolerance.
                                drsmatched = drs.CopyToDataTable().DefaultView.ToTable().Select(matchrow);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                drsmatched = drs.CopyToDataTable().DefaultView.ToTable().AsEnumerable().ToArray();
                            }
                            // Candidates inside the tolerance are reported first. Each goes to
                            // dt_Matched or dt_UnMatched according to its cell outcomes.
                            GetDifferenceRecords(ref compared_rowCount, runSettings, ds, parentrow, drsmatched, ref dTable_ResultsCheck);

                            DataTable var_unmatched_table = ds.Tables[1].Clone();
                            // When every candidate passed the range filter, both sets hold the
                            // same rows and CompareTables returns none, so nothing more is
                            // reported. Otherwise all candidates, including those just reported,
                            // go through GetDifferenceRecords again. Identical report rows are
                            // later merged by ToTable(true) in DiffCompareTables.
                            if (drsmatched.Count() > 0 && drs.Count() == drsmatched.Count())
                            {
                                var_unmatched_table = CompareTables(drs.CopyToDataTable(), drsmatched.CopyToDataTable());
                            }
                            else
                            {
                                var_unmatched_table = drs.CopyToDataTable();
                            }
                            GetDifferenceRecords(ref compared_rowCount, runSettings, ds, parentrow, var_unmatched_table.Select(), ref dTable_ResultsCheck);
                        }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later benchmark rows are not paired. It is only
                // logged.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes one report row per row of dr_array, comparing it cell by cell with parentrow.
        /// Each benchmark column gets ' Benchmark : b', ' Result : r', optionally ' Variance : v %
        /// ', and ' Outcome : Pass' or 'Fail' on separate lines. One Fail sends the row to
        /// dt_UnMatched as 'Differences', otherwise it goes to dt_Matched as 'Data Matched'.
        /// compared_rowCount grows by one per row.
        /// </summary>
        private void GetDifferenceRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, DataRow parentrow, DataRow[] dr_array, ref DataTable dTable_ResultsCheck)
        {
            DataRow dr_Matched = null;
            DataRow dr_UnMatched = null;
            foreach (DataRow row in dr_array)
            {
                bool dataMatched = true;
                dTable_ResultsCheck.ImportRow(row);
                // Both report rows are filled in parallel, and only one of them is added once all
                // columns are done.
                dr_Matched = dt_Matched.NewRow();
                dr_UnMatched = dt_UnMatched.NewRow();
                for (int ColI = 0; ColI < ds.Tables[0].Columns.Count; ColI++)
                {

                    DataColumn dc = ds.Tables[0].Columns[ColI];
                    int var_Percentage = 0;//for every column
                    bool Is_Primary = false;
                    // The Is_Primary value read here does not change the outcome below. A column
                    // with no matching setting reads as not primary.
                    bool.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out Is_Primary);
                    if (runSettings.Count > 0)
                    {
                        // The tolerance passes through GetDoubleValue, Math.Abs and int.TryParse.
                        // -5 becomes 5, while 2.5 fails the whole-number parse and becomes 0,
                        // which selects the text comparison below.
                        int.TryParse(Math.Abs(GetDoubleValue(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString())).ToString(), out var_Percentage);

                        if (Convert.ToInt32(var_Percentage) == 0)
                        {
                            if (parentrow.Table.Columns.Contains(dc.ColumnName))
                            {
                                string strDiffrence = string.Empty;
                                string value = string.Empty;
                                string benchmark_val = string.Empty;
                                string result_val = string.Empty;
                                if (parentrow.Table.Columns.Contains(dc.ColumnName))
                                {
                                    benchmark_val = parentrow[dc].ToString();
                                }
                                if (row.Table.Columns.Contains(dc.ColumnName))
                                {
                                    // row comes from the result table, so it is indexed by name.
                                    // The DataRow indexer throws when given a DataColumn of
                                    // another table.
                                    result_val = row[dc.ColumnName].ToString();
                                }
                                // The text comparison ignores case and surrounding blanks, so '
                                // abc' against 'ABC' passes.
                                if (string.Compare(benchmark_val.ToString().ToLower().Trim(), result_val.ToString().ToLower().Trim()) != 0)
                                {
                                    strDiffrence = "Outcome : Fail";
                                    dataMatched = false;

                                }
                                else
                                {
                                    strDiffrence = "Outcome : Pass";
                                }
                                value = " Benchmark : " + benchmark_val + Environment.NewLine + " Result : " + result_val + Environment.NewLine + " " + strDiffrence;
                                dr_Matched[dc.ColumnName.Replace(' ', '_')] = value;
                                dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = value;

                            }
                            else
                            {
                                try
                                {
                                    dr_Matched[dc.ColumnName.Replace(' ', '_')] = DBNull.Value;
                                    dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = DBNull.Value;
                                }
                                catch { }
                                dataMatched = false;
                            }

                        }
                        else
                        {
                            double benchmark_val = 0;
                            double result_val = 0;
                            if (parentrow.Table.Columns.Contains(dc.ColumnName))
                            {
                                benchmark_val = GetDoubleValue(parentrow[dc]);
                            }
                            if (row.Table.Columns.Contains(dc.ColumnName))
                            {
                                result_val = GetDoubleValue(row[dc.ColumnName]);
                            }
                            // Variance is the change relative to the benchmark, in percent:
                            // benchmark 200 and result 210 give 5. Below 0.01 in magnitude the
                            // benchmark cannot serve as a divisor, so the plain difference times
                            // 100 is used instead: benchmark 0 and result 0.03 give 3.
                            double variance = ((result_val - benchmark_val) * 100) / benchmark_val;
                            if ((int)(benchmark_val * 100) == 0)
                                variance = (result_val - benchmark_val) * 100;
                            string strDiffrence = string.Empty;
                            // The limit is inclusive: a variance of exactly 5 against a tolerance
                            // of 5 passes, and 5.001 fails.
                            if (Math.Abs(variance) > var_Percentage)
                            {
                                strDiffrence = "Outcome : Fail";
                                dataMatched = false;
                            }
                            else
                            {
                                strDiffrence = "Outcome : Pass";
                            }
                            // Math.Round(variance, 3) affects only the text. The pass test above
                            // used the unrounded value.
                            string value = " Benchmark : " + benchmark_val + Environment.NewLine + " Result : " + result_val + Environment.NewLine + " Variance : " + Math.Round(variance, 3) + " % " + Environment.NewLine + " " + strDiffrence;
                            dr_Matched[dc.ColumnName.Replace(' ', '_')] = value;
                            dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = value;
                        }

                    }
                    else
                    {
                        // With no settings at all, every column, text columns included, is
                        // compared as a number with a tolerance of 0. GetDoubleValue turns text it
                        // cannot parse into 0, so a cell passes only when both parsed numbers are
                        // equal.
                        double benchmark_val = 0;
                        double result_val = 0;
                        if (parentrow.Table.Columns.Contains(dc.ColumnName))
                        {
                            benchmark_val = GetDoubleValue(parentrow[dc]);
                        }
                        if (row.Table.Columns.Contains(dc.ColumnName))
                        {
                            result_val = GetDoubleValue(row[dc.ColumnName]);
                        }
                        double variance = ((result_val - benchmark_val) * 100) / benchmark_val;
                        if ((int)(benchmark_val * 100) == 0)
                            variance = (result_val - benchmark_val) * 100;
                        string strDiffrence = string.Empty;
                        if (Math.Abs(variance) > var_Percentage)
                        {
                            strDiffrence = "Outcome : Fail";
                            dataMatched = false;
                        }
                        else
                        {
                            strDiffrence = "Outcome : Pass";
                        }
                        string value = " Benchmark : " + benchmark_val + Environment.NewLine + " Result : " + result_val + Environment.NewLine + " Variance : " + Math.Round(variance, 3) + " % " + Environment.NewLine + " " + strDiffrence;
                        dr_Matched[dc.ColumnName.Replace(' ', '_')] = value;
                        dr_UnMatched[dc.ColumnName.Replace(' ', '_')] = value;
                    }

                    try
                    {
                        // A result column absent from the benchmark always fails. Its cell shows
                        // an empty Benchmark line and the result value. Only the unmatched row is
                        // written, because such a row can never be matched.
                        foreach (DataColumn dc_child in ds.Tables[1].Columns)
                        {
                            if (!ds.Tables[0].Columns.Contains(dc_child.ColumnName))
                            {
                                var val = row[dc_child.ColumnName];
                                string value = " Benchmark : " + Environment.NewLine + " Result : " + val + Environment.NewLine + " Outcome : Fail";
                                dr_UnMatched[dc_child.ColumnName.Replace(' ', '_')] = value;
                                dataMatched = false;
                            }
                        }
                    }
                    catch { }
                    try
                    {
                        // A benchmark column absent from the result table fails the same way, with
                        // an empty Result line.
                        foreach (DataColumn dc_parent in ds.Tables[0].Columns)
                        {
                            if (!ds.Tables[1].Columns.Contains(dc_parent.ColumnName))
                            {
                                var val = parentrow[dc_parent.ColumnName];
                                string value = " Benchmark : " + val + Environment.NewLine + " Result : " + Environment.NewLine + " Outcome : Fail";
                                dr_UnMatched[dc_parent.ColumnName.Replace(' ', '_')] = value;
                                dataMatched = false;
                            }
                        }
                    }
                    catch { }
                }

                if (dataMatched)
                {
                    dr_Matched["Comparison_Result"] = "Data Matched";
                    dt_Matched.Rows.Add(dr_Matched);

                }
                else
                {
                    // GetBMorRES_UnmatchedRecords later rewrites the plain 'Differences' label
                    // with the total count.
                    dr_UnMatched["Comparison_Result"] = "Differences";
                    dt_UnMatched.Rows.Add(dr_UnMatched);
                }
                compared_rowCount = compared_rowCount + 1;
            }
        }
        /// <summary>
        /// Prepares a value for a single-quoted literal in a DataTable filter. Quotes are doubled,
        /// so O'Neil becomes O''Neil. Brackets are kept as they are. Backslashes pass
        /// through unchanged. The result is trimmed to match the TRIM(...) applied to the column
        /// side.
        /// </summary>
        private string EscapeLikeValue(string value)
        {
            var sb = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                switch (c)
                {
                    case ']':
                    case '[':
                        sb.Append(c);
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    case '\\':
                        sb.Append(c);
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Reads any value as a double using the current culture's number format. It returns 0 for
        /// null, for DBNull (whose text is empty) and for any text that does not parse, so callers
        /// cannot tell a real 0 from a missing or non-numeric value.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double returnValue = 0;
            if (val != null)
            {
                double.TryParse(val.ToString(), out returnValue);
            }
            return returnValue;
        }


        /// <summary>
        /// Returns the rows of the first table that have no matching row in the second table
        /// </summary>
        public DataTable CompareTables(DataTable first, DataTable second)
        {
            // The caller's tables are renamed in place, as in DiffCompareTables.
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";

            //Create Empty Table
            DataTable table = new DataTable("Difference");

            try
            {
               
                using (DataSet ds = new DataSet())
                {

                    //Add tables
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                    //Create columns for return table
                    for (int j = 0; j < first.Columns.Count; j++)
                    {
                        // The result keeps the first table's column names and types in order, so
                        // LoadDataRow below can take the first table's ItemArray unchanged.
                        table.Columns.Add(first.Columns[j].ColumnName, first.Columns[j].DataType);
                    }

                    //If FirstTable Row does not have child rows then Add to Return Table
                    table.BeginLoadData();

                    foreach (DataRow parentrow in ds.Tables[0].Rows)
                    {
                        DataRow[] childrows = null;
                        // Each first-table row is looked up in the second table by exact trimmed
                        // text on all shared columns. With no shared columns the query is empty,
                        // which selects every second-table row, so no row of a non-empty second
                        // table is kept.
                        string query = CreateChildQuery(ds, parentrow);
                        childrows = ds.Tables[1].Select(query);
                        if ((childrows == null) || (childrows.Length == 0))
                        {
                            // With acceptChanges true the loaded row is Unchanged. Without a
                            // primary key, each call appends a new row.
                            table.LoadDataRow(parentrow.ItemArray, true);
                        }
                    }
                    table.EndLoadData();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the table is returned with the rows loaded so far.
                Logger4Net.WriteException(ex);
            }
            return table;
        }
    }
}
