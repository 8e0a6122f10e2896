/*
 * Builds the six comparison SQL statements for a report run from two index-aligned column mapping
 * lists: one generator emits SQLite syntax and the other PostgreSQL. In both, the source table is
 * aliased A and the target table B. Each generator walks the source mappings once and appends
 * fragments to parallel builders for every mapped or join column: select lists, key join
 * conditions, per-column difference and match cells, a row fingerprint over exact-match columns,
 * and tolerance conditions for columns with a variance percentage. After the loop the fragments
 * are joined into a Queries object. When join columns exist and duplicateExist is false, rows are
 * paired by key; otherwise whole mapped rows are compared with EXCEPT and INTERSECT and
 * DifferenceQuery is left empty.
 */
using Selvivik.Entities;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Builds the SQLite statements. Table names come from dataCompareModel. The target mapping
        /// is read at the same index as each source mapping, so the target list must be in the same
        /// order and at least as long as the source list.
        /// </summary>
        public static Queries GenerateSQLiteQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, Boolean duplicateExist)
        {
            Queries queries = new Queries();
            // Select lists for each side. The A and B lists alias every column with the target
            // column name.
            StringBuilder allColumnsA = new StringBuilder("");
            StringBuilder allColumnsB = new StringBuilder("");

            // Select lists that alias each side with its own column name.
            StringBuilder allColumnsCasA = new StringBuilder("");
            StringBuilder allColumnsCasB = new StringBuilder("");
            // Per-column cells for the difference and matched reports, separated by ", ".
            StringBuilder allDifColumns = new StringBuilder("");
            StringBuilder allMatColumns = new StringBuilder("");
            // Key columns of A aliased by source name. This is filled only when keys are used, and
            // then serves as the select list of the source duplicate query.
            StringBuilder joinMap = new StringBuilder("");

            // Plain expressions of every included column, without aliases, used as the GROUP BY
            // fallback for the duplicate queries.
            StringBuilder joinSrcCols = new StringBuilder("");
            StringBuilder joinTarCols = new StringBuilder("");

            // Plain key expressions, used as the preferred GROUP BY for the duplicate queries.
            StringBuilder joinSrcGCols = new StringBuilder("");
            StringBuilder joinTarGCols = new StringBuilder("");

            // Key columns of B aliased by target name, the target counterpart of joinMap.
            StringBuilder varQMapMatchedAllFields = new StringBuilder("");
            // Row fingerprints for A and B, built only from exact-match columns (those with
            // Var_Percentage 0). Comparing the two fingerprints decides whether those columns
            // agree.
            StringBuilder varQMapN2M = new StringBuilder("");
            StringBuilder varQMapM2N = new StringBuilder("");
            String varQMapDifferent = "";
            String varQMapEqual = "";
            // conDifStr ORs "tolerance exceeded" tests, conConStr ANDs "cell is not 'NA'" filters,
            // and conSrcStr ANDs key equalities.
            StringBuilder conDifStr = new StringBuilder("");
            StringBuilder conConStr = new StringBuilder("");
            StringBuilder conSrcStr = new StringBuilder("");
            var AMapStr = string.Empty;
            var BMapStr = string.Empty;
            var selAMapStr = string.Empty;
            var selBMapStr = string.Empty;
            // Walks by index so that the source and target mappings at position i describe the
            // same logical column.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn map = sourceMappingCollection.ElementAt(i);
                // Columns that are neither mapped nor keys add nothing, not even separators.
                if (map.Is_Mapped || map.Is_Join)
                {
                    {
                        // Every SQLite column is trimmed on both sides regardless of its type, so
                        // leading and trailing spaces never count as a difference.
                        AMapStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                        BMapStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                        selAMapStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                        selBMapStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    }

                    // allColumnsA grows on every included column, so a non-empty builder marks any
                    // column after the first. Every list then gets its separator here, before the
                    // new entry.
                    if (allColumnsA.Length != 0)
                    {
                        allColumnsA.Append(",");
                        allColumnsB.Append(",");
                        allColumnsCasA.Append(",");
                        allColumnsCasB.Append(",");
                        joinSrcCols.Append(",");
                        joinTarCols.Append(",");
                        allDifColumns.Append(", ");
                        allMatColumns.Append(", ");
                        // Concatenation operators go only between exact-match pieces. The length
                        // check keeps a leading "||" out when every earlier column was a variance
                        // column. Example: for [5% column, exact x, exact y], N2M becomes
                        // IFNULL(x,'')||IFNULL(y,'').
                        if (map.Var_Percentage == 0 && varQMapN2M.Length != 0)
                        {
                            varQMapN2M.Append("||");
                            varQMapM2N.Append("||");
                        }
                    }
                    // Both sides are aliased with the target name, so A and B rows come out with
                    // the same headers.
                    allColumnsA.Append(AMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsB.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsCasA.Append(AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsCasB.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    joinSrcCols.Append(selAMapStr);
                    joinTarCols.Append(selBMapStr);
                    {
                        String vForAStr = string.Empty;
                        String vForMtStr = string.Empty;
                        // A zero percentage means an exact comparison; any other value is an
                        // allowed relative variance.
                        if (map.Var_Percentage == 0)
                        {
                            // Difference cell: an equal value is shown as is, otherwise a two-line
                            // "Benchmark/Result" text. The alias is unquoted because conConStr
                            // refers to the same unquoted target name.
                            vForAStr = "CASE WHEN " + AMapStr + "=" + BMapStr + " THEN " + AMapStr
                                    + " ELSE 'Benchmark: ' ||" + AMapStr + "|| char(10) ||'Result: ' ||" + BMapStr + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
                            vForMtStr = AMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";

                        }
                        else
                        {
                            // Matched cell for a variance column. Variance is
                            // abs(round((|A|-|B|)/|A|*100, 2)), which is relative to A and ignores
                            // signs. Within the allowed percentage it shows both values and the
                            // variance; otherwise it shows 'NA'. The outer CASE has no ELSE, so a
                            // zero or null on either side yields NULL.
                            vForMtStr = " CASE WHEN (abs(" + AMapStr + ")!=0  and abs(" + AMapStr + ") is not null  and abs(" + BMapStr + ")!=0 and abs(" + BMapStr + ") is not null) " +
                            " then CASE WHEN abs(Round(((abs(" + AMapStr + ")-abs(" + BMapStr + "))/abs(" + AMapStr + "))*100,2)) <=" + map.Var_Percentage + " THEN " +
                            " 'Benchmark: ' ||" + AMapStr + "|| char(10) ||'Result: ' ||" + BMapStr + "||char(10)||'Variance:' || abs(Round(((abs(" + AMapStr + ")-abs(" + BMapStr + "))/abs(" + AMapStr + "))*100,2)) " +
                            "||char(10)||'Allowed Variance:' ||" + map.Var_Percentage + "  else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;

                            // Difference cell for a variance column. It mirrors the matched cell
                            // but uses > instead of <=, so a pair that is text in one report is
                            // 'NA' in the other.
                            vForAStr = " CASE WHEN (abs(" + AMapStr + ")!=0  and abs(" + AMapStr + ") is not null  and abs(" + BMapStr + ")!=0 and abs(" + BMapStr + ") is not null) "
                            + " then CASE WHEN abs(Round(((abs(" + AMapStr + ")-abs(" + BMapStr + "))/abs(" + AMapStr + "))*100,2)) >" + map.Var_Percentage + " THEN " +
                            " 'Benchmark: ' ||" + AMapStr + "|| char(10) ||'Result: ' ||" + BMapStr + "||char(10)||'Variance:' || abs(Round(((abs(" + AMapStr + ")-abs(" + BMapStr + "))/abs(" + AMapStr + "))*100,2))" +
                             "||char(10)||'Allowed Variance:' || " + map.Var_Percentage + "  else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;

                        }
                        // Every included column adds exactly one cell to each report list, keeping
                        // the column order of the two lists the same.
                        allDifColumns.Append(vForAStr);
                        allMatColumns.Append(vForMtStr);
                        if (map.Var_Percentage == 0)
                        {
                            // IFNULL turns a null into '' because SQLite || with a NULL operand
                            // gives NULL, which would blank out the whole fingerprint.
                            varQMapN2M.Append("IFNULL(" + AMapStr + ",'')");
                            varQMapM2N.Append("IFNULL(" + BMapStr + ",'')");
                        }

                        // Key columns are used only when duplicateExist is false. If it is true, a
                        // key column with a variance falls through to the variance branch below,
                        // and an exact key column becomes an ordinary fingerprint column.
                        if (map.Is_Join && !duplicateExist)
                        {
                            if (!string.IsNullOrEmpty(conSrcStr.ToString()))
                            {
                                conSrcStr.Append(" and ");
                            }
                            // Key equality is built on the trimmed values. A NULL key on either
                            // side never satisfies "=", so such rows cannot pair up.
                            conSrcStr.Append(AMapStr + " = " + BMapStr);
                            // joinMap and joinSrcGCols are appended together, so the first entry
                            // of each has no leading comma.
                            if (string.IsNullOrEmpty(joinMap.ToString()))
                            {
                                joinMap.Append(AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                joinSrcGCols.Append(AMapStr);
                            }
                            else
                            {
                                joinMap.Append("," + AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                joinSrcGCols.Append("," + AMapStr);
                            }
                            // Same bookkeeping for the target-side key list and group columns.
                            if (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()))
                            {
                                varQMapMatchedAllFields.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                joinTarGCols.Append(BMapStr);
                            }
                            else
                            {
                                varQMapMatchedAllFields.Append("," + BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                joinTarGCols.Append("," + BMapStr);
                            }
                        }
                        else if (map.Var_Percentage != 0)
                        {
                            if (!string.IsNullOrEmpty(conConStr.ToString()))
                            {
                                conConStr.Append(" and ");
                            }
                            // Refers to the alias produced by vForMtStr, so it works only in the
                            // outer query that wraps the matched select.
                            conConStr.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");

                            if (!string.IsNullOrEmpty(conDifStr.ToString()))
                            {
                                conDifStr.Append(" or ");
                            }
                            // Repeats the tolerance test from vForAStr as a WHERE condition. The
                            // conditions are OR-combined, so one column over its limit makes the
                            // row a difference.
                            conDifStr.Append("(abs(" + AMapStr + ")!=0  and abs(" + AMapStr + ") is not null  and abs(" + BMapStr + ")!=0 and abs(" + BMapStr + ") is not null"
                                + " and abs(Round(((abs(" + AMapStr + ")-abs(" + BMapStr + "))/abs(" + AMapStr + "))*100,2)) >" + map.Var_Percentage + ")");

                        }
                    }

                }
            }
            // Pairwise fingerprint tests: "!=" finds rows where any exact column differs, and "="
            // finds rows where all of them agree.
            varQMapDifferent = varQMapN2M.ToString() + "!= " + varQMapM2N.ToString();
            varQMapEqual = varQMapN2M.ToString() + "= " + varQMapM2N.ToString();
            // Counts keys over the whole list. Every Is_Join column passes the filter in the loop,
            // so when rCnt > 0 and duplicateExist is false, conSrcStr and joinMap are both
            // non-empty.
            Int32 rCnt = sourceMappingCollection.Where(k => k.Is_Join).Count();
            if (rCnt > 0 && !duplicateExist)
            {
                // Source rows that have no target row with equal keys.
                queries.OnlyAQuery = @"Select " + allColumnsA.ToString() + " from " + dataCompareModel.Source_Table_Name
                                + " A where not exists (Select 1 from "
                                + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + ")";

                // Target rows that have no source row with equal keys. The builder concatenates
                // through its ToString.
                queries.OnlyBQuery = "Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B where not exists"
                                + " (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + conSrcStr.ToString() + ")";
                // Variance columns exist, so both reports must take them into account.
                if (!string.IsNullOrEmpty(conConStr.ToString()))
                {
                    // A keyed pair is a difference when the exact fingerprint differs or any
                    // variance column exceeds its tolerance.
                    queries.DifferenceQuery = "Select " + allDifColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                            + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and (" + varQMapDifferent + " or " + conDifStr + ")";

                    // Only the exact fingerprint is tested here; the variance columns are filtered
                    // in the wrapper below.
                    queries.MatchedQuery = "Select " + allMatColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                                + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and " + varQMapEqual;

                    // The wrapper keeps the shape symmetric with the matched query; the difference
                    // query adds no outer filter.
                    queries.DifferenceQuery = " Select * from (" + queries.DifferenceQuery + " )  as CD";

                    // Keeps a pair only if every variance cell is not 'NA'. A NULL cell (a zero or
                    // null value) makes "!= 'NA'" unknown, so that pair is dropped too.
                    queries.MatchedQuery = " Select * from (" + queries.MatchedQuery + " )  as CD where " + conConStr;
                }
                else
                {
                    // Without variance columns, the fingerprint alone splits keyed pairs into
                    // differences and matches.
                    queries.DifferenceQuery = "Select " + allDifColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                           + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and " + varQMapDifferent;

                    queries.MatchedQuery = "Select " + allMatColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                                + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and " + varQMapEqual;
                }
                // joinMap is always filled in this branch, so source duplicates are grouped by key
                // columns, and each group with more than one row is listed with its count in cnt.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinMap.ToString()) ? allColumnsA : joinMap) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(joinSrcGCols.ToString()) ? joinSrcCols : joinSrcGCols) + " HAVING count(*)>1";

                // Target duplicates are grouped by target key columns in the same way.
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()) ? allColumnsB : varQMapMatchedAllFields) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(joinTarGCols.ToString()) ? joinTarCols : joinTarGCols) + " HAVING count(*)>1";
            }
            else
            {
                // Set mode, used when there are no keys or duplicates exist. Rows are compared as
                // a whole by column position.
                String exc = "except";
                String nit = "intersect";

                // EXCEPT returns the distinct source rows that have no identical target row.
                queries.OnlyAQuery = @"Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A "
                        + exc + " Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B";

                // The same comparison in the other direction.
                queries.OnlyBQuery = @"Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B "
                        + exc + " Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A";

                // Set mode has no pairing, so it yields no per-cell difference report. Callers get
                // an empty string.
                queries.DifferenceQuery = "";

                // INTERSECT returns the distinct rows present in both tables.
                queries.MatchedQuery = "Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A "
                                + nit + " Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B";

                // joinMap is always empty here, because either no key columns exist or
                // duplicateExist stopped them being built. Duplicates are therefore counted over
                // every mapped column.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinMap.ToString()) ? allColumnsA : joinMap) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(joinSrcGCols.ToString()) ? joinSrcCols : joinSrcGCols) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()) ? allColumnsB : varQMapMatchedAllFields) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(joinTarGCols.ToString()) ? joinTarCols : joinTarGCols) + " HAVING count(*)>1";
            }

            // All six statements are set in either branch; DifferenceQuery may be empty.
            return queries;
        }

        /// <summary>
        /// Builds the PostgreSQL statements. The steps match the SQLite generator, with type-aware
        /// trimming, md5 fingerprints and explicit casts. It reads table names from
        /// dataCompareModel, not from the instance.
        /// </summary>
        public Queries GeneratePostgresQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, Boolean duplicateExist)
        {
            Queries queries = new Queries();
            StringBuilder allColumnsA = new StringBuilder("");
            StringBuilder allColumnsB = new StringBuilder("");
            StringBuilder allColumnsCasA = new StringBuilder("");
            StringBuilder allColumnsCasB = new StringBuilder("");
            StringBuilder allDifColumns = new StringBuilder("");
            StringBuilder allMatColumns = new StringBuilder("");
            StringBuilder joinMap = new StringBuilder("");

            StringBuilder joinSrcCols = new StringBuilder("");
            StringBuilder joinTarCols = new StringBuilder("");

            StringBuilder joinSrcGCols = new StringBuilder("");
            StringBuilder joinTarGCols = new StringBuilder("");

            StringBuilder varQMapMatchedAllFields = new StringBuilder("");
            StringBuilder varQMapN2M = new StringBuilder("");
            StringBuilder varQMapM2N = new StringBuilder("");
            String varQMapDifferent = "";
            String varQMapEqual = "";
            StringBuilder conDifStr = new StringBuilder("");
            StringBuilder conConStr = new StringBuilder("");
            StringBuilder conSrcStr = new StringBuilder("");
            var AMapStr = string.Empty;
            var BMapStr = string.Empty;

            var selAMapStr = string.Empty;
            var selBMapStr = string.Empty;

            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn map = sourceMappingCollection.ElementAt(i);
                if (map.Is_Mapped || map.Is_Join)
                {

                    // PostgreSQL TRIM takes text, so columns of these four types are used raw.
                    // Each side is checked separately, so one side may be trimmed while the other
                    // is not.
                    if (sourceMappingCollection.ElementAt(i).DataType != "DOUBLE" &&
                        sourceMappingCollection.ElementAt(i).DataType != "NUMBER" &&
                        sourceMappingCollection.ElementAt(i).DataType != "OBJECT" &&
                        sourceMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        AMapStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                        selAMapStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    }
                    else
                    {
                        AMapStr = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                        selAMapStr = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    if (targetMappingCollection.ElementAt(i).DataType != "DOUBLE" &&
                        targetMappingCollection.ElementAt(i).DataType != "NUMBER" &&
                        targetMappingCollection.ElementAt(i).DataType != "OBJECT" &&
                        targetMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        BMapStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                        selBMapStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    }
                    else
                    {
                        selBMapStr = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                        BMapStr = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    // As in the SQLite version, a non-empty allColumnsA marks a later column and
                    // triggers separators in every list.
                    if (allColumnsA.Length != 0)
                    {
                        allColumnsA.Append(",");
                        allColumnsB.Append(",");
                        allColumnsCasA.Append(",");
                        allColumnsCasB.Append(",");
                        joinSrcCols.Append(",");
                        joinTarCols.Append(",");
                        allDifColumns.Append(", ");
                        allMatColumns.Append(", ");
                        // The EndsWith check prevents a "||" right after the opening "md5(" when
                        // every earlier column was a variance column. Example: for [5% column,
                        // exact x], N2M becomes md5(COALESCE(md5(x), '-')).
                        if (map.Var_Percentage == 0 && !varQMapN2M.ToString().EndsWith("md5("))
                        {
                            varQMapN2M.Append("||");
                            varQMapM2N.Append("||");
                        }
                    }
                    else
                    {
                        // The first included column opens the outer md5 once, whether or not it is
                        // an exact-match column.
                        varQMapN2M.Append("md5(");
                        varQMapM2N.Append("md5(");
                    }
                    // Unlike in SQLite, each side keeps its own column name here.
                    allColumnsA.Append(AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsB.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsCasA.Append(AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    allColumnsCasB.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    joinSrcCols.Append(selAMapStr);
                    joinTarCols.Append(selBMapStr);

                    String vForAStr = string.Empty;
                    String vForMtStr = string.Empty;
                    if (map.Var_Percentage == 0)
                    {

                        // Both sides are cast to TEXT so that columns of different types compare.
                        // In the ELSE branch, PostgreSQL || gives NULL if either value is NULL, so
                        // the cell is then NULL.
                        vForAStr = " CASE"
                    + " WHEN CAST(" + AMapStr + " AS TEXT) = CAST(" + BMapStr + "  AS TEXT)"
                    + " THEN CAST(" + AMapStr + " AS TEXT)"
                    + " ELSE 'Benchmark: '  || " + AMapStr + " || chr(10) || 'Result: '  || " + BMapStr
                    + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
                        vForMtStr = AMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // Values are cast to DOUBLE PRECISION for the arithmetic, then to NUMERIC,
                        // because PostgreSQL's two-argument round takes numeric. Example: A=200,
                        // B=190 gives (200-190)/200*100 = 5.00; with a 5% limit this cell shows
                        // the text, and with B=189 (5.50) it shows 'NA'.
                        vForMtStr = " CASE WHEN (abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))!=0  and abs(CAST(" + AMapStr + " AS DOUBLE PRECISION)) is not null  and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)) is not null) " +
                        " then CASE WHEN abs(Round(CAST(((abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))-abs(CAST(" + BMapStr + "  AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <=" + map.Var_Percentage + " THEN " +
                        "'Benchmark: ' ||" + AMapStr + "||chr(10)||'Result: ' ||" + BMapStr + "||chr(10)||'Variance:' || abs(Round(CAST(((abs(CAST(" + AMapStr + "  AS DOUBLE PRECISION))-abs(CAST(" + BMapStr + "   AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "  AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) " +
                        "||chr(10)||'Allowed Variance:' ||" + map.Var_Percentage + "  else 'NA'  END END  as " + targetMappingCollection.ElementAt(i).Column_Name;


                        // The difference counterpart, using > so that exactly one of the two
                        // reports shows text for a non-zero pair.
                        vForAStr = " CASE WHEN (abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))!= 0  and abs(CAST(" + AMapStr + " AS DOUBLE PRECISION)) is not null  and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)) is not null) "
                        + " then CASE WHEN abs(Round(CAST(((abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))-abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >" + map.Var_Percentage + " THEN " +
                        "'Benchmark: ' ||" + AMapStr + "||chr(10)||'Result: ' ||" + BMapStr + "||chr(10)||'Variance: ' ||abs(Round(CAST(((abs(CAST(" + AMapStr + "  AS DOUBLE PRECISION))-abs(CAST( " + BMapStr + "   AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "  AS DOUBLE PRECISION)))*100  AS NUMERIC),2))" +
                         "||chr(10)||'Allowed Variance:' || " + map.Var_Percentage + "   else 'NA'  END END  as " + targetMappingCollection.ElementAt(i).Column_Name;

                    }
                    allDifColumns.Append(vForAStr);
                    allMatColumns.Append(vForMtStr);
                    if (map.Var_Percentage == 0)
                    {
                        // Each exact column contributes its own md5 or '-' for null. Fixed-width
                        // hashes keep the column boundaries inside the concatenation, e.g.
                        // ('ab','c') and ('a','bc') give different fingerprints.
                        varQMapN2M.Append("COALESCE(md5(" + AMapStr + "), '-')");
                        varQMapM2N.Append("COALESCE(md5(" + BMapStr + "), '-')");
                    }

                    if (map.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(conSrcStr.ToString()))
                        {
                            conSrcStr.Append(" and ");
                        }
                        // Keys are compared as text with NULL mapped to ' ', so two NULL keys pair
                        // up, as do a NULL key and a single space.
                        conSrcStr.Append(" COALESCE(CAST(" + AMapStr + " AS TEXT),' ') =  COALESCE(CAST(" + BMapStr + " AS TEXT),' ')");
                        if (string.IsNullOrEmpty(joinMap.ToString()))
                        {
                            joinMap.Append(AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinSrcGCols.Append(AMapStr);
                        }
                        else
                        {
                            joinMap.Append("," + AMapStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinSrcGCols.Append("," + AMapStr);
                        }
                        if (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()))
                        {
                            varQMapMatchedAllFields.Append(BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinTarGCols.Append(BMapStr);
                        }
                        else
                        {
                            varQMapMatchedAllFields.Append("," + BMapStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            joinTarGCols.Append("," + BMapStr);
                        }

                    }
                    else if (map.Var_Percentage != 0)
                    {
                        // stringA is "within tolerance" and stringB is "over tolerance" for one
                        // column. Both are false when either value is zero or null.
                        String stringA = "  (abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))!=0  and abs(CAST(" + AMapStr + " AS DOUBLE PRECISION)) is not null  and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)) is not null) "
                                        + " and abs(Round(CAST(((abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))-abs(CAST(" + BMapStr + "  AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <=" + map.Var_Percentage;
                        String stringB = "  (abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))!= 0  and abs(CAST(" + AMapStr + " AS DOUBLE PRECISION)) is not null  and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)) is not null) "
                        + " and abs(Round(CAST(((abs(CAST(" + AMapStr + " AS DOUBLE PRECISION))-abs(CAST(" + BMapStr + " AS DOUBLE PRECISION)))/abs(CAST(" + AMapStr + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >" + map.Var_Percentage;

                        if (!string.IsNullOrEmpty(conConStr.ToString()))
                        {
                            conConStr.Append(" and ");
                        }
                        // AND-combined, so a matched row needs every variance column within its
                        // limit.
                        conConStr.Append(" " + stringA + "  ");

                        if (!string.IsNullOrEmpty(conDifStr.ToString()))
                        {
                            conDifStr.Append(" or ");
                        }
                        // OR-combined, so one variance column over its limit is enough for a
                        // difference.
                        conDifStr.Append(" " + stringB + " ");

                    }

                }
            }
            // Closes the outer md5 opened on the first included column.
            varQMapN2M.Append(")");
            varQMapM2N.Append(")");
            varQMapDifferent = varQMapN2M.ToString() + " != " + varQMapM2N.ToString();
            varQMapEqual = varQMapN2M.ToString() + "= " + varQMapM2N.ToString();
            // As in SQLite, when this is non-zero and duplicateExist is false, key conditions and
            // joinMap are non-empty.
            Int32 rCnt = sourceMappingCollection.Where(k => k.Is_Join).Count();
            if (rCnt > 0 && !duplicateExist)
            {
                queries.OnlyAQuery = @"Select " + allColumnsA.ToString() + " from " + dataCompareModel.Source_Table_Name
                    + " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + ")";

                queries.OnlyBQuery = "Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B where not exists"
                                       + " (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + conSrcStr.ToString() + ")";

                if (!string.IsNullOrEmpty(conConStr.ToString()))
                {
                    // A keyed pair is a difference when any variance column exceeds its limit or
                    // the exact fingerprint differs.
                    queries.DifferenceQuery = "Select " + allDifColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                            + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and (" + conDifStr.ToString() + " or " + varQMapDifferent + ")";

                    // A match needs all variance columns within limits and equal fingerprints. The
                    // tolerance test sits in the WHERE clause directly, so no wrapper query is
                    // needed. A zero or null variance value fails its test, so that pair is not a
                    // match.
                    queries.MatchedQuery = "Select " + allMatColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                                + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and (" + conConStr.ToString() + " and " + varQMapEqual + ")";
                }
                else
                {
                    // Without variance columns, the fingerprint alone decides.
                    queries.DifferenceQuery = "Select " + allDifColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                           + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and " + varQMapDifferent;

                    queries.MatchedQuery = "Select " + allMatColumns + " from " + dataCompareModel.Source_Table_Name + " A,"
                                + dataCompareModel.Target_Table_Name + " B where " + conSrcStr.ToString() + " and " + varQMapEqual;
                }
                // joinMap is non-empty in this branch, so source duplicates are grouped by key
                // columns.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinMap.ToString()) ? allColumnsCasA : joinMap) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(joinSrcGCols.ToString()) ? joinSrcCols : joinSrcGCols) + " HAVING count(*)>1";

                // Target duplicates are grouped by target key columns in the same way.
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()) ? allColumnsCasB : varQMapMatchedAllFields) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(joinTarGCols.ToString()) ? joinTarCols : joinTarGCols) + " HAVING count(*)>1";
            }
            else
            {
                // Set mode, as in SQLite: whole rows are compared by position and DifferenceQuery
                // stays empty.
                String exc = "except";
                String nit = "intersect";

                // Source rows with no identical target row, returned as distinct rows.
                queries.OnlyAQuery = @"Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A "
                        + exc + " Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B";

                queries.OnlyBQuery = @"Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B "
                        + exc + " Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A";

                queries.DifferenceQuery = "";

                // Rows present in both tables.
                queries.MatchedQuery = "Select " + allColumnsA + " from " + dataCompareModel.Source_Table_Name + " A "
                                + nit + " Select " + allColumnsB + " from " + dataCompareModel.Target_Table_Name + " B";

                // joinMap is empty here, so the fallback lists every mapped column, each aliased
                // by its own source name.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinMap.ToString()) ? allColumnsCasA : joinMap) + ", COUNT(*) cnt"
                     + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(joinSrcGCols.ToString()) ? joinSrcCols : joinSrcGCols) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(varQMapMatchedAllFields.ToString()) ? allColumnsCasB : varQMapMatchedAllFields) + ", COUNT(*) cnt"
                                + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(joinTarGCols.ToString()) ? joinTarCols : joinTarGCols) + " HAVING count(*)>1";
            }
            // The result holds the six statements; DifferenceQuery is empty in set mode.
            return queries;
        }
    }
}
