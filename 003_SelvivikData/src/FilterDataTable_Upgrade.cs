/*
 * Compares two DataTables row by row, treating the first as "Pre-Upgrade" and the second as
 * "Post-Upgrade", and sorts the outcome into matched and unmatched result tables whose cells hold
 * readable comparison text. DiffCompareTables is the public entry point: it builds one all-string
 * result schema, clones it into the three result fields, and hands the inputs to
 * GetBMorRES_UnmatchedRecords. That method uses set differences to split rows into rows found only
 * in the first table, rows found only in the second, and rows the two share. It pairs rows found
 * only in the first table with candidate rows from the second through DataTable.Select filter
 * strings built from the first-side row and the run settings. GetDifferenceRecords then writes
 * per-column results with an optional percentage tolerance. The private helpers write into the
 * result fields, so they rely on DiffCompareTables having recreated those tables first.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using Selvivik.Entities;
using System.Collections;
using Selvivik.Common.Logging;

namespace Selvivik.Data
{
    /// <summary>
    /// Keeps its results in instance fields that every DiffCompareTables call replaces, so a later
    /// call overwrites the tables of an earlier one.
    /// </summary>
    public class FilterDataTable_Upgrade
    {
        /// <summary>
        /// Backing stores for the result tables. DiffCompareTables gives all three clones of the
        /// same all-string schema that ends in a Comparison_Result column.
        /// </summary>
        private DataTable _dt_Matched = new DataTable();
        private DataTable _dt_UnMatched = new DataTable();
        private DataTable _dt_Differences = new DataTable();

        public DataTable dt_Matched
        {
            get
            {
                return _dt_Matched;
            }
            set
            {
                _dt_Matched = value;
            }
        }

        public DataTable dt_UnMatched
        {
            get
            {
                return _dt_UnMatched;
            }
            set
            {
                _dt_UnMatched = value;
            }
        }

        /// <summary>
        /// This table is not placed in the CompareResults that DiffCompareTables returns; callers
        /// read it only through this property.
        /// </summary>
        public DataTable dt_Differences
        {
            get
            {
                return _dt_Differences;
            }
            set
            {
                _dt_Differences = value;
            }
        }

        /// <summary>
        /// Builds the DataTable.Select filter that picks candidate second-table rows for one
        /// first-table row, using exact equality on key-like columns only. Columns are looked up in
        /// runSettings by trimmed, case-insensitive name, and a column with no setting counts as
        /// non-primary with variance 0. If any setting is primary, only primary columns are
        /// filtered. Otherwise every shared column is filtered. In both cases, a non-string column
        /// with a non-zero variance is left out, so CreateDynamicFilterQuery can apply a range test
        /// to it. Example: Id=5 and Name=O'Neil give "TRIM(Convert([Id],'System.String')) = '5' and
        /// TRIM(Convert([Name],'System.String')) = 'O''Neil'".
        /// </summary>
        private string CreateDynamicChildQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string squery = string.Empty;
            // Only columns present in the second table get a clause, because Select on that table
            // fails when a filter names a column it does not have.
            string[] columnsToCompare = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();
            int RunSettingsCntr = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (columnsToCompare.Contains(dc.ColumnName))
                {
                    var value = parentrow[dc];
                    int Variance_Percentage = 0;
                    // Changes the filter from "all shared columns" to "primary columns only" as
                    // soon as one setting is marked primary.
                    if (runSettings.Where(r => r.Is_Primary).Count() > 0)
                    {
                        bool is_Primary = false;
                        // A missing setting makes the ?. chain yield null, TryParse then fails,
                        // and is_Primary stays false, so the column is skipped in primary mode.
                        bool.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out is_Primary);
                        if (is_Primary)
                        {
                            // The variance check applies only to non-string columns. String
                            // columns always take the exact-match clause.
                            if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                            {
                                int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out Variance_Percentage);
                                // A variance of 0 means exact matching. A non-zero variance adds
                                // nothing here and leaves the column to the tolerance filter.
                                if (Convert.ToInt32(Variance_Percentage) == 0)
                                {
                                    // A DBNull value prints as an empty string. The second form
                                    // then matches target cells that are null, empty, or
                                    // whitespace once trimmed.
                                    if (!string.IsNullOrEmpty(value.ToString()))
                                        squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                    else
                                        squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(value.ToString()))
                                    squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                else
                                    squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                            }
                        }
                    }
                    else
                    {
                        if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                        {
                            int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out Variance_Percentage);
                            if (Convert.ToInt32(Variance_Percentage) == 0)
                            {
                                if (!string.IsNullOrEmpty(value.ToString()))
                                    squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                                else
                                    squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(value.ToString()))
                                squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                            else
                                squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                        }
                    }
                }
                RunSettingsCntr++;
            }

            // Strips the trailing " and " (five characters). If no column qualified, the filter
            // stays empty, and Select with an empty filter returns every row.
            if (squery.EndsWith(" and "))
                squery = squery.Substring(0, squery.Length - 5);
            return squery;
        }

        /// <summary>
        /// Builds an exact-match filter over every column shared by both tables, ignoring run
        /// settings. CompareTables uses it to find first-table rows that have no identical row in
        /// the second table.
        /// </summary>
        private string CreateChildQuery(DataSet ds, DataRow parentrow)
        {
            string squery = string.Empty;
            string[] columnsToCompare = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();
            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (columnsToCompare.Contains(dc.ColumnName))
                {
                    var value = parentrow[dc];
                    if (!string.IsNullOrEmpty(value.ToString()))
                        squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(value.ToString()) + "' and ";
                    else
                        squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                }
            }

            if (squery.EndsWith(" and "))
                squery = squery.Substring(0, squery.Length - 5);
            return squery;
        }

        /// <summary>
        /// Builds the second-stage filter for one first-table row. It matches like
        /// CreateChildQuery, but a non-string column with a non-zero variance gets a numeric range
        /// test instead of equality. Run against the candidates from CreateDynamicChildQuery, it
        /// keeps only those within tolerance.
        /// </summary>
        private string CreateDynamicFilterQuery(RunSettingsCollection runSettings, DataSet ds, DataRow parentrow)
        {
            string squery = string.Empty;
            string[] columnsToCompare = ds.Tables[1].Columns.Cast<DataColumn>().Select(col => col.ColumnName).ToArray();
            int RunSettingsCntr = 0;

            foreach (DataColumn dc in ds.Tables[0].Columns)
            {
                if (columnsToCompare.Contains(dc.ColumnName))
                {
                    var value = parentrow[dc];
                    int Variance_Percentage = 0;

                    if (runSettings.Count > 0 && dc.DataType.FullName != "System.String")
                    {
                        int.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString(), out Variance_Percentage);
                        if (Convert.ToInt32(Variance_Percentage) == 0)
                        {
                            if (!string.IsNullOrEmpty(value.ToString()))
                                squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String'))  = '" + EscapeLikeValue(value.ToString()) + "' and ";
                            else
                                squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                        }
                        else
                        {
                            // The limits are value ± value × variance / 100. Value 200 with
                            // variance 10 gives 180 and 220, so the clause is "[Amt]>=(180 ) and
                            // [Amt]<=(220)".
                            double min_Limit = (GetDoubleValue(value)) - (GetDoubleValue(value)) * (GetDoubleValue(Variance_Percentage)) / 100;
                            double max_Limit = (GetDoubleValue(value)) + (GetDoubleValue(value)) * (GetDoubleValue(Variance_Percentage)) / 100;
                            // For a negative value the limits swap places. Value -200 with
                            // variance 10 gives min_Limit -180 and max_Limit -220, so the
                            // comparisons are reversed to keep the range non-empty.
                            if (GetDoubleValue(value) < 0)
                            {
                                squery += "[" + dc.ColumnName + "]<=(" + min_Limit + " ) and [" + dc.ColumnName + "]>=(" + max_Limit + ") and ";
                            }
                            else
                            {
                                squery += "[" + dc.ColumnName + "]>=(" + min_Limit + " ) and [" + dc.ColumnName + "]<=(" + max_Limit + ") and ";
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(value.ToString()))
                            squery += "TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "' and ";
                        else
                            squery += "(Convert(Isnull([" + dc.ColumnName + "],''),'System.String') = '' or TRIM(Convert([" + dc.ColumnName + "],'System.String')) = '" + EscapeLikeValue(value.ToString()) + "') and ";
                    }
                }
                RunSettingsCntr++;
            }

            if (squery.EndsWith(" and "))
                squery = squery.Substring(0, squery.Length - 5);
            return squery;
        }

        /// <summary>
        /// Builds the result schema. It takes every first-table column, with spaces replaced by
        /// underscores and typed as string because cells hold comparison text. It then inserts any
        /// second-only column at its ordinal from the second table and ends with Comparison_Result.
        /// Example: first [Id, Net Amt] and second [Id, Tax] give Id, Tax, Net_Amt,
        /// Comparison_Result. An exception while adding columns is swallowed, and Comparison_Result
        /// is still appended.
        /// </summary>
        private DataTable DesignResultTable(DataSet ds)
        {
            DataTable dTable_Results = new DataTable();
            try
            {
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    dTable_Results.Columns.Add(ds.Tables[0].Columns[i].ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                }
                foreach (DataColumn item in ds.Tables[1].Columns)
                {
                    if (!dTable_Results.Columns.Contains(item.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn dc2 = new DataColumn(item.ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                        dTable_Results.Columns.Add(dc2);
                        dc2.SetOrdinal(item.Ordinal);
                    }
                }
            }
            catch { }
            dTable_Results.Columns.Add("Comparison_Result");
            return dTable_Results;
        }

        /// <summary>
        /// Produces the same schema as the one-argument overload, by the same steps.
        /// </summary>
        private DataTable DesignResultTable(string[] var_value, DataSet ds)
        {
            DataTable dTable_Results = new DataTable();
            try
            {
                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    dTable_Results.Columns.Add(ds.Tables[0].Columns[i].ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                }
                foreach (DataColumn item in ds.Tables[1].Columns)
                {
                    if (!dTable_Results.Columns.Contains(item.ColumnName.Replace(' ', '_')))
                    {
                        DataColumn dc2 = new DataColumn(item.ColumnName.Replace(' ', '_'), Type.GetType("System.String"));
                        dTable_Results.Columns.Add(dc2);
                        dc2.SetOrdinal(item.Ordinal);
                    }
                }
            }
            catch
            {
            }
            dTable_Results.Columns.Add("Comparison_Result");
            return dTable_Results;
        }

        /// <summary>
        /// Runs one full comparison and packs the outcome into CompareResults. IsDataEqual is true
        /// only when no unmatched row was produced. ComparedRows counts each result row written,
        /// including rows later collapsed as duplicates.
        /// </summary>
        public CompareResults DiffCompareTables(DataTable first, DataTable second, RunSettingsCollection runSettings)
        {
            CompareResults cTableResult = new CompareResults();
            int compared_rowCount = 0;

            bool successfully_compared = false;
            string ErrMsg = string.Empty;

            dt_Matched = new DataTable("Matched");
            dt_UnMatched = new DataTable("UnMatched");
            dt_Differences = new DataTable("Differences");
            try
            {
                // Renames the caller's tables, which stays visible to the caller. Their copies
                // must have distinct names before both can be added to one DataSet.
                first.TableName = "FirstTable";
                second.TableName = "SecondTable";
                using (DataSet ds = new DataSet())
                {
                    // The DataSet holds copies only so that DesignResultTable can read both
                    // schemas. The comparison itself runs on the original tables.
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });
                    DataTable dTable_Results = DesignResultTable(ds);
                    this.dt_Matched = dTable_Results.Clone();
                    this.dt_UnMatched = dTable_Results.Clone();
                    this.dt_Differences = dTable_Results.Clone();

                    GetBMorRES_UnmatchedRecords(first, second, ref compared_rowCount, ref runSettings);
                }

                successfully_compared = true;
                ErrMsg = "COMPLETED";

            }
            catch (Exception ex)
            {
                // On failure, any rows already written stay in the result tables and are still
                // returned, with SuccessfullyCompared false and the exception message in ErrMsg.
                Logger4Net.WriteException(ex);
                successfully_compared = false;
                ErrMsg = ex.Message;
            }
            dt_Matched.TableName = "Matched";
            dt_UnMatched.TableName = "UnMatched";
            dt_Differences.TableName = "Differences";
            // ToTable(true) keeps only distinct rows across all columns. Identical result rows,
            // such as one pairing reported twice, therefore collapse into one.
            dt_Matched = dt_Matched.DefaultView.ToTable(true);
            dt_UnMatched = dt_UnMatched.DefaultView.ToTable(true);
            dt_Differences = dt_Differences.DefaultView.ToTable(true);
            cTableResult = new CompareResults()
            {
                ComparedRows = compared_rowCount,
                ErrMsg = ErrMsg,
                IsDataEqual = true,
                SuccessfullyCompared = successfully_compared,
                dtUnMatched = dt_UnMatched,
                dtMatched = dt_Matched
            };
            if (dt_UnMatched.Rows.Count > 0)
            {
                cTableResult.IsDataEqual = false;
            }
            return cTableResult;
        }

        /// <summary>
        /// Splits the rows with Enumerable.Except, which also drops duplicate rows.
        /// dtmissingFields1 holds first-table rows with no equal row in the second table,
        /// dtmissingFields2 the reverse, and dtcommonFields the first-table rows that do have an
        /// equal row. Rows in the first two tables are then paired through GetUnMatchedRecords.
        /// Shared rows become "Data Matched" entries, and the rows from both missing tables are
        /// also listed raw in dt_UnMatched.
        /// </summary>
        private void GetBMorRES_UnmatchedRecords(DataTable first, DataTable second, ref int compared_rowCount, ref RunSettingsCollection runSettings)
        {
            // DataRowComparer.Default compares rows by their column values in order. When
            // CompareStruture reports a structural difference, the custom comparers below are used
            // instead.
            IEqualityComparer<DataRow> unmatchedRowcomparer = DataRowComparer.Default;
            IEqualityComparer<DataRow> unmatchedRowcomparer2 = DataRowComparer.Default;
            IEqualityComparer<DataRow> commonRowcomparer = DataRowComparer.Default;
            DataTable dtmissingFields1 = new DataTable();
            DataTable dtmissingFields2 = new DataTable();
            DataTable dtcommonFields = new DataTable();
            #region one-to-one comparison of records
            if (!first.CompareStruture(second))
            {
                CustomRowComparerOne crc = new CustomRowComparerOne();
                unmatchedRowcomparer = crc;
            }
            var unmatchRecords = first.AsEnumerable().Except(second.AsEnumerable(), unmatchedRowcomparer);
            // CopyToDataTable throws on a sequence with no rows, so it is called only when rows
            // exist. Otherwise the empty placeholder table stays.
            if (!unmatchRecords.IsNullOrEmpty()) dtmissingFields1 = unmatchRecords.CopyToDataTable<DataRow>();

            if (!second.CompareStruture(first))
            {
                CustomRowComparerTwo crc = new CustomRowComparerTwo();
                unmatchedRowcomparer2 = crc;
            }
            var unmatchRecords2 = second.AsEnumerable().Except(first.AsEnumerable(), unmatchedRowcomparer2);
            if (!unmatchRecords2.IsNullOrEmpty()) dtmissingFields2 = unmatchRecords2.CopyToDataTable<DataRow>();

            if (!first.CompareStruture(dtmissingFields1))
            {
                CustomRowComparerCommon crc = new CustomRowComparerCommon();
                commonRowcomparer = crc;
            }
            var unmatchRecords3 = first.AsEnumerable().Except(dtmissingFields1.AsEnumerable(), commonRowcomparer);
            if (!unmatchRecords3.IsNullOrEmpty()) dtcommonFields = unmatchRecords3.CopyToDataTable<DataRow>();
            #endregion

            #region retrieve only columns with difference values and group the records as missing fields
            // Puts the first-only rows at index 0 and the second-only rows at index 1, so the
            // query builders' Tables[0]/Tables[1] convention pairs each first-only row with
            // second-only candidates.
            DataSet dummyds = new DataSet();
            dummyds.Tables.AddRange(new DataTable[] { dtmissingFields1.Copy(), dtmissingFields2.Copy() });
            DataTable dtResult = dummyds.Tables[0].Clone();
            GetUnMatchedRecords(ref compared_rowCount, runSettings, dummyds, ref dtResult);
            #endregion

            DataRow rs = null;
            DataRow ru = null;
            // Copies each shared row into both a matched and an unmatched draft row. A first-table
            // column missing from the shared row's table blanks that cell and sends the row to
            // dt_UnMatched instead.
            foreach (DataRow dr_common in dtcommonFields.Rows)
            {
                bool am_i_matched = true;
                rs = dt_Matched.NewRow();
                ru = dt_UnMatched.NewRow();

                for (int k = 0; k < first.Columns.Count; k++)
                {
                    DataColumn dc1 = first.Columns[k];
                    if (dr_common.Table.Columns.Contains(dc1.ColumnName))
                    {
                        rs[dc1.ColumnName.Replace(' ', '_')] = dr_common[dc1.ColumnName];
                        ru[dc1.ColumnName.Replace(' ', '_')] = dr_common[dc1.ColumnName];
                    }
                    else
                    {
                        try
                        {
                            rs[dc1.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                            ru[dc1.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                        }
                        catch { }
                        am_i_matched = false;
                    }
                }
                if (am_i_matched)
                {
                    rs["Comparison_Result"] = "Data Matched";
                    dt_Matched.Rows.Add(rs);
                }
                else
                {
                    ru["Comparison_Result"] = "Differences";
                    dt_UnMatched.Rows.Add(ru);
                }
                compared_rowCount++;
            }

            // Appends the total to every "Differences" label already present, including those
            // written by GetDifferenceRecords, so three such rows each read "Differences (3)".
            // This runs before the missing-record rows below are added, so they keep their own
            // labels.
            int var_diffrows_count = (dt_UnMatched.Select("Comparison_Result ='Differences'")).Count();
            (dt_UnMatched.Select("Comparison_Result ='Differences'")).ToList().ForEach(p => p.SetField<string>("Comparison_Result", "Differences (" + var_diffrows_count + ")"));

            
            // Lists each first-only row with its raw values, not comparison text, labelled with
            // the total count of such rows. These rows are added even if GetUnMatchedRecords
            // already reported a pairing for the same source row.
            foreach (DataRow dr_1 in dtmissingFields1.Rows)
            {
                ru = dt_UnMatched.NewRow();
                for (int k = 0; k < first.Columns.Count; k++)
                {
                    DataColumn dc1 = first.Columns[k];
                    if (dr_1.Table.Columns.Contains(dc1.ColumnName))
                    {
                        ru[dc1.ColumnName.Replace(' ', '_')] = dr_1[dc1.ColumnName];
                    }
                }
                ru["Comparison_Result"] = "Records that exist in Pre-Upgrade and not in Post-Upgrade (" +dtmissingFields1.Rows.Count+")";
                dt_UnMatched.Rows.Add(ru);
                compared_rowCount++;
            }

           
            // Lists each second-only row in the same way, mapping second-table columns onto the
            // result schema by underscored name.
            foreach (DataRow dr_2 in dtmissingFields2.Rows)
            {
                ru = dt_UnMatched.NewRow();
                for (int k = 0; k < second.Columns.Count; k++)
                {
                    DataColumn dc1 = second.Columns[k];
                    if (dr_2.Table.Columns.Contains(dc1.ColumnName))
                    {
                        ru[dc1.ColumnName.Replace(' ', '_')] = dr_2[dc1.ColumnName];
                    }
                }
                ru["Comparison_Result"] = "Records that exist in Post-Upgrade and not in Pre-Upgrade (" + dtmissingFields2.Rows.Count + ")";
                dt_UnMatched.Rows.Add(ru);
                compared_rowCount++;
            }

        }
        /// <summary>
        /// Merges dt2 into dt1, so dt1 is modified. MissingSchemaAction.Error throws if dt2 has a
        /// column dt1 lacks. GetChanges then returns the rows added or modified since dt1's last
        /// AcceptChanges, or null if there are none.
        /// </summary>
        public static DataTable CompareTwoDataTable(System.Data.DataTable dt1, System.Data.DataTable dt2)
        {
            dt1.Merge(dt2, false, MissingSchemaAction.Error);
            DataTable difference = dt1.GetChanges();
            return difference;

        }

        /// <summary>
        /// For each first-side row, the child query picks second-side candidates by exact key, and
        /// the filter query narrows them to those within tolerance. A row with no candidates adds
        /// nothing here. If the tolerance filter throws, every candidate is used instead. The
        /// passing candidates are reported first. If every candidate passed, CompareTables then
        /// keeps only candidates with no exact twin among them. Otherwise all candidates are
        /// reported again, and the distinct step in DiffCompareTables collapses any identical
        /// repeats.
        /// </summary>
        private void GetUnMatchedRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, ref DataTable dTable_ResultsCheck)
        {
            foreach (DataRow dr_Parent in ds.Tables[0].Rows)
            {
                string squery = CreateDynamicChildQuery(runSettings, ds, dr_Parent);
                string squery1 = CreateDynamicFilterQuery(runSettings, ds, dr_Parent);

                DataRow[] drs_Child = null;
                drs_Child = ds.Tables[1].Select(squery);
                if (drs_Child != null && drs_Child.Count() > 0)
                {
                    DataRow[] drs_Final = null;
                    try
                    {
                        // Select runs on a fresh copy of the candidates, so the returned rows
                        // belong to that copy and not to ds.Tables[1].
                        drs_Final = drs_Child.CopyToDataTable<DataRow>().DefaultView.ToTable(false).Select(squery1);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                        drs_Final = drs_Child.CopyToDataTable<DataRow>().DefaultView.ToTable(false).AsEnumerable().ToArray();
                    }
                    GetDifferenceRecords(ref compared_rowCount, runSettings, ds, dr_Parent, drs_Final, ref dTable_ResultsCheck);
                    DataTable refined_Dt = ds.Tables[1].Clone();
                    // When every candidate passed the filter, both tables hold the same rows, so
                    // CompareTables usually returns few or none and the second report stays small.
                    if (drs_Final.Count() > 0 && drs_Child.Count() == drs_Final.Count())
                    {
                        refined_Dt = CompareTables(drs_Child.CopyToDataTable<DataRow>(), drs_Final.CopyToDataTable<DataRow>());
                    }
                    else
                        refined_Dt = drs_Child.CopyToDataTable<DataRow>();
                    GetDifferenceRecords(ref compared_rowCount, runSettings, ds, dr_Parent, refined_Dt.Select(), ref dTable_ResultsCheck);

                }
            }
        }

        /// <summary>
        /// Writes one result row per candidate, with a "Pre-Upgrade / Post-Upgrade / Outcome" text
        /// for every first-side column. The row goes to dt_Matched only if every column passes.
        /// Otherwise it goes to dt_UnMatched labelled "Differences", and the caller later appends a
        /// count to that label. Each candidate is also imported into dTable_ResultsCheck.
        /// </summary>
        private void GetDifferenceRecords(ref int compared_rowCount, RunSettingsCollection runSettings, DataSet ds, DataRow parentrow, DataRow[] dr_array, ref DataTable dTable_ResultsCheck)
        {
            DataRow dt_result = null;
            DataRow dt_result1 = null;
            foreach (DataRow dr in dr_array)
            {
                bool am_i_matched = true;

                dTable_ResultsCheck.ImportRow(dr);
                // Two draft rows are filled in parallel. Only one is added, chosen by
                // am_i_matched. Cells for columns found on one side only are written solely to the
                // unmatched draft.
                dt_result = dt_Matched.NewRow();
                dt_result1 = dt_UnMatched.NewRow();
                for (int k = 0; k < ds.Tables[0].Columns.Count; k++)
                {
                    // dc belongs to the first-side table, so the parent row can be indexed by the
                    // column object. The candidate row belongs to another table and must be
                    // indexed by name.
                    DataColumn dc = ds.Tables[0].Columns[k];
                    int Variance_Percentage = 0;
                    bool is_Primary = false;
                    bool.TryParse(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Is_Primary.ToString(), out is_Primary);
                    if (runSettings.Count > 0)
                    {
                        // The setting is parsed as a double, made absolute, printed and then
                        // parsed as an int. A fractional setting such as 2.5 prints as "2.5",
                        // which int.TryParse rejects, so the variance becomes 0 and exact
                        // comparison applies.
                        int.TryParse(Math.Abs(GetDoubleValue(runSettings.Where(r => r.Column_Name.ToLower().Trim() == dc.ColumnName.ToLower().Trim()).FirstOrDefault()?.Var_Percentage.ToString())).ToString(), out Variance_Percentage);
                        if (Convert.ToInt32(Variance_Percentage) == 0)
                        {
                            if (parentrow.Table.Columns.Contains(dc.ColumnName))
                            {
                                string fail = string.Empty;
                                string CompareString = string.Empty;
                                string lhs_rhs = string.Empty;
                                string rhs_lhs = string.Empty;
                                if (parentrow.Table.Columns.Contains(dc.ColumnName))
                                    rhs_lhs = parentrow[dc].ToString().ToString();
                                if (dr.Table.Columns.Contains(dc.ColumnName))
                                    lhs_rhs = dr[dc.ColumnName].ToString();

                                // A variance of 0 compares the two values as text,
                                // case-insensitively and after trimming, so "ABC " and "abc" pass.
                                if (string.Compare(rhs_lhs.ToString().ToLower().Trim(), lhs_rhs.ToString().ToLower().Trim()) != 0)
                                {
                                    fail = "Outcome : Fail";
                                    am_i_matched = false;
                                }
                                else
                                    fail = "Outcome : Pass";

                                CompareString = " Pre-Upgrade : " + rhs_lhs + Environment.NewLine + " Post-Upgrade : " + lhs_rhs + Environment.NewLine + " " + fail;
                                dt_result[dc.ColumnName.Replace(' ', '_')] = CompareString;
                                dt_result1[dc.ColumnName.Replace(' ', '_')] = CompareString;
                            }
                            else
                            {
                                try
                                {
                                    dt_result[dc.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                                    dt_result1[dc.ColumnName.Replace(' ', '_')] = System.DBNull.Value;
                                }
                                catch { }
                                am_i_matched = false;
                            }
                        }
                        else
                        {
                            double lhs_rhs = 0;
                            double rhs_lhs = 0;
                            if (parentrow.Table.Columns.Contains(dc.ColumnName))
                                rhs_lhs = GetDoubleValue(parentrow[dc]);
                            if (dr.Table.Columns.Contains(dc.ColumnName))
                                lhs_rhs = GetDoubleValue(dr[dc.ColumnName]);
                            // The change is (post − pre) × 100 / pre. Pre 200 and Post 212 give
                            // 6%, which fails against a variance of 5.
                            double percentage_of_change = (lhs_rhs - rhs_lhs) * 100 / rhs_lhs;
                            // When pre × 100 truncates to 0 (|pre| < 0.01), dividing by pre is
                            // avoided and the raw difference × 100 is used. Pre 0 and Post 0.03
                            // give 3, which passes against a variance of 5.
                            if ((int)(rhs_lhs * 100) == 0)
                            {
                                percentage_of_change = (lhs_rhs - rhs_lhs) * 100;
                            }
                            string fail = string.Empty;

                            if (Math.Abs(percentage_of_change) > Variance_Percentage)
                            {
                                fail = "Outcome : Fail";
                                am_i_matched = false;
                            }
                            else
                                fail = "Outcome : Pass"; string CompareString = " Pre-Upgrade : " + rhs_lhs + Environment.NewLine + " Post-Upgrade : " + lhs_rhs + Environment.NewLine + " Variance : " + Math.Round(percentage_of_change, 3) + " % " + Environment.NewLine + " " + fail;
                            dt_result[dc.ColumnName.Replace(' ', '_')] = CompareString;
                            dt_result1[dc.ColumnName.Replace(' ', '_')] = CompareString;
                        }
                    }
                    else
                    {
                        // With no run settings, the variance stays 0, so any numeric change fails.
                        // Values pass through GetDoubleValue, so text that is not a number counts
                        // as 0 on both sides.
                        double lhs_rhs = 0;
                        double rhs_lhs = 0;
                        if (parentrow.Table.Columns.Contains(dc.ColumnName))
                            rhs_lhs = GetDoubleValue(parentrow[dc]);
                        if (dr.Table.Columns.Contains(dc.ColumnName))
                            lhs_rhs = GetDoubleValue(dr[dc.ColumnName]);
                        double percentage_of_change = (lhs_rhs - rhs_lhs) * 100 / rhs_lhs;
                        if ((int)(rhs_lhs * 100) == 0)
                        {
                            percentage_of_change = (lhs_rhs - rhs_lhs) * 100;
                        }
                        string fail = string.Empty;

                        if (Math.Abs(percentage_of_change) > Variance_Percentage)
                        {
                            fail = "Outcome : Fail";
                            am_i_matched = false;
                        }
                        else
                            fail = "Outcome : Pass"; string CompareString = " Pre-Upgrade : " + rhs_lhs + Environment.NewLine + " Post-Upgrade : " + lhs_rhs + Environment.NewLine + " Variance : " + Math.Round(percentage_of_change, 3) + " % " + Environment.NewLine + " " + fail;
                        dt_result[dc.ColumnName.Replace(' ', '_')] = CompareString;
                        dt_result1[dc.ColumnName.Replace(' ', '_')] = CompareString;
                    }
                    // These loops run once per first-side column, repeating the same writes. Any
                    // failure, such as a column absent from the result schema, is swallowed.
                    try
                    {
                        // A column found only in the second table is reported with an empty
                        // Pre-Upgrade value and always fails the row.
                        foreach (DataColumn dc1 in ds.Tables[1].Columns)
                        {
                            if (!ds.Tables[0].Columns.Contains(dc1.ColumnName))
                            {
                                var value = dr[dc1.ColumnName];
                                string CompareString = " Pre-Upgrade : " + Environment.NewLine + " Post-Upgrade : " + value + Environment.NewLine + " Outcome : Fail";
                                dt_result1[dc1.ColumnName.Replace(' ', '_')] = CompareString;
                                am_i_matched = false;
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // A column found only in the first table is reported with an empty
                        // Post-Upgrade value and always fails the row.
                        foreach (DataColumn dc1 in ds.Tables[0].Columns)
                        {
                            if (!ds.Tables[1].Columns.Contains(dc1.ColumnName))
                            {
                                var value = parentrow[dc1.ColumnName];
                                string CompareString = " Pre-Upgrade : " + value + Environment.NewLine + " Post-Upgrade : " + Environment.NewLine + " Outcome : Fail";
                                dt_result1[dc1.ColumnName.Replace(' ', '_')] = CompareString;
                                am_i_matched = false;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                if (am_i_matched)
                {
                    dt_result["Comparison_Result"] = "Data Matched";
                    dt_Matched.Rows.Add(dt_result);
                }
                else
                {
                    dt_result1["Comparison_Result"] = "Differences";
                    dt_UnMatched.Rows.Add(dt_result1);
                }
                compared_rowCount++;
            }
        }

        /// <summary>
        /// Doubles each apostrophe so the value can sit inside a single-quoted literal in a Select
        /// filter, then trims it to line up with the TRIM applied to the column. "O'Neil " becomes
        /// "O''Neil".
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
        /// Returns 0 for null, DBNull (which prints as an empty string) or any text double.TryParse
        /// rejects under the current culture. "12.5" gives 12.5, "abc" gives 0.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double Value = 0;
            if (val != null)
            {
                double.TryParse(val.ToString(), out Value);
            }
            return Value;
        }
        /// <summary>
        /// Returns the rows of first that have no row in second equal on every shared column,
        /// compared as trimmed text. The result uses first's column names and types. The inputs are
        /// renamed as a side effect. On an exception the error is logged and whatever rows were
        /// already loaded are returned.
        /// </summary>
        public DataTable CompareTables(DataTable first, DataTable second)
        {
            // The copies need distinct names before both can be added to one DataSet.
            first.TableName = "FirstTable";
            second.TableName = "SecondTable";

            //Create Empty Table	
            DataTable table = new DataTable("Difference");
            try
            {

                using (DataSet ds = new DataSet())
                {
                    //Add Copy of Tables
                    ds.Tables.AddRange(new DataTable[] { first.Copy(), second.Copy() });
                    //Add Columns
                    for (int i = 0; i < first.Columns.Count; i++)

                    {
                        table.Columns.Add(first.Columns[i].ColumnName, first.Columns[i].DataType);
                    }
                    //Get Rows From both DataTable 
                    table.BeginLoadData();
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        DataRow[] drs = null;
                        // Uses the exact-match filter with no run settings, so a row with any
                        // differing shared value counts as missing from second.
                        string squery = CreateChildQuery(ds, dr);
                        drs = ds.Tables[1].Select(squery);
                        if (drs == null || drs.Length == 0)
                        {
                            //Adding extra Rows to Table
                            table.LoadDataRow(dr.ItemArray, true);
                        }
                    }
                    table.EndLoadData();
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return table;
        }
    }
}
