/*
 * Builds the SQL text for comparing a source table (alias A) with a target table (alias B), with
 * one generator for Oracle and one for SQLite. It also runs queries against a per-run SQLite file,
 * creates tables in a work schema and turns a DataTable into XML. Both generators walk the source
 * and target mapping collections in parallel by index. They collect comma lists, join conditions,
 * tolerance conditions and a row-level fingerprint in StringBuilders, and only at the end assemble
 * the six strings of a Queries object. When a join key exists and no duplicates were reported,
 * rows are paired on the keys; otherwise the generators fall back to set operations over whole
 * rows.
 */
namespace Selvivik.CommonControls.Model.Upgrade
{
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Data;
    using Selvivik.Common.Helper;
    using Selvivik.Common.Logging;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;
    using System.IO;
    using System.Text;

    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Returns Oracle SQL for source-only rows, target-only rows, paired rows that differ,
        /// paired rows that match, and duplicate groups on each side. The fragments built in the
        /// loop are reused across several of these statements, so one fragment change affects every
        /// query that includes it. targetMappingCollection must hold at least as many entries as
        /// sourceMappingCollection, because entry i of each describes the same compared column.
        /// When duplicateExist is true, join keys are ignored and the set-based branch at the end
        /// is used.
        /// </summary>
        public static Queries GenerateOracleQueries(UpgradeRunModel dataCompareModel,
           MappingColumnCollection sourceMappingCollection,
           MappingColumnCollection targetMappingCollection,
           bool duplicateExist)
        {
            Queries queries = new Queries();
            // Select-list fragments. onlyAQuery and onlyBQuery alias both sides to the target
            // column names so their columns line up for MINUS and INTERSECT. The matching lists
            // are bare TRIM expressions used as GROUP BY fallbacks.
            StringBuilder onlyAQuery = new StringBuilder("");
            StringBuilder onlyBQuery = new StringBuilder("");
            StringBuilder matchingQuery = new StringBuilder("");
            StringBuilder matchingQueryTarget = new StringBuilder("");
            StringBuilder matchedQueryTarget = new StringBuilder("");
            StringBuilder differenceQuery = new StringBuilder("");
            StringBuilder duplicateQuerySourceOnColumns = new StringBuilder("");
            StringBuilder duplicateGroupByQuerySrc = new StringBuilder("");
            StringBuilder duplicateGroupByQueryTar = new StringBuilder("");
            StringBuilder duplicateQueryTargetOnColumns = new StringBuilder("");
            // Tolerance conditions. sum_difference collects the within-limit tests joined by " and
            // ". sum_difference_reverse collects the over-limit tests joined by " or ".
            StringBuilder sum_difference = new StringBuilder("");
            StringBuilder sum_difference_reverse = new StringBuilder("");
            // Row fingerprint over the exact-match columns, built as an outer ORA_HASH( around the
            // concatenated ORA_HASH of each such column, one builder per side.
            StringBuilder sumDiffQuerySource = new StringBuilder("");
            StringBuilder sumDiffQueryTarget = new StringBuilder("");
            string sumDiffQuerySourceString = "";
            string sumDiffQueryTargetString = "";
            // Join condition over the key columns, joined by " and ". It is used both in the NOT
            // EXISTS subqueries and in the A,B pairing.
            StringBuilder groupByQuerySource = new StringBuilder("");
            StringBuilder groupByColumnsSource = new StringBuilder("");
            StringBuilder groupByColumnsTarget = new StringBuilder("");
            string src_columnname = "";
            string tgt_columnname = "";
            string src_column_trim = "";
            string tgt_column_trim = "";
            // ElementAt is called by index on both collections, so the source and target mappings
            // are assumed to be in the same order and of matching length.
            for (int mapCollectionCounter = 0; mapCollectionCounter < sourceMappingCollection.Count; mapCollectionCounter++)
            {
                // An entry takes part when it is mapped or a join key. A join key that is not
                // mapped is still compared and selected.
                if (sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Mapped || sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Join)
                {
                    // Column names are wrapped in double quotes, so Oracle treats them
                    // case-sensitively, and every value is compared after TRIM.
                    src_columnname = "\"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    tgt_columnname = "\"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    src_column_trim = "TRIM(A." + src_columnname + ")";
                    tgt_column_trim = "TRIM(B." + tgt_columnname + ")";
                    // Separators depend on whether anything was appended before, so fragments
                    // start clean at the first qualifying entry.
                    if (onlyAQuery.Length != 0)
                    {
                        onlyAQuery.Append(",");
                        onlyBQuery.Append(",");
                        matchingQuery.Append(",");
                        matchingQueryTarget.Append(",");
                        duplicateQuerySourceOnColumns.Append(",");
                        duplicateQueryTargetOnColumns.Append(",");
                        differenceQuery.Append(", ");
                        matchedQueryTarget.Append(", ");
                        // A "||" is added only between two hash terms. While the fingerprint still
                        // holds just "ORA_HASH(", the earlier entries were all tolerance columns,
                        // and adding the separator would leave a leading "||". For example, with a
                        // tolerance entry first and an exact entry second, the fingerprint reads
                        // "ORA_HASH(ORA_HASH(TRIM(A.x))". It does not read
                        // "ORA_HASH(||ORA_HASH(...".
                        if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0 && sumDiffQuerySource.ToString() != "ORA_HASH(")
                        {
                            sumDiffQuerySource.Append("||");
                            sumDiffQueryTarget.Append("||");
                        }
                    }
                    else
                    {
                        // Runs on the first qualifying entry only, since onlyAQuery is empty only
                        // then. This opens the outer hash call that is closed after the loop.
                        sumDiffQuerySource.Append("ORA_HASH(");
                        sumDiffQueryTarget.Append("ORA_HASH(");
                    }
                    // Both only-lists use the target column name as alias. The duplicate lists
                    // below use each side's own name.
                    onlyAQuery.Append(src_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    onlyBQuery.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    duplicateQuerySourceOnColumns.Append(src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    duplicateQueryTargetOnColumns.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    // matchingQuery and matchingQueryTarget are used as GROUP BY lists when no
                    // join keys were collected.
                    matchingQuery.Append(src_column_trim);
                    matchingQueryTarget.Append(tgt_column_trim);
                    string differenceColumnsQueryTarget = string.Empty;
                    string matchedColumnsQueryTarget = string.Empty;

                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0)
                    {
                        // Exact column in the difference output. Oracle DECODE treats two NULLs as
                        // equal, so equal or both-NULL values show the source value alone.
                        // Otherwise the cell shows "Pre-Connection: " with the source value and
                        // "Post-Connection: " with the target value, on two lines joined by
                        // chr(10).
                        differenceColumnsQueryTarget = "Decode(" + src_column_trim + "," + tgt_column_trim + "," + src_column_trim + ",'Pre-Connection: ' ||" + src_column_trim + "||chr(10)||'Post-Connection: ' ||" + tgt_column_trim + ") as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name; ;
                        matchedColumnsQueryTarget = src_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    }
                    else
                    {
                        // Tolerance column in the matched output. The variance is
                        // abs(round((|src|−|tgt|)/|src|×100, 2)), measured relative to the source
                        // magnitude. Example: source 200 and target 190 give 5, and with
                        // Var_Percentage 10, 5 ≤ 10 shows both values, the variance and the
                        // allowed limit. The inner ELSE gives 'NA'. The outer CASE has no ELSE, so
                        // the cell is NULL when either value is 0 or NULL.
                        matchedColumnsQueryTarget = " CASE WHEN (abs(" + src_column_trim + ")!=0 " +
                               " and abs(" + src_column_trim + ") is not null " +
                               " and abs(" + tgt_column_trim + ")!=0" +
                               " and abs(" + tgt_column_trim + ") is not null) " +
                               " then CASE WHEN abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                               " <=" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + " THEN 'Pre-Connection: ' ||" + src_column_trim +
                               "||chr(10)||'Post-Connection: ' ||" + tgt_column_trim + "||chr(10)||'Variance:' || abs(Round(((abs(" + src_column_trim + ")" +
                               "-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2)) ||chr(10)||'Allowed Variance:' ||" +
                               sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "" +
                               "  else 'NA' END END as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name;

                        // Mirror of the matched expression with ">" in place of "<=". With source
                        // 200 and target 170 the variance is 15, which is over a limit of 10, so
                        // the detail text is shown; with target 190 the cell is 'NA'.
                        differenceColumnsQueryTarget = " CASE WHEN (abs(" + src_column_trim + ")!= 0 " +
                               " and abs(" + src_column_trim + ") is not null " +
                               " and abs(" + tgt_column_trim + ")!=0" +
                               " and abs(" + tgt_column_trim + ") is not null) " +
                               " then CASE WHEN abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                               " >" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + " THEN 'Pre-Connection: ' ||" + src_column_trim +
                               "||chr(10)||'Post-Connection: ' ||" + tgt_column_trim + "||chr(10)||'Variance: ' ||abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                               "||chr(10)||'Allowed Variance:' || " + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "" +
                               "   else 'NA' END END " +
                               " as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name;
                    }
                    differenceQuery.Append(differenceColumnsQueryTarget);
                    matchedQueryTarget.Append(matchedColumnsQueryTarget);

                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0)
                    {
                        // Only exact columns enter the fingerprint. Tolerance columns are judged
                        // through the conditions built below and never through the hash.
                        sumDiffQuerySource.Append("ORA_HASH(" + src_column_trim + ")");
                        sumDiffQueryTarget.Append("ORA_HASH(" + tgt_column_trim + ")");
                    }
                    // With duplicateExist true, no key condition is built here, and the final
                    // branch also refuses pairing. This keeps the two checks consistent.
                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(groupByQuerySource.ToString()))
                        {
                            groupByQuerySource.Append(" and ");
                        }
                        // NVL maps NULL keys to a single space, so two NULL keys pair up. In
                        // Oracle, TRIM of an all-blank value is NULL, so blank and NULL keys also
                        // pair.
                        groupByQuerySource.Append(" NVL(" + src_column_trim + ",' ') =  NVL(" + tgt_column_trim + ",' ')");
                        // The key lists feed the duplicate queries. The aliased list is the select
                        // list and the bare list is the GROUP BY, built in step so that both name
                        // the same expressions.
                        if (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()))
                        {
                            duplicateGroupByQuerySrc.Append(src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsSource.Append(src_column_trim);
                        }
                        else
                        {
                            duplicateGroupByQuerySrc.Append("," + src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsSource.Append("," + src_column_trim);

                        }
                        if (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()))
                        {
                            duplicateGroupByQueryTar.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsTarget.Append(tgt_column_trim);

                        }
                        else
                        {
                            duplicateGroupByQueryTar.Append("," + tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsTarget.Append("," + tgt_column_trim);
                        }
                    }
                    else if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage != 0)
                    {
                        // Tolerance tests written against the raw expressions rather than output
                        // aliases. This lets them sit directly in the WHERE clause of the paired
                        // query. Both tests require nonzero, non-null values on both sides, so a
                        // row with a 0 or NULL in a tolerance column satisfies neither test.
                        string matchString = " (abs(" + src_column_trim + ")!=0 " +
                               " and abs(" + src_column_trim + ") is not null " +
                               " and abs(" + tgt_column_trim + ")!=0" +
                               " and abs(" + tgt_column_trim + ") is not null)" +
                               " and abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                               " <=" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "";
                        string differenceString = "  (abs(" + src_column_trim + ")!= 0 " +
                                 " and abs(" + src_column_trim + ") is not null " +
                                 " and abs(" + tgt_column_trim + ")!=0" +
                                 " and abs(" + tgt_column_trim + ") is not null) " +
                                 " and abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                                 " >" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "";
                        // Within-limit tests must all hold for a match, while any single
                        // over-limit test marks a difference. Hence the different joiners.
                        if (!string.IsNullOrEmpty(sum_difference.ToString()))
                        {
                            sum_difference.Append(" and ");
                        }
                        if (!string.IsNullOrEmpty(sum_difference_reverse.ToString()))
                        {
                            sum_difference_reverse.Append(" or ");
                        }
                        sum_difference.Append(" " + matchString + "  ");
                        sum_difference_reverse.Append(" " + differenceString + " ");
                    }
                }
            }
            // These close the ORA_HASH( opened at the first qualifying entry. Without them the hash expressions would
            // not parse.
            sumDiffQuerySource.Append(")");
            sumDiffQueryTarget.Append(")");

            // A pair differs when the fingerprints are unequal and matches when they are equal. If
            // no exact column qualified, the fingerprint is just "ORA_HASH()" on each side.
            sumDiffQuerySourceString = sumDiffQuerySource.ToString() + " != " + sumDiffQueryTarget.ToString();
            sumDiffQueryTargetString = sumDiffQuerySource.ToString() + "= " + sumDiffQueryTarget.ToString();

            // The pairing branch is chosen when any entry in the whole collection is a join key
            // and duplicates were not reported.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && !duplicateExist)
            {
                // Source-only rows are source rows with no target row satisfying the key
                // condition, and target-only rows are the reverse. Non-key columns play no part
                // here.
                queries.OnlyAQuery = "Select " + onlyAQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A " +
                    "where not exists " +
                    "(Select 1 from " + dataCompareModel.Target_Table_Name +
                    " B where " + groupByQuerySource.ToString() + ")";

                queries.OnlyBQuery = "Select " + onlyBQuery.ToString() +
                   " from " + dataCompareModel.Target_Table_Name + " B " +
                   "where not exists (Select 1 from " + dataCompareModel.Source_Table_Name +
                   " A where " + groupByQuerySource.ToString() + ")";
                // Tolerance conditions exist only when a non-key column has a nonzero
                // Var_Percentage.
                if (!string.IsNullOrEmpty(sum_difference.ToString()))
                {
                    // A paired row is a difference when any tolerance column is over its limit or
                    // any exact column differs, as seen through the fingerprint.
                    queries.DifferenceQuery = "Select " + differenceQuery + " from " + dataCompareModel.Source_Table_Name +
                            " A," + dataCompareModel.Target_Table_Name +
                            " B where " + groupByQuerySource.ToString() + " and (" + sum_difference_reverse + " or " + sumDiffQuerySourceString + ")";

                    // A paired row matches only when every tolerance column is within its limit
                    // and the fingerprints are equal. A row that passes neither test, such as one
                    // with a zero tolerance value and equal fingerprints, appears in neither
                    // result.
                    queries.MatchedQuery = "Select " + matchedQueryTarget + " from " + dataCompareModel.Source_Table_Name +
                           " A," + dataCompareModel.Target_Table_Name +
                           " B where " + groupByQuerySource.ToString() + " and (" + sum_difference + " and " + sumDiffQueryTargetString + ")";
                }
                else
                {
                    // Without tolerance columns the fingerprint alone splits paired rows into
                    // differences and matches.
                    queries.DifferenceQuery = "Select " + differenceQuery + " from " + dataCompareModel.Source_Table_Name +
                            " A," + dataCompareModel.Target_Table_Name +
                            " B where " + groupByQuerySource.ToString() + " and " + sumDiffQuerySourceString + "";

                    queries.MatchedQuery = "Select " + matchedQueryTarget + " from " + dataCompareModel.Source_Table_Name +
                           " A," + dataCompareModel.Target_Table_Name +
                           " B where " + groupByQuerySource.ToString() + " and " + sumDiffQueryTargetString + "";
                }

                // In this branch the key lists are filled, because a join key exists and
                // duplicateExist is false. Duplicates are therefore counted per key combination,
                // and each group with more than one row is returned with its count in cnt.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()) ? duplicateQuerySourceOnColumns.ToString() : duplicateGroupByQuerySrc.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                   "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsSource.ToString()) ? matchingQuery.ToString() : groupByColumnsSource.ToString()) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()) ? duplicateQueryTargetOnColumns.ToString() : duplicateGroupByQueryTar.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsTarget.ToString()) ? matchingQueryTarget.ToString() : groupByColumnsTarget.ToString()) + " HAVING count(*)>1";
            }
            else
            {
                // The set-based branch is reached when there is no join key or duplicates were
                // reported. Rows are compared as whole trimmed tuples, and no per-row pairing
                // takes place.
                string minus = "minus";
                string intersect = "intersect";

                // MINUS returns distinct source tuples not found in the target. The two select
                // lists are matched by position, which is why both use the same order and target
                // aliases.
                queries.OnlyAQuery = "Select " + onlyAQuery.ToString() +
                    " from " + dataCompareModel.Source_Table_Name + " A " + minus +
                    " Select " + onlyBQuery.ToString() + " from " + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + onlyBQuery.ToString() +
                    " from " + dataCompareModel.Target_Table_Name + " B " + minus +
                    " Select " + onlyAQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A";

                // No difference query is possible without keys to pair rows, so it is left empty.
                // Callers get "" instead of null.
                queries.DifferenceQuery = "";


                // INTERSECT returns the distinct tuples present on both sides.
                queries.MatchedQuery = "Select " + onlyAQuery.ToString() +
                   " from " + dataCompareModel.Source_Table_Name + " A " +
                   intersect +
                   " Select " + onlyBQuery.ToString() + " from " + dataCompareModel.Target_Table_Name + " B";

                // The key lists are only filled in the pairing case, so here the duplicate queries
                // always group on every compared column.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()) ? duplicateQuerySourceOnColumns.ToString() : duplicateGroupByQuerySrc.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsSource.ToString()) ? matchingQuery.ToString() : groupByColumnsSource.ToString()) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()) ? duplicateQueryTargetOnColumns.ToString() : duplicateGroupByQueryTar.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsTarget.ToString()) ? matchingQueryTarget.ToString() : groupByColumnsTarget.ToString()) + " HAVING count(*)>1";
            }
            return queries;
        }


        /// <summary>
        /// SQLite counterpart of GenerateOracleQueries, with the same inputs, the same
        /// parallel-index walk and the same six outputs. SQLite has no ORA_HASH, so the
        /// exact-column fingerprint is a plain concatenation. Tolerance rows are filtered in an
        /// outer query over the output aliases rather than by repeating the expressions.
        /// </summary>
        public static Queries GenerateSQLiteQueries(UpgradeRunModel dataCompareModel,
            MappingColumnCollection sourceMappingCollection,
            MappingColumnCollection targetMappingCollection,
            bool duplicateExist)
        {
            Queries queries = new Queries();
            StringBuilder onlyAQuery = new StringBuilder("");
            StringBuilder onlyBQuery = new StringBuilder("");
            StringBuilder matchingQuery = new StringBuilder("");
            StringBuilder matchingQueryTarget = new StringBuilder("");
            StringBuilder matchedQueryTarget = new StringBuilder("");
            StringBuilder differenceQuery = new StringBuilder("");
            StringBuilder duplicateQuerySourceOnColumns = new StringBuilder("");
            StringBuilder duplicateGroupByQuerySrc = new StringBuilder("");
            StringBuilder duplicateGroupByQueryTar = new StringBuilder("");
            StringBuilder duplicateQueryTargetOnColumns = new StringBuilder("");
            StringBuilder sum_difference = new StringBuilder("");
            StringBuilder sum_difference_reverse = new StringBuilder("");
            StringBuilder sumDiffQuerySource = new StringBuilder("");
            StringBuilder sumDiffQueryTarget = new StringBuilder("");
            string sumDiffQuerySourceString = "";
            string sumDiffQueryTargetString = "";
            StringBuilder groupByQuerySource = new StringBuilder("");
            StringBuilder groupByColumnsSource = new StringBuilder("");
            StringBuilder groupByColumnsTarget = new StringBuilder("");
            string src_columnname = "";
            string tgt_columnname = "";
            string src_column_trim = "";
            string tgt_column_trim = "";


            for (int mapCollectionCounter = 0; mapCollectionCounter < sourceMappingCollection.Count; mapCollectionCounter++)
            {
                if (sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Mapped || sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Join)
                {
                    src_columnname = "\"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    tgt_columnname = "\"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    src_column_trim = "TRIM(A." + src_columnname + ")";
                    tgt_column_trim = "TRIM(B." + tgt_columnname + ")";
                    // Unlike the Oracle version, no opening call is written at the first entry,
                    // because the fingerprint here is a bare concatenation with nothing to close.
                    if (onlyAQuery.Length != 0)
                    {
                        onlyAQuery.Append(",");
                        onlyBQuery.Append(",");
                        matchingQuery.Append(",");
                        matchingQueryTarget.Append(",");
                        duplicateQuerySourceOnColumns.Append(",");
                        duplicateQueryTargetOnColumns.Append(",");
                        differenceQuery.Append(", ");
                        matchedQueryTarget.Append(", ");
                        // A non-empty builder means an exact column was already added. This
                        // prevents a leading "||" when earlier entries were tolerance columns.
                        if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0 && sumDiffQuerySource.Length != 0)
                        {
                            sumDiffQuerySource.Append("||");
                            sumDiffQueryTarget.Append("||");
                        }
                    }

                    onlyAQuery.Append(src_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    onlyBQuery.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    duplicateQuerySourceOnColumns.Append(src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    duplicateQueryTargetOnColumns.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                    matchingQuery.Append(src_column_trim);
                    matchingQueryTarget.Append(tgt_column_trim);
                    string differenceColumnsQueryTargetColumns = string.Empty;
                    string matchedColumnsQueryTarget = string.Empty;
                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0)
                    {
                        // Exact column in the difference output, written with CASE because SQLite
                        // has no DECODE. Equal values show the source value, and otherwise both
                        // values are shown on two lines joined by char(10). In SQLite a NULL on
                        // either side makes the "=" test not true, so such a row takes the ELSE
                        // branch.
                        differenceColumnsQueryTargetColumns = "CASE WHEN " + src_column_trim + "=" + tgt_column_trim + " THEN " + src_column_trim + " ELSE 'Pre-Connection: ' ||" + src_column_trim + "|| char(10) " +
                            "||'Post-Connection: ' ||" + tgt_column_trim + " END as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name;

                        matchedColumnsQueryTarget = src_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"";
                    }
                    else
                    {
                        // Same variance rule as the Oracle version: relative to |source|, rounded
                        // to two places, giving 'NA' when outside the limit and NULL when either
                        // value is 0 or NULL. The alias is the target column name, which the outer
                        // filter built below refers to.
                        matchedColumnsQueryTarget = " CASE WHEN (abs(" + src_column_trim + ")!=0 " +
                             " and abs(" + src_column_trim + ") is not null " +
                             " and abs(" + tgt_column_trim + ")!=0" +
                             " and abs(" + tgt_column_trim + ") is not null) " +
                             " then CASE WHEN abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                             " <=" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + " THEN  'Pre-Connection: ' ||" + src_column_trim + "|| char(10) " +
                             "||'Post-Connection: ' ||" + tgt_column_trim + "||char(10)||'Variance:' || abs(Round(((abs(" + src_column_trim + ")" +
                             "-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))||char(10)||'Allowed Variance:' || " +
                             sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "" +
                             "   else 'NA' END END " +
                             " as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name;

                        differenceColumnsQueryTargetColumns = " CASE WHEN (abs(" + src_column_trim + ")!=0 " +
                             " and abs(" + src_column_trim + ") is not null " +
                             " and abs(" + tgt_column_trim + ")!=0" +
                             " and abs(" + tgt_column_trim + ") is not null) " +
                             " then CASE WHEN abs(Round(((abs(" + src_column_trim + ")-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))" +
                             " >" + sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + " THEN  'Pre-Connection: ' ||" + src_column_trim + "|| char(10) " +
                             "||'Post-Connection: ' ||" + tgt_column_trim + "||char(10)||'Variance:' || abs(Round(((abs(" + src_column_trim + ")" +
                             "-abs(" + tgt_column_trim + "))/abs(" + src_column_trim + "))*100,2))||char(10)||'Allowed Variance:' || " +
                             sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage + "" +
                             "   else 'NA' END END " +
                             " as " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name;
                    }
                    differenceQuery.Append(differenceColumnsQueryTargetColumns);
                    matchedQueryTarget.Append(matchedColumnsQueryTarget);

                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage == 0)
                    {
                        // IFNULL turns a NULL column into an empty string before concatenation.
                        // This stops a single NULL from making the whole fingerprint NULL, but it
                        // also means NULL and '' contribute the same.
                        sumDiffQuerySource.Append("IFNULL(" + src_column_trim + ",'')");
                        sumDiffQueryTarget.Append("IFNULL(" + tgt_column_trim + ",'')");
                    }

                    if (sourceMappingCollection.ElementAt(mapCollectionCounter).Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(groupByQuerySource.ToString()))
                        {
                            groupByQuerySource.Append(" and ");
                        }
                        // The key condition uses plain "=", so unlike the Oracle NVL form, a NULL
                        // key on either side never pairs and that row shows up in the only-A or
                        // only-B result.
                        groupByQuerySource.Append(src_column_trim + " = " + tgt_column_trim);
                        if (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()))
                        {
                            duplicateGroupByQuerySrc.Append(src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsSource.Append(src_column_trim);

                        }
                        else
                        {
                            duplicateGroupByQuerySrc.Append("," + src_column_trim + " as \"" + sourceMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsSource.Append("," + src_column_trim);
                        }
                        if (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()))
                        {
                            duplicateGroupByQueryTar.Append(tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsTarget.Append(tgt_column_trim);

                        }
                        else
                        {
                            duplicateGroupByQueryTar.Append("," + tgt_column_trim + " as \"" + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + "\"");
                            groupByColumnsTarget.Append("," + tgt_column_trim);
                        }
                    }
                    else if (sourceMappingCollection.ElementAt(mapCollectionCounter).Var_Percentage != 0)
                    {
                        // These conditions name output columns and not table columns, so they are
                        // only valid in the outer SELECT * FROM (...) AS CD wrapper. In the
                        // matched output, a value other than 'NA' means within limit; in the
                        // difference output, it means over limit.
                        if (!string.IsNullOrEmpty(sum_difference.ToString()))
                        {
                            sum_difference.Append(" and ");
                        }
                        sum_difference.Append(" " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + " !=  'NA' ");
                        if (!string.IsNullOrEmpty(sum_difference_reverse.ToString()))
                        {
                            sum_difference_reverse.Append(" or ");
                        }
                        sum_difference_reverse.Append(" " + targetMappingCollection.ElementAt(mapCollectionCounter).Column_Name + " !=  'NA' ");
                    }
                }
            }
            // Source-side and target-side concatenations compared with "!=" for differences and
            // "=" for matches. With no exact columns both sides are empty and the text becomes "
            // != " with nothing around it.
            sumDiffQuerySourceString = sumDiffQuerySource.ToString() + " != " + sumDiffQueryTarget.ToString();
            sumDiffQueryTargetString = sumDiffQuerySource.ToString() + "= " + sumDiffQueryTarget.ToString();



            // Branch choice as in the Oracle version: pairing on keys when any entry is a join key
            // and duplicateExist is false.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && !duplicateExist)
            {
                queries.OnlyAQuery = "Select " + onlyAQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A " +
                    "where not exists " +
                    "(Select 1 from " + dataCompareModel.Target_Table_Name +
                    " B where " + groupByQuerySource.ToString() + ")";

                queries.OnlyBQuery = "Select " + onlyBQuery.ToString() +
                   " from " + dataCompareModel.Target_Table_Name + " B " +
                   "where not exists (Select 1 from " + dataCompareModel.Source_Table_Name +
                   " A where " + groupByQuerySource.ToString() + ")";

                // The inner queries first keep rows whose exact-column concatenation is equal. The
                // outer wrapper then keeps rows where any tolerance column is not 'NA' for
                // differences, or where every tolerance column is not 'NA' for matches. Rows whose
                // exact columns differ are added to the differences directly. Among the others, a
                // tolerance column that is NULL because of a 0 or null value passes neither test,
                // since NULL != 'NA' is not true.
                if (!string.IsNullOrEmpty(sum_difference.ToString()))
                {
                    // Both inner queries first keep only key-paired rows with equal exact-column
                    // fingerprints. The tolerance columns are then judged by the outer filters
                    // built from these strings.
                    queries.DifferenceQuery = "Select " + differenceQuery + " from " + dataCompareModel.Source_Table_Name +
                            " A," + dataCompareModel.Target_Table_Name +
                            " B where " + groupByQuerySource.ToString() + " and " + sumDiffQueryTargetString + "";

                    queries.MatchedQuery = "Select " + matchedQueryTarget + " from " + dataCompareModel.Source_Table_Name +
                           " A," + dataCompareModel.Target_Table_Name +
                           " B where " + groupByQuerySource.ToString() + " and " + sumDiffQueryTargetString + "";

                    // Differences are the union of two parts. The first part is equal-fingerprint
                    // rows where any tolerance column is over limit. The second part is every
                    // key-paired row whose fingerprint differs, regardless of tolerance. UNION ALL
                    // keeps both, and the two parts cannot overlap because their fingerprint tests
                    // are opposite.
                    queries.DifferenceQuery = " Select * from (" + queries.DifferenceQuery + " ) as CD where " + sum_difference_reverse + "" +
                            " union all Select " + differenceQuery + " from " + dataCompareModel.Source_Table_Name +
                            " A," + dataCompareModel.Target_Table_Name +
                            " B where " + groupByQuerySource.ToString() + " and " + sumDiffQuerySourceString + "";
                    // Matches keep equal-fingerprint rows where every tolerance column holds
                    // detail text and not 'NA', meaning all are within limit.
                    queries.MatchedQuery = " Select * from (" + queries.MatchedQuery + " ) as CD where " + sum_difference + "";
                }
                else
                {
                    queries.DifferenceQuery = "Select " + differenceQuery + " from " + dataCompareModel.Source_Table_Name +
                           " A," + dataCompareModel.Target_Table_Name +
                           " B where " + groupByQuerySource.ToString() + " and " + sumDiffQuerySourceString + "";

                    queries.MatchedQuery = "Select " + matchedQueryTarget + " from " + dataCompareModel.Source_Table_Name +
                           " A," + dataCompareModel.Target_Table_Name +
                           " B where " + groupByQuerySource.ToString() + " and " + sumDiffQueryTargetString + "";
                }

                // The fallback select list is onlyAQuery, aliased to target names, whereas the
                // Oracle version uses source names. In this branch the key lists are filled
                // anyway.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()) ? onlyAQuery.ToString() : duplicateGroupByQuerySrc.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                   "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsSource.ToString()) ? matchingQuery.ToString() : groupByColumnsSource.ToString()) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()) ? onlyBQuery.ToString() : duplicateGroupByQueryTar.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsTarget.ToString()) ? matchingQueryTarget.ToString() : groupByColumnsTarget.ToString()) + " HAVING count(*)>1";
            }
            else
            {
                // SQLite spells Oracle's MINUS as EXCEPT. Both EXCEPT and INTERSECT compare whole
                // tuples and return distinct rows.
                string except = "except";
                string intersect = "intersect";
                queries.OnlyAQuery = "Select " + onlyAQuery.ToString() +
                    " from " + dataCompareModel.Source_Table_Name + " A " + except +
                    " Select " + onlyBQuery.ToString() + " from " + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + onlyBQuery.ToString() +
                    " from " + dataCompareModel.Target_Table_Name + " B " + except +
                    " Select " + onlyAQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A";

                // No pairing without keys, so there is no difference query.
                queries.DifferenceQuery = "";


                queries.MatchedQuery = "Select " + onlyAQuery.ToString() +
                   " from " + dataCompareModel.Source_Table_Name + " A " +
                   intersect +
                   " Select " + onlyBQuery.ToString() + " from " + dataCompareModel.Target_Table_Name + " B";

                // As in the Oracle version, the key lists are empty in this branch, so duplicates
                // are grouped over all compared columns.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(duplicateGroupByQuerySrc.ToString()) ? onlyAQuery.ToString() : duplicateGroupByQuerySrc.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsSource.ToString()) ? matchingQuery.ToString() : groupByColumnsSource.ToString()) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(duplicateGroupByQueryTar.ToString()) ? onlyBQuery.ToString() : duplicateGroupByQueryTar.ToString()) +
                    ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                  "GROUP BY " + (string.IsNullOrEmpty(groupByColumnsTarget.ToString()) ? matchingQueryTarget.ToString() : groupByColumnsTarget.ToString()) + " HAVING count(*)>1";
            }
            return queries;
        }


        /// <summary>
        /// This method is used to execute query in the SQLite database using System.Data.SQLite and return the data in xml format
        /// </summary>
        private string ExecuteSQLiteQuery(string query, int req_row_count, ref int rows_count, int tc_id, int tp_id)
        {
            // Runs the query against the SQLite file for the given tp_id and tc_id. It reports the
            // full row count through rows_count and returns at most MaxRowsCount rows as DataSet
            // XML.
            string xml_data = string.Empty;
            int rows_returned_count = 0;
            // If the setting does not parse, the limit stays 0 and no rows are copied into the
            // XML, while rows_count still reports the full count.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows_returned_count);
            DataSet data_set = new DataSet();
            try
            {
                // Each tp_id and tc_id pair has its own database file under the application's
                // Database folder. For example, tp_id 3 and tc_id 7 give SelvivikSQLLite3_7.db.
                string dbFilePath = Path.Combine(ConfigurationHelper.AppDirectory, "Database", "SelvivikSQLLite" + tp_id + "_" + tc_id + ".db").ToString();
                // New=False opens an existing file and does not create a fresh database.
                string connectionString = "Data Source=" + dbFilePath.ToString() + ";Version=3;New=False;Compress=True;";
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        cmd.CommandText = query;
                        SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(cmd);
                        // Fill loads the entire result into memory before the row cap is applied
                        // below.
                        dataAdapter.Fill(data_set);
                        dataAdapter.Dispose();
                        // The close is wrapped so that a failure while closing is ignored. The
                        // using blocks still dispose the command and the connection.
                        try
                        {
                            conn.Close();
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown. The DataSet then has no tables, rows_count
                // keeps the caller's value and an empty string is returned.
                Logger4Net.WriteException(e);
            }
            if (data_set.Tables.Count > 0)
            {
                // Counted before the cap, so the caller can see how many rows exist even when
                // fewer are returned.
                rows_count = data_set.Tables[0].Rows.Count;
            }
            DataSet temp_dataset = new DataSet();
            DataTable dtSrcData = new DataTable();
            if (data_set.Tables.Count > 0)
            {
                // Clone copies the columns and no rows. The fixed name "TABLE" becomes the element
                // name of each row in the XML.
                dtSrcData = data_set.Tables[0].Clone();
                dtSrcData.TableName = "TABLE";
                // Take keeps the first rows in result order, up to the configured limit. ImportRow
                // copies each one with its values into the cloned table.
                foreach (DataRow mydr in (data_set.Tables[0].Rows.Cast<DataRow>().Take(rows_returned_count).ToList()))
                {
                    dtSrcData.ImportRow(mydr);
                }

                // The table passed on to the DataSet is the one this call returns, not the copy
                // built above.
                dtSrcData = TreeModelData.Instance.GetNullFilledDataTableForXML(dtSrcData);
                temp_dataset.Tables.Add(dtSrcData);
                // GetXml returns the data without a schema, wrapped in the DataSet's root element.
                xml_data = temp_dataset.GetXml();
            }
            return xml_data;
        }

        ///<summary>
        ///This method registers the workschema database and creates a table in the workschema
        ///</summary>
        private static bool CreateTable(string srctable_ddl, WorkschemaModel workschema, int tc_id, int tp_id)
        {
            bool returned = false;

            try
            {
                // The work schema has to be registered first, because the Database object is then
                // fetched by its Display_name.
                DBManager.AddDatabase(workschema);
                Database datab = DBManager.Databases[workschema.Display_name];
                // ExecuteNonQuery runs the DDL text as given. The caller must supply a complete
                // CREATE statement.
                int execute_success = DB.ExecuteNonQuery(datab, srctable_ddl);
                // A DDL statement reports -1 rows; a failure inside ExecuteNonQuery is logged
                // there and returns 0, which returns false.
                if (execute_success == -1)
                {
                    returned = true;
                }
            }
            catch (Exception ex)
            {
                // The failing DDL text is logged with the exception to help identify which
                // statement failed.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to create table" + srctable_ddl);
                returned = false;
            }

            return returned;
        }
        /// <summary>
        /// This method is used to return xml data from datatable
        /// </summary>
        public static string ConvertDatatableToXML(DataTable dt)
        {
            //if tableName is not set for the datatable, then giving unique table name to datatable
            if (string.IsNullOrEmpty(dt.TableName))
            {
                // DataTable.WriteXml throws when TableName is empty. The GUID suffix gives a name
                // that will not clash, but it also renames the caller's table permanently.
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            string returned_data = string.Empty;
            try
            {
                // The table is written to memory and read back, which yields the XML as a string.
                MemoryStream str = new MemoryStream();
                // The second argument asks WriteXml to write the table's child tables as well, not
                // just this one.
                dt.WriteXml(str, true);
                // Writing leaves the stream position at the end, so it is rewound or the reader
                // would return an empty string.
                str.Seek(0, SeekOrigin.Begin);
                StreamReader sr = new StreamReader(str);
                returned_data = sr.ReadToEnd();
            }
            catch (Exception)
            {
                // Any serialisation error yields an empty string, so callers cannot tell a failure
                // apart from an empty result.
                returned_data = "";
            }
            return returned_data;
        }
    }
}
