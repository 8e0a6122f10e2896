/*
 * Compares a benchmark DataTable with a result DataTable row by row and sorts the outcome into
 * matched and unmatched tables held on the instance. DiffCompareTables is the entry point: it
 * builds an all-string result schema, then GetBMorRES_UnmatchedRecords uses set difference to
 * split rows into those present on both sides and those present on one side only. Benchmark-only
 * rows are paired with result-only rows through DataTable.Select filters built by the
 * Create...Query methods, where key columns must match as trimmed text and non-string columns with
 * a configured percentage may differ within that tolerance. GetDifferenceRecords then compares
 * each pair column by column, writes pass or fail text per cell, and adds the row to dt_Matched or
 * dt_UnMatched. The table properties are replaced on each DiffCompareTables call, so they must be
 * read after it returns.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    public class FilterDataTable_DashboardPrompts
    {
	    #region Properties
        /// <summary>
        /// Holds the results of the last DiffCompareTables call; that call assigns fresh tables to
        /// all three, so a reference taken before a call keeps pointing at the previous results.
        /// </summary>
        private DataTable _dt_Matched = new DataTable();
	    public DataTable dt_Matched
	    {
	        get { return _dt_Matched; }
	        set { _dt_Matched = value; }
	    }
        private DataTable _dt_UnMatched = new DataTable();
	    public DataTable dt_UnMatched
	    {
	        get { return _dt_UnMatched; }
	        set { _dt_UnMatched = value; }
	    }
        private DataTable _dt_Differences = new DataTable();
	    public DataTable dt_Differences
	    {
	        get { return _dt_Differences; }
	        set { _dt_Differences = value; }
	    }
	    #endregion

        #region Compare methods
        /// <summary>
        /// Builds the key filter that picks candidate result rows (ds.Tables[1]) for one benchmark
        /// row. Only columns present in both tables count. Each becomes an exact trimmed-text
        /// condition unless it is non-string with a nonzero Var_Percentage; such columns are left
        /// to CreateDynamicFilterQuery. Example: Prompt_PageName 'Home' and Amount 5 at 0% give
        /// TRIM(Convert([Prompt_PageName],'System.String')) = 'Home' and
        /// TRIM(Convert([Amount],'System.String')) = '5'. When no column qualifies the result is an
        /// empty string.
        /// </summary>
        private string CreateDynamicChildQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string whereClause = string.Empty;
            var common_cols = (from col in ds.Tables[1].Columns.Cast<DataColumn>()
                               select col.ColumnName).ToArray();
            int ii = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (common_cols.Contains(dc.ColumnName))
                {
                    // DBNull.ToString() is empty, so a null cell takes the empty-value branch,
                    // whose condition accepts null, empty or blank cells on the result side.
                    object value = parentrow[dc];
                    int var_percentage = 0;

                    // Chooses key mode when at least one setting has Is_Primary, otherwise
                    // all-columns mode. In key mode a column with no setting gets null from ?.,
                    // TryParse fails, and the column adds nothing.
                    if (runSettings.Count(r => r.Is_Primary) > 0)
                    {
                        bool var_isPrimary = false;
                        Boolean.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out var_isPrimary);

                        if (var_isPrimary)
                        {
                            // runSettings cannot be empty here because a primary setting exists,
                            // so only the type test decides; a primary string column always gets
                            // an exact condition.
                            if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                            {
                                // A missing setting, or a Var_Percentage whose text does not parse
                                // as an integer, leaves var_percentage at 0 and so gives an exact
                                // condition. A nonzero value adds nothing to the key filter.
                                int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_percentage);
                                if (Convert.ToInt32(var_percentage) == 0)
                                {
                                    if (!string.IsNullOrEmpty(value.ToString()))
                                        whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                    else
                                        whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value.ToString()))
                                    whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                else
                                    whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";

                            }


                        }

                    }
                    else
                    {
                        // All-columns mode. When runSettings is empty, every shared column gets an
                        // exact condition whatever its type.
                        if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                        {
                            // Same tolerance rule as in key mode, applied here to every shared
                            // non-string column.
                            int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_percentage);
                            if (Convert.ToInt32(var_percentage) == 0)
                            {
                                if (!string.IsNullOrEmpty(value.ToString()))
                                    whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                else
                                    whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(value.ToString()))
                                whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                            else
                                whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";

                        }
                    }
                }

                ii = ii + 1;
            }

            // Drops the final ' and ' (five characters) left by the loop, so 'A = 1 and B = 2 and
            // ' becomes 'A = 1 and B = 2'.
            if (whereClause.EndsWith(" and "))
                whereClause = whereClause.Substring(0, whereClause.Length - 5);

            return whereClause;
        }

        /// <summary>
        /// Builds an exact trimmed-text filter over every column shared by both tables, ignoring
        /// run settings; CompareTables uses it to test whether a row has an identical counterpart.
        /// </summary>
        private string CreateChildQuery(DataSet ds, DataRow parentrow)
        {
            string whereClause = string.Empty;
            var common_cols = (from col in ds.Tables[1].Columns.Cast<DataColumn>()
                               select col.ColumnName).ToArray();
            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (common_cols.Contains(dc.ColumnName))
                {
                    object value = parentrow[dc];
                    if (!string.IsNullOrEmpty(value.ToString()))
                        whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(value.ToString()) + "' and ";
                    else
                        whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                }
            }

            if (whereClause.EndsWith(" and "))
                whereClause = whereClause.Substring(0, whereClause.Length - 5);

            return whereClause;
        }

        /// <summary>
        /// Builds the tolerance filter that narrows the key-matched candidates. Shared columns
        /// become exact conditions as in the key filter. The exception is non-string columns whose
        /// setting has a nonzero Var_Percentage, which become a numeric range around the benchmark
        /// value. Is_Primary is not consulted, so every shared column contributes.
        /// </summary>
        private string CreateDynamicFilterQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string whereClause = string.Empty;

            var common_cols = (from col in ds.Tables[1].Columns.Cast<DataColumn>()
                               select col.ColumnName).ToArray();
            int ii = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (common_cols.Contains(dc.ColumnName))
                {
                    object value = parentrow[dc];
                    int var_percentage = 0;

                    if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                    {
                        int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out var_percentage);
                        if (Convert.ToInt32(var_percentage) == 0)
                        {
                            if (!string.IsNullOrEmpty(value.ToString()))
                                whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(value.ToString()) + "' and ";
                            else
                                whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                        }
                        else
                        {
                            // Example: value 200 at 5% gives 200 - 10 = 190 and 200 + 10 = 210,
                            // producing [col]>=(190 ) and [col]<=(210). A value that does not
                            // parse counts as 0 and gives the range 0 to 0.
                            double percMinVal = (GetDoubleValue(value) - ((GetDoubleValue(value) * GetDoubleValue(var_percentage)) / 100));
                            double percMaxVal = (GetDoubleValue(value) + ((GetDoubleValue(value) * GetDoubleValue(var_percentage)) / 100));

                            // For a negative value the bounds come out swapped. For -200 at 5%,
                            // percMinVal is -190 and percMaxVal is -210, so the operators are
                            // reversed to keep the range -210 to -190.
                            if (GetDoubleValue(value) < 0)
                            {
                                whereClause += "[" + dc.ColumnName + "]<=(" + percMinVal + " ) and [" + dc.ColumnName + "]>=(" + percMaxVal + ") and ";
                            }
                            else
                            {
                                whereClause += "[" + dc.ColumnName + "]>=(" + percMinVal + " ) and [" + dc.ColumnName + "]<=(" + percMaxVal + ") and ";
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(value.ToString()))
                            whereClause += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                        else
                            whereClause += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                    }
                }

                ii = ii + 1;
            }

            if (whereClause.EndsWith(" and "))
                whereClause = whereClause.Substring(0, whereClause.Length - 5);

            return whereClause;
        }

        /// <summary>
        /// Builds the string-typed schema shared by the result tables. It takes first-table columns
        /// in order, then inserts second-table-only columns at their ordinal in the second table,
        /// then appends Prompt_BM_Data, Prompt_RS_Data and Comparison_Result. Spaces in names
        /// become underscores, which is why result rows are always indexed with Replace(' ', '_').
        /// </summary>
        private DataTable DesignResultTable(DataSet ds)
        {
            DataTable dtTResults = new System.Data.DataTable();

            // Any failure here, such as SetOrdinal with an ordinal beyond the current column
            // count, ends the loops silently and keeps the columns added so far.
            try
            {
                int ii = 0;
                for (ii = 0; ii < ds.Tables[0].Columns.Count; ii++)
                {
                    dtTResults.Columns.Add(ds.Tables[0].Columns[ii].ColumnName.Replace(' ', '_'), System.Type.GetType("System.String"));
                }

                foreach (DataColumn dc in ds.Tables[1].Columns)
                {
                    // Example: first has A, B and second has A, C, B; C is appended and then moved
                    // to ordinal 1, giving A, C, B.
                    if (!dtTResults.Columns.Contains(dc.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn dcResult = new DataColumn(dc.ColumnName.Replace(' ', '_'), System.Type.GetType("System.String"));
                        dtTResults.Columns.Add(dcResult);
                        dcResult.SetOrdinal(dc.Ordinal);
                    }
                }
            }
            catch { }
            // These fixed names are added outside the try. A source table that already has one of
            // them throws DuplicateNameException, which reaches DiffCompareTables.
            dtTResults.Columns.Add("Prompt_BM_Data");
            dtTResults.Columns.Add("Prompt_RS_Data");

            DataColumn dcResult1 = new DataColumn("Comparison_Result", System.Type.GetType("System.String"));
            dtTResults.Columns.Add(dcResult1);

            return dtTResults;
        }

        /// <summary>
        /// Same column layout as the other overload, but without Prompt_BM_Data and Prompt_RS_Data.
        /// </summary>
        private DataTable DesignResultTable(string[] var_value, DataSet ds)
        {
            DataTable dtTResults = new System.Data.DataTable();

            try
            {
                int ii = 0;
                for (ii = 0; ii < ds.Tables[0].Columns.Count; ii++)
                {
                    dtTResults.Columns.Add(ds.Tables[0].Columns[ii].ColumnName.Replace(' ', '_'), System.Type.GetType("System.String"));
                }

                foreach (DataColumn dc in ds.Tables[1].Columns)
                {
                    if (!dtTResults.Columns.Contains(dc.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn dcResult = new DataColumn(dc.ColumnName.Replace(' ', '_'), System.Type.GetType("System.String"));
                        dtTResults.Columns.Add(dcResult);
                        dcResult.SetOrdinal(dc.Ordinal);
                    }
                }
            }
            catch { }

            DataColumn dcResult1 = new DataColumn("Comparison_Result", System.Type.GetType("System.String"));
            dtTResults.Columns.Add(dcResult1);

            return dtTResults;
        }

        /// <summary>
        /// Names the inputs FirstTable and SecondTable, which renames the caller's tables. It
        /// builds the result schema from copies and lets GetBMorRES_UnmatchedRecords fill
        /// dt_Matched and dt_UnMatched. Any exception is logged and reported through ErrMsg and
        /// SuccessfullyCompared rather than thrown.
        /// </summary>
        public CompareResults DiffCompareTables(DataTable first, DataTable second, RunSettingsCollection runSettings)
        {
            CompareResults dc = new CompareResults();
            int compared_rowCount = 0;
            bool comparedSuccessfully = false;
            string errMsg = string.Empty;
            // Reset before the try so that schemaless tables exist even when a failure comes
            // before the clones below.
            dt_Matched = new System.Data.DataTable("Matched");
            dt_UnMatched = new System.Data.DataTable("UnMatched");
            dt_Differences = new System.Data.DataTable("Differences");

            try
            {
                first.TableName = "FirstTable";
                second.TableName = "SecondTable";
                using (DataSet ds = new DataSet())
                {
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                    DataTable mTable = DesignResultTable(ds);

                    // Clone copies the schema only, so all three tables start empty with identical
                    // columns.
                    dt_Matched = mTable.Clone();
                    dt_UnMatched = mTable.Clone();
                    dt_Differences = mTable.Clone();

                    // Receives the original tables, not the DataSet copies, together with the
                    // shared row counter.
                    GetBMorRES_UnmatchedRecords(first, second, ref compared_rowCount, ref runSettings);

                    comparedSuccessfully = true;
                    errMsg = "COMPLETED";
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                comparedSuccessfully = false;
                errMsg = ex.Message;
            }
            dt_Matched.TableName = "Matched";
            dt_UnMatched.TableName = "UnMatched";
            dt_Differences.TableName = "Differences";

            // ToTable(true) keeps distinct rows across all columns, so two identical result rows
            // collapse into one while ComparedRows still counts both.
            dt_Matched = dt_Matched.DefaultView.ToTable(true);

            dt_UnMatched = dt_UnMatched.DefaultView.ToTable(true);

            dt_Differences = dt_Differences.DefaultView.ToTable(true);

            dc = new CompareResults()
            {
                ComparedRows = compared_rowCount,
                ErrMsg = errMsg,
                IsDataEqual = true,
                SuccessfullyCompared = comparedSuccessfully,
                dtUnMatched = dt_UnMatched,
                dtMatched = dt_Matched
            };

            // IsDataEqual depends only on dt_UnMatched holding rows after de-duplication.
            if (dt_UnMatched.Rows.Count > 0)
                dc.IsDataEqual = false;

            return dc;
        }

        /// <summary>
        /// Splits rows by set difference and then fills the result tables. Except yields distinct
        /// rows, so a row duplicated on one side counts once. Rows are compared with
        /// DataRowComparer.Default, which compares field values, unless
        /// CheckEnumeration.CompareStruture returns false; then the custom comparer types are used.
        /// Benchmark-only rows are paired with result-only rows in GetUnMatchedRecords. Rows found
        /// on both sides go to dt_Matched unless a first-table column is missing from them.
        /// One-sided rows are then listed again under their own labels.
        /// </summary>
        private void GetBMorRES_UnmatchedRecords(DataTable first, DataTable second, ref int compared_rowCount, ref RunSettingsCollection runSettings)
        {
            IEqualityComparer<DataRow> comparer1 = DataRowComparer.Default;
            IEqualityComparer<DataRow> comparer2 = DataRowComparer.Default;
            IEqualityComparer<DataRow> comparer3 = DataRowComparer.Default;

            DataTable dtBMExceptRSRecords = new DataTable();
            DataTable dtRSExceptBMRecords = new DataTable();
            DataTable dtCommonFromBM = new DataTable();
            if (!CheckEnumeration.CompareStruture(first, second))
            {
                CustomRowComparerOne comparerOne = new CustomRowComparerOne();
                comparer1 = comparerOne;
            }
            var exceptRecordsOne = first.AsEnumerable().Except(second.AsEnumerable(), comparer1);

            if (!CheckEnumeration.IsNullOrEmpty(exceptRecordsOne))
            {
                // CopyToDataTable throws on an empty sequence. When it is not called, the table
                // stays the empty, schemaless DataTable created above.
                dtBMExceptRSRecords = exceptRecordsOne.CopyToDataTable();
            }

            if (!CheckEnumeration.CompareStruture(second, first))
            {
                CustomRowComparerTwo comparerTwo = new CustomRowComparerTwo();
                comparer2 = comparerTwo;
            }
            var exceptRecordsTwo = second.AsEnumerable().Except(first.AsEnumerable(), comparer2);

            if (!CheckEnumeration.IsNullOrEmpty(exceptRecordsTwo))
            {
                dtRSExceptBMRecords = exceptRecordsTwo.CopyToDataTable();
            }

            if (!CheckEnumeration.CompareStruture(first, dtBMExceptRSRecords))
            {
                CustomRowComparerCommon comparerThree = new CustomRowComparerCommon();
                comparer3 = comparerThree;
            }

            // Removing the benchmark-only rows from the benchmark rows leaves the benchmark rows
            // that also appear in the result.
            var commonRecords = first.AsEnumerable().Except(dtBMExceptRSRecords.AsEnumerable(), comparer3);

            if (!CheckEnumeration.IsNullOrEmpty(commonRecords))
            {
                dtCommonFromBM = commonRecords.CopyToDataTable();
            }

            // Tables[0] holds benchmark-only rows and Tables[1] holds result-only rows. The query
            // builders and GetDifferenceRecords depend on this order. If the result-only table is
            // schemaless, the key filter is empty and Select on that empty table returns no
            // candidates.
            DataSet ds = new DataSet();
            ds.Tables.AddRange(new DataTable[] { dtBMExceptRSRecords.Copy(), dtRSExceptBMRecords.Copy() });

            // Schema-only copy of the benchmark-only table; GetDifferenceRecords imports each
            // compared candidate row into it.
            DataTable dTable_ResultsCheck = ds.Tables[0].Clone();

            GetUnMatchedRecords(ref compared_rowCount, runSettings, ds, ref dTable_ResultsCheck);

            DataRow dRow_Matched = null;
            DataRow dRow_Differences = null;

            foreach (DataRow drow in dtCommonFromBM.Rows)
            {
                bool blnMatch = true;
                dRow_Matched = dt_Matched.NewRow();
                dRow_Differences = dt_UnMatched.NewRow();
                for (int ii = 0; ii < first.Columns.Count; ii++)
                {
                    DataColumn colName = first.Columns[ii];
                    // dtCommonFromBM is built from first's rows and so normally has every column.
                    // A missing column blanks the cell and sends the row to dt_UnMatched.
                    if (drow.Table.Columns.Contains(colName.ColumnName))
                    {
                        dRow_Matched[colName.ColumnName.Replace(' ', '_')] = drow[colName.ColumnName];
                        dRow_Differences[colName.ColumnName.Replace(' ', '_')] = drow[colName.ColumnName];
                    }
                    else
                    {
                        try
                        {
                            dRow_Matched[colName.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                            dRow_Differences[colName.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                        }
                        catch { }
                        blnMatch = false;
                    }
                }

                if (blnMatch)
                {
                    dRow_Matched["Comparison_Result"] = "Data Matched";
                    // A common row is identical on both sides, so its Prompt_Data supplies both
                    // the benchmark and result value. The result schema must contain Prompt_Data
                    // and Prompt_Data_Differences; otherwise these indexers throw and the
                    // exception reaches DiffCompareTables.
                    dRow_Matched["Prompt_BM_Data"] = dRow_Matched["Prompt_Data"];
                    dRow_Matched["Prompt_RS_Data"] = dRow_Matched["Prompt_Data"];
                    dRow_Matched["Prompt_Data_Differences"] = "False";
                    dt_Matched.Rows.Add(dRow_Matched);
                }
                else
                {
                    dRow_Differences["Comparison_Result"] = "Differences";
                    // dRow_Matched received the same cell values as dRow_Differences in the loop
                    // above, so either row can supply Prompt_Data.
                    dRow_Differences["Prompt_BM_Data"] = dRow_Matched["Prompt_Data"];
                    dRow_Differences["Prompt_RS_Data"] = dRow_Matched["Prompt_Data"];
                    dRow_Differences["Prompt_Data_Differences"] = "True";
                    dt_UnMatched.Rows.Add(dRow_Differences);
                }
                compared_rowCount++;
            }

            // Appends the count to every 'Differences' row present so far, including those written
            // by GetUnMatchedRecords. With 3 such rows, each becomes 'Differences (3)'. Rows added
            // below carry their own labels and are not counted.
            int var_diffrows_count = dt_UnMatched.Select("Comparison_Result ='Differences'").Count();
            dt_UnMatched.Select("Comparison_Result ='Differences'").ToList().ForEach(p => p.SetField<String>("Comparison_Result", "Differences (" + var_diffrows_count + ")"));

            // Every benchmark-only row is listed here, including rows that GetUnMatchedRecords
            // already compared against a result row.
            foreach (DataRow drow in dtBMExceptRSRecords.Rows)
            {
                dRow_Differences = dt_UnMatched.NewRow();
                for (int ii = 0; ii < first.Columns.Count; ii++)
                {
                    DataColumn colName = first.Columns[ii];

                    if (drow.Table.Columns.Contains(colName.ColumnName))
                    {
                        dRow_Differences[colName.ColumnName.Replace(' ', '_')] = drow[colName.ColumnName];
                    }

                }

                // The count is the size of the benchmark-only table; with 2 such rows, each reads
                // '... not in Result (2)'.
                dRow_Differences["Comparison_Result"] = "Records that exist in Benchmark and not in Result (" + dtBMExceptRSRecords.Rows.Count + ")";
                dRow_Differences["Prompt_BM_Data"] = dRow_Differences["Prompt_Data"];
                dRow_Differences["Prompt_RS_Data"] = string.Empty;
                dRow_Differences["Prompt_Data_Differences"] = "True";

                dt_UnMatched.Rows.Add(dRow_Differences);
                compared_rowCount++;
            }

            // Mirror of the loop above for result-only rows. Column names come from the second
            // table and Prompt_BM_Data is left empty.
            foreach (DataRow drow in dtRSExceptBMRecords.Rows)
            {
                dRow_Differences = dt_UnMatched.NewRow();
                for (int ii = 0; ii < second.Columns.Count; ii++)
                {
                    DataColumn colName = second.Columns[ii];

                    if (drow.Table.Columns.Contains(colName.ColumnName))
                    {
                        dRow_Differences[colName.ColumnName.Replace(' ', '_')] = drow[colName.ColumnName];
                    }

                }

                dRow_Differences["Comparison_Result"] = "Records that exist in Result and not in Benchmark (" + dtRSExceptBMRecords.Rows.Count + ")";
                dRow_Differences["Prompt_RS_Data"] = dRow_Differences["Prompt_Data"];
                dRow_Differences["Prompt_BM_Data"] = string.Empty;
                dRow_Differences["Prompt_Data_Differences"] = "True";
                dt_UnMatched.Rows.Add(dRow_Differences);
                compared_rowCount++;
            }
        }

        /// <summary>
        /// Merge throws if dt2's schema has columns dt1 lacks. Changes are then read from dt1.
        /// </summary>
        public static DataTable CompareTwoDataTable(DataTable dt1, DataTable dt2)
        {
            // Modifies dt1 in place. With preserveChanges false, incoming values overwrite dt1's.
            // Rows are matched by primary key when dt1 has one; otherwise they are added.
            // GetChanges returns null when nothing changed.
            dt1.Merge(dt2, false, MissingSchemaAction.Error);
            DataTable dt = dt1.GetChanges();

            return dt;
        }

        /// <summary>
        /// For each benchmark-only row, selects the result-only rows that pass the key filter,
        /// narrows them with the tolerance filter, and hands the rows to GetDifferenceRecords. A
        /// benchmark row with no key match produces no output here.
        /// </summary>
        private void GetUnMatchedRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, ref DataTable dTable_ResultsCheck)
        {
            foreach (DataRow drow in ds.Tables[0].Rows)
            {
                String parentKeys = CreateDynamicChildQuery(runSettings, ds, drow);
                String parentFilter_KeysValues = CreateDynamicFilterQuery(runSettings, ds, drow);

                DataRow[] child_row = null;
                // An empty filter string makes Select return every row, so when no key column
                // qualifies, all result-only rows become candidates.
                child_row = ds.Tables[1].Select(parentKeys);

                if (child_row != null && child_row.Count() > 0)
                {
                    DataRow[] matches = null;
                    try
                    {
                        // The tolerance filter runs on a fresh copy of the candidates. If the
                        // expression fails to evaluate, the exception is logged and every
                        // candidate is treated as a match.
                        matches = child_row.CopyToDataTable().DefaultView.ToTable(false).Select(parentFilter_KeysValues);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        matches = child_row.CopyToDataTable().DefaultView.ToTable(false).AsEnumerable().ToArray();
                    }

                    // Compares the benchmark row with the rows that passed the tolerance filter.
                    GetDifferenceRecords(ref compared_rowCount, runSettings, ds, drow, matches, ref dTable_ResultsCheck);
                    DataTable temp_matches = new DataTable();
                    // When every candidate passed, CompareTables keeps only candidates with no
                    // exact-text twin among matches, which is empty when each candidate finds its
                    // own copy. Otherwise all candidates are compared a second time, including
                    // those already passed in matches.
                    if (matches.Count() > 0 && child_row.Count() == matches.Count())
                    {
                        temp_matches = CompareTables(child_row.CopyToDataTable(), matches.CopyToDataTable());
                    }
                    else
                        temp_matches = child_row.CopyToDataTable();

                    GetDifferenceRecords(ref compared_rowCount, runSettings, ds, drow, temp_matches.Select(), ref dTable_ResultsCheck);
                }
            }
        }

        /// <summary>
        /// Compares one benchmark row (parentrow) with each candidate result row and adds one
        /// output row per candidate to dt_Matched or dt_UnMatched. Every benchmark column except
        /// Prompt_Data_Differences is checked in one of three ways. A tolerance of 0 gives a
        /// trimmed, case-insensitive text comparison. A nonzero tolerance gives a percentage
        /// difference. An empty runSettings gives a numeric comparison with zero tolerance.
        /// </summary>
        private void GetDifferenceRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, DataRow parentrow, DataRow[] dr_array, ref DataTable dTable_ResultsCheck)
        {
            DataRow dRow_Matched = null;
            DataRow dRow_Differences = null;

            foreach (DataRow drow in dr_array)
            {
                bool blnMatch = true;
                dTable_ResultsCheck.ImportRow(drow);
                dRow_Matched = dt_Matched.NewRow();
                dRow_Differences = dt_UnMatched.NewRow();
                for (int ii = 0; ii < ds.Tables[0].Columns.Count; ii++)
                {
                    DataColumn colName = ds.Tables[0].Columns[ii];
                    int var_percentage = 0;
                    bool var_isPrimaryKey = false;
                    bool.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == colName.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out var_isPrimaryKey);

                    if (colName.ColumnName != "Prompt_Data_Differences")
                    {
                        if (runSettings.Count > 0)
                        {
                            // The tolerance is made absolute and must then parse as an integer.
                            // For example, -5 becomes 5, while 2.5 fails to parse and falls back
                            // to 0, which means a text comparison.
                            int.TryParse(Math.Abs(GetDoubleValue(runSettings.Where(r => r.Column_Name.ToLower().Trim() == colName.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString())).ToString(), out var_percentage);
                            if (Convert.ToInt32(var_percentage) == 0)
                            {
                                if (parentrow.Table.Columns.Contains(colName.ColumnName))
                                {
                                    string outcome = string.Empty;
                                    string var_value = string.Empty;

                                    string par_value = string.Empty;
                                    string res_value = string.Empty;

                                    if (parentrow.Table.Columns.Contains(colName.ColumnName))
                                        par_value = parentrow[colName].ToString();

                                    if (drow.Table.Columns.Contains(colName.ColumnName))
                                        res_value = drow[colName.ColumnName].ToString();

                                    // The comparison is trimmed and case-insensitive, so 'Home '
                                    // and 'home' pass. A column missing from the candidate row
                                    // compares as empty text.
                                    if (string.Compare(par_value.ToString().ToLower().Trim(), res_value.ToString().ToLower().Trim()) != 0)
                                    {
                                        outcome = "Outcome : Fail";
                                        blnMatch = false;
                                    }
                                    else
                                    {
                                        outcome = "Outcome : Pass";
                                    }

                                    // A passing Prompt_PageName shows the benchmark value. A
                                    // failing one falls through to the Benchmark/Result text in
                                    // the last branch.
                                    if (colName.ColumnName.Trim() == "Prompt_PageName" && outcome == "Outcome : Pass")
                                    {
                                        var_value = par_value;
                                    }
                                    else if (colName.ColumnName.Trim() == "Prompt_Data")
                                    {
                                        // Prompt_Data is reported through the
                                        // Prompt_Data_Differences flag and the Prompt_BM_Data and
                                        // Prompt_RS_Data columns. var_value stays empty, so the
                                        // Prompt_Data cell itself is written as an empty string.
                                        if (outcome == "Outcome : Fail")
                                        {
                                            dRow_Matched["Prompt_Data_Differences"] = "True";
                                            dRow_Differences["Prompt_Data_Differences"] = "True";
                                        }
                                        else
                                        {
                                            dRow_Matched["Prompt_Data_Differences"] = "False";
                                            dRow_Differences["Prompt_Data_Differences"] = "False";
                                        }

                                        dRow_Matched["Prompt_BM_Data"] = par_value;
                                        dRow_Differences["Prompt_BM_Data"] = par_value;

                                        dRow_Matched["Prompt_RS_Data"] = res_value;
                                        dRow_Differences["Prompt_RS_Data"] = res_value;
                                    }
                                    else
                                    {
                                        if (outcome == "Outcome : Fail")
                                        {
                                            // The failure text spans three lines: the benchmark
                                            // value, the result value and the outcome.
                                            var_value = " Benchmark : " + par_value + System.Environment.NewLine + " Result : " + res_value + System.Environment.NewLine + " " + outcome;
                                        }
                                        else
                                        {
                                            var_value = par_value;
                                        }
                                    }
                                    dRow_Matched[colName.ColumnName.Replace(' ', '_')] = var_value;
                                    dRow_Differences[colName.ColumnName.Replace(' ', '_')] = var_value;
                                }
                                else
                                {
                                    try
                                    {
                                        dRow_Matched[colName.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                                        dRow_Differences[colName.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                                    }
                                    catch { }
                                    blnMatch = false;
                                }
                            }
                            else
                            {
                                double par_value = 0;
                                double res_value = 0;

                                if (parentrow.Table.Columns.Contains(colName.ColumnName))
                                    par_value = GetDoubleValue(parentrow[colName]);

                                if (drow.Table.Columns.Contains(colName.ColumnName))
                                    res_value = GetDoubleValue(drow[colName.ColumnName]);

                                // Gives the percentage difference relative to the benchmark: 200
                                // against 206 gives 3, which passes a tolerance of 5. Division by
                                // zero on doubles gives Infinity or NaN instead of throwing, and
                                // the next check replaces that result. When the benchmark's
                                // magnitude is below 0.01, the raw difference times 100 is used: 0
                                // against 0.04 gives 4 and passes 5, while 0.06 gives 6 and fails.
                                double per_value = ((res_value - par_value) * 100) / par_value;

                                // div by zero
                                if ((int)(par_value * 100) == 0)
                                    per_value = ((res_value - par_value) * 100);

                                string outcome = string.Empty;
                                // The tolerance is inclusive; a difference exactly equal to
                                // var_percentage passes.
                                if (Math.Abs(per_value) > var_percentage)
                                {
                                    outcome = "Outcome : Fail";
                                    blnMatch = false;
                                }
                                else
                                {
                                    outcome = "Outcome : Pass";
                                }

                                string var_value = string.Empty;
                                if (colName.ColumnName.Trim() == "Prompt_PageName" && outcome == "Outcome : Pass")
                                {
                                    // Numeric branches write the parsed double, so a passing
                                    // '200.00' is shown as 200.
                                    var_value = par_value.ToString();
                                }
                                else if (colName.ColumnName.Trim() == "Prompt_Data")
                                {
                                    if (outcome == "Outcome : Fail")
                                    {
                                        dRow_Matched["Prompt_Data_Differences"] = "True";
                                        dRow_Differences["Prompt_Data_Differences"] = "True";
                                    }
                                    else
                                    {
                                        dRow_Matched["Prompt_Data_Differences"] = "False";
                                        dRow_Differences["Prompt_Data_Differences"] = "False";
                                    }

                                    dRow_Matched["Prompt_BM_Data"] = par_value;
                                    dRow_Differences["Prompt_BM_Data"] = par_value;

                                    dRow_Matched["Prompt_RS_Data"] = res_value;
                                    dRow_Differences["Prompt_RS_Data"] = res_value;
                                }
                                else
                                {
                                    if (outcome == "Outcome : Fail")
                                    {
                                        // Adds the variance rounded to three decimals. For
                                        // example, 300 against 310 reads Variance : 3.333 %.
                                        var_value = " Benchmark : " + par_value + System.Environment.NewLine + " Result : " + res_value + System.Environment.NewLine + " Variance : " + Math.Round(per_value, 3) + " % " + System.Environment.NewLine + " " + outcome;
                                    }
                                    else
                                    {
                                        var_value = par_value.ToString();
                                    }
                                }

                                dRow_Matched[colName.ColumnName.Replace(' ', '_')] = var_value;
                                dRow_Differences[colName.ColumnName.Replace(' ', '_')] = var_value;
                            }
                        }
                        else
                        {
                            // With no run settings, every column is compared as a number with zero
                            // tolerance, and any value that does not parse counts as 0.
                            double par_value = 0;
                            double res_value = 0;

                            if (parentrow.Table.Columns.Contains(colName.ColumnName))
                                par_value = GetDoubleValue(parentrow[colName]);

                            if (drow.Table.Columns.Contains(colName.ColumnName))
                                res_value = GetDoubleValue(drow[colName.ColumnName]);

                            double per_value = ((res_value - par_value) * 100) / par_value;

                            // div by zero
                            if ((int)(par_value * 100) == 0)
                                per_value = ((res_value - par_value) * 100);

                            string outcome = string.Empty;
                            if (Math.Abs(per_value) > var_percentage)
                            {
                                outcome = "Outcome : Fail";
                                blnMatch = false;
                            }
                            else
                            {
                                outcome = "Outcome : Pass";
                            }

                            string var_value = string.Empty;
                            if (colName.ColumnName.Trim() == "Prompt_PageName" && outcome == "Outcome : Pass")
                            {
                                var_value = par_value.ToString();
                            }
                            else if (colName.ColumnName.Trim() == "Prompt_Data")
                            {
                                if (outcome == "Outcome : Fail")
                                {
                                    dRow_Matched["Prompt_Data_Differences"] = "True";
                                    dRow_Differences["Prompt_Data_Differences"] = "True";
                                }
                                else
                                {
                                    dRow_Matched["Prompt_Data_Differences"] = "False";
                                    dRow_Differences["Prompt_Data_Differences"] = "False";
                                }

                                dRow_Matched["Prompt_BM_Data"] = par_value;
                                dRow_Differences["Prompt_BM_Data"] = par_value;

                                dRow_Matched["Prompt_RS_Data"] = res_value;
                                dRow_Differences["Prompt_RS_Data"] = res_value;
                            }
                            else
                            {
                                if (outcome == "Outcome : Fail")
                                {
                                    var_value = " Benchmark : " + par_value + System.Environment.NewLine + " Result : " + res_value + System.Environment.NewLine + " Variance : " + Math.Round(per_value, 3) + " % " + System.Environment.NewLine + " " + outcome;
                                }
                                else
                                {
                                    var_value = par_value.ToString();
                                }
                            }

                            dRow_Matched[colName.ColumnName.Replace(' ', '_')] = var_value;
                            dRow_Differences[colName.ColumnName.Replace(' ', '_')] = var_value;
                        }
                        // This block runs inside the column loop, so it rewrites the same cells
                        // once per checked column. A result-table column absent from the benchmark
                        // table is marked as failed with an empty benchmark side, and any
                        // exception ends the check silently.
                        try
                        {
                            foreach (DataColumn ccolName in ds.Tables[1].Columns)
                            {
                                if (!ds.Tables[0].Columns.Contains(ccolName.ColumnName))
                                {
                                    object value = drow[ccolName.ColumnName];

                                    string outcome_fail = " Benchmark : " + System.Environment.NewLine + " Result : " + value + System.Environment.NewLine + " Outcome : Fail";
                                    dRow_Differences[ccolName.ColumnName.Replace(' ', '_')] = outcome_fail;
                                    blnMatch = false;
                                }
                            }
                        }
                        catch { }

                        try
                        {
                            // Mirror check: a benchmark column absent from the result table fails
                            // with an empty result side.
                            foreach (DataColumn ccolName in ds.Tables[0].Columns)
                            {
                                if (!ds.Tables[1].Columns.Contains(ccolName.ColumnName))
                                {
                                    object value = parentrow[ccolName.ColumnName];

                                    string outcome_fail = " Benchmark : " + value + System.Environment.NewLine + " Result : " + System.Environment.NewLine + " Outcome : Fail";
                                    dRow_Differences[ccolName.ColumnName.Replace(' ', '_')] = outcome_fail;
                                    blnMatch = false;
                                }
                            }
                        }
                        catch { }
                    }
                }

                // One failing column sends the whole candidate row to dt_UnMatched, and
                // dRow_Matched is then dropped.
                if (blnMatch)
                {
                    dRow_Matched["Comparison_Result"] = "Data Matched";
                    dt_Matched.Rows.Add(dRow_Matched);
                }
                else
                {
                    dRow_Differences["Comparison_Result"] = "Differences";
                    dt_UnMatched.Rows.Add(dRow_Differences);
                }
                compared_rowCount++;
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted DataTable expression literal. A quote is doubled and
        /// brackets are kept as they are. The result is trimmed to line up with the TRIM
        /// applied to the column side.
        /// </summary>
        private string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                switch (c)
                {
                    case ']':
                    case '[':
                        sb.Append(c);
                        break;
                    // Example: O'Brien becomes O''Brien, which the expression parser reads back as
                    // O'Brien.
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Returns 0 for null, for DBNull (whose text is empty), and for any text that does not
        /// parse as a double under the current culture.
        /// </summary>
        public double GetDoubleValue(Object val)
        {
            double sum = 0;
            if (val != null)
            {
                Double.TryParse(val.ToString(), out sum);
            }
            return sum;
        }

        /// <summary>
        /// Returns the rows of first that have no exact trimmed-text counterpart in second over
        /// their shared columns. Both input tables are renamed, while the matching runs on copies.
        /// A failure is logged and the rows collected so far are returned. With no shared columns
        /// the filter is empty and matches every row, so a row is kept only when second is empty.
        /// </summary>
        public System.Data.DataTable CompareTables(System.Data.DataTable first, System.Data.DataTable second)
        {
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";

            DataTable Differences = new DataTable("Difference");

            try
            {
                using (DataSet ds = new DataSet())
                {
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });

                    //Add Columns 
                    int jj;
                    for (jj = 0; jj < first.Columns.Count; jj++)
                    {
                        // Differences keeps first's column types, unlike the all-string result
                        // schema.
                        Differences.Columns.Add(first.Columns[jj].ColumnName, first.Columns[jj].DataType);
                    }

                    // Suspends notifications, index maintenance and constraints while rows load;
                    // EndLoadData restores them.
                    Differences.BeginLoadData();

                    foreach (DataRow drow1 in ds.Tables[0].Rows)
                    {
                        DataRow[] child_row = null;
                        String keys = CreateChildQuery(ds, drow1);


                        child_row = ds.Tables[1].Select(keys);
                        if (child_row == null || child_row.Length == 0)
                        {
                            // LoadDataRow with true accepts the row, so it ends up Unchanged
                            // rather than Added.
                            Differences.LoadDataRow(drow1.ItemArray, true);
                        }
                    }
                    Differences.EndLoadData();
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            return Differences;
        }
        #endregion
    }
}
