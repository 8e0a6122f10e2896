/*
 * Builds SQL Server query text that compares a source table with a target table column by column,
 * using two mapping collections paired by position. GenerateQueries walks the included columns
 * once and fills parallel string builders for select lists, per-column difference expressions, a
 * row checksum and a join condition, then assembles them into the Queries result. When join
 * columns exist and duplicates are not being reported, rows are paired on those keys and checked
 * by checksum. Otherwise whole rows are compared with EXCEPT and INTERSECT.
 * GenerateDuplicateQueries reuses the same column walk to build only the grouping queries that
 * find repeated keys.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Text;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Implements ICompareQueryGenerator for SQL Server and holds no state, so each call builds its
    /// queries from scratch.
    /// </summary>
    public class SqlServerCompareQueryGenerator : ICompareQueryGenerator
    {
        /// <summary>
        /// Doubles every double-quote so the name can sit inside a "..." delimited identifier: a
        /// column named ab"c becomes ab""c and is emitted as "ab""c". A null name gives null, which
        /// string concatenation in the callers turns into an empty identifier.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Table names from the model are inserted as given, with alias A for the source and B for
        /// the target; only column names pass through EscapeIdentifier. Setting duplicateExist
        /// turns off key-based pairing and sends every comparison down the set-operation branch.
        /// </summary>
        public Queries GenerateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            Queries CompareQuery = new Queries();
            StringBuilder srcSb = new StringBuilder("");
            StringBuilder tgtSb = new StringBuilder("");
            StringBuilder orgSrcSb = new StringBuilder("");
            StringBuilder orgTgtSb = new StringBuilder("");

            StringBuilder difSb = new StringBuilder("");
            StringBuilder mtdSb = new StringBuilder("");
            StringBuilder joinSb = new StringBuilder("");
            StringBuilder joinSbSelectSrc = new StringBuilder("");
            StringBuilder joinSbSelectTgt = new StringBuilder("");
            StringBuilder srcJoinSb = new StringBuilder("");
            StringBuilder tgtJoinSb = new StringBuilder("");

            StringBuilder srcJoinValList = new StringBuilder("");
            StringBuilder tgtJoinValList = new StringBuilder("");

            string comSb = "";
            string comIList = "";
            string src = "";
            string tgt = "";
            string srcOrg = "";
            string tgtOrg = "";
            StringBuilder srcCheckSumSb = new StringBuilder("");
            StringBuilder tgtCheckSumSb = new StringBuilder("");

            // The i-th target entry is paired with the i-th source entry, so both collections must
            // list columns in the same order, and the target must have at least as many entries as
            // the source.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                // Only the source entry's flags decide whether a column takes part, and a join
                // column is included even when it is not marked as mapped.
                if (sourceMappingCollection.ElementAt(i).Is_Mapped || sourceMappingCollection.ElementAt(i).Is_Join)
                {
                    // Values on both sides are trimmed at both ends before any comparison, so
                    // leading or trailing spaces never count as a difference.
                    src = "RTRIM(LTRIM(A.\"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    tgt = "RTRIM(LTRIM(B.\"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    srcOrg = "RTRIM(LTRIM(A.\"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    tgtOrg = "RTRIM(LTRIM(B.\"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"))";

                    // srcSb is empty only for the first included column, so this one test places
                    // the separators for all the parallel builders and keeps their entries
                    // aligned.
                    if (srcSb.Length > 0)
                    {
                        srcSb.Append(",");
                        orgSrcSb.Append(",");
                        tgtSb.Append(",");
                        orgTgtSb.Append(",");
                        joinSbSelectSrc.Append(",");
                        joinSbSelectTgt.Append(",");
                        difSb.Append(", ");
                        mtdSb.Append(", ");
                        srcCheckSumSb.Append(" + ");
                        tgtCheckSumSb.Append(" + ");
                    }
                    else
                    {
                        // The first column opens the outer CHECKSUM call, and the closing
                        // parenthesis is added after the loop.
                        srcCheckSumSb.Append("CHECKSUM(");
                        tgtCheckSumSb.Append("CHECKSUM(");
                    }

                    // Source values are aliased with the target column names, so both halves of an
                    // EXCEPT or INTERSECT produce the same column names.
                    srcSb.Append(src + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                    tgtSb.Append(tgt + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                    // The org builders keep each side's own column names and serve as the fallback
                    // select list for the duplicate queries.
                    orgSrcSb.Append(srcOrg + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                    orgTgtSb.Append(tgtOrg + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                    joinSbSelectSrc.Append(srcOrg);
                    joinSbSelectTgt.Append(tgtOrg);

                    string dif = string.Empty, matched = string.Empty;
                    // Both sides are converted to VARCHAR(MAX) for the equality test, so columns
                    // of different types can be compared. A matching cell shows the source value.
                    // A differing cell shows both values, each labelled, separated by a carriage
                    // return and line feed. A NULL on either side fails the equality and falls to
                    // the ELSE branch.
                    dif = "CASE WHEN CONVERT(VARCHAR(MAX)," + srcOrg + ") = CONVERT(VARCHAR(MAX)," + tgtOrg + ") THEN " + srcOrg + " ELSE 'Source Report: '  + " + srcOrg + " + CHAR(13) + CHAR(10) + 'Target Report/Query: '  + " + tgtOrg + " END as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"";
                    // Matched rows report only the source value, under the target column name.
                    matched = srcOrg + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"";

                    difSb.Append(dif);
                    mtdSb.Append(matched);

                    // Each column's checksum is cast to BIGINT before the sum, so adding many int
                    // checksums cannot overflow. For two columns the result reads
                    // CHECKSUM(CAST(CHECKSUM(a) as BIGINT) + CAST(CHECKSUM(b) as BIGINT)).
                    srcCheckSumSb.Append("CAST(CHECKSUM(" + srcOrg + ") as BIGINT)");
                    tgtCheckSumSb.Append("CAST(CHECKSUM(" + tgtOrg + ") as BIGINT)");

                    // Key columns are collected only when duplicates are not being reported. With
                    // duplicateExist set, the key builders stay empty and the duplicate queries
                    // fall back to all columns.
                    if (sourceMappingCollection.ElementAt(i).Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinSb.ToString()))
                        {
                            joinSb.Append(" and ");
                        }
                        // ISNULL turns NULL into a blank on both sides, so rows whose key is NULL
                        // on both sides still pair up, which a plain equality on NULL would not
                        // do.
                        joinSb.Append("CONVERT(VARCHAR(MAX),ISNULL(" + srcOrg + ",' ')) = CONVERT(VARCHAR(MAX),ISNULL(" + tgtOrg + ",' '))");

                        // The key select list (with aliases) and the plain key value list for
                        // GROUP BY grow in step, with commas after the first entry.
                        if (string.IsNullOrEmpty(srcJoinSb.ToString()))
                        {
                            srcJoinSb.Append(srcOrg + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                            srcJoinValList.Append(srcOrg);
                        }
                        else
                        {
                            srcJoinSb.Append("," + srcOrg + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                            srcJoinValList.Append("," + srcOrg);
                        }

                        if (string.IsNullOrEmpty(tgtJoinSb.ToString()))
                        {
                            tgtJoinSb.Append(tgtOrg + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                            tgtJoinValList.Append(tgtOrg);
                        }
                        else
                        {
                            tgtJoinSb.Append("," + tgtOrg + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                            tgtJoinValList.Append("," + tgtOrg);
                        }
                    }
                }
            }
            // Closes the outer CHECKSUM opened by the first column.
            srcCheckSumSb.Append(")");
            tgtCheckSumSb.Append(")");
            // The != form marks paired rows whose contents differ, and the = form marks rows that
            // agree. Both come from the same two builders, so they test exactly the same
            // expression.
            comSb = srcCheckSumSb.ToString() + "!= " + tgtCheckSumSb.ToString();
            comIList = srcCheckSumSb.ToString() + "= " + tgtCheckSumSb.ToString();
            // Key-based pairing needs at least one join column anywhere in the source collection
            // and no request to report duplicates.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                // NOT EXISTS with the key condition returns source rows that have no target row
                // with the same key; OnlyBQuery mirrors this from the target side.
                CompareQuery.OnlyAQuery = @"Select " + srcSb.ToString() + " from " + dataCompareModel.Source_Table_Name +
                                        " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name +
                                        " B where " + joinSb.ToString() + ")";

                CompareQuery.OnlyBQuery = @"Select " + tgtSb + " from " + dataCompareModel.Target_Table_Name +
                                        @" B where not exists (Select 1 from " + dataCompareModel.Source_Table_Name +
                                        " A where " + joinSb.ToString() + ")";
                // An implicit inner join on the key columns, filtered by unequal checksums, lists
                // rows present on both sides whose values differ.
                CompareQuery.DifferenceQuery = @"Select " + difSb + " from " + dataCompareModel.Source_Table_Name + " A,";
                CompareQuery.DifferenceQuery += dataCompareModel.Target_Table_Name + " B where " + joinSb.ToString() + " and " + comSb;

                // The same join with equal checksums lists the rows treated as matching.
                CompareQuery.MatchedQuery = @"Select " + mtdSb + " from " + dataCompareModel.Source_Table_Name + " A,";
                CompareQuery.MatchedQuery += dataCompareModel.Target_Table_Name + " B where " + joinSb.ToString() + " and " + comIList;

                // Groups by the key columns and keeps groups with more than one row, returning the
                // key values and their count as cnt. If no key columns were collected, it groups
                // by every included column instead.
                CompareQuery.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(srcJoinSb.ToString()) ? orgSrcSb : srcJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(srcJoinValList.ToString()) ? joinSbSelectSrc : srcJoinValList) + " HAVING count(*)>1";
                CompareQuery.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(tgtJoinSb.ToString()) ? orgTgtSb : tgtJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(tgtJoinValList.ToString()) ? joinSbSelectTgt : tgtJoinValList) + " HAVING count(*)>1";
            }
            else
            {
                // Without usable keys, rows cannot be paired, so whole rows are compared as sets.
                string exceptVal = "";
                string intersectVal = "";

                exceptVal = "except";
                intersectVal = "intersect";

                // EXCEPT returns distinct source rows that do not appear in the target, and
                // OnlyBQuery does the reverse. A row with a single changed value therefore shows
                // up in both lists.
                CompareQuery.OnlyAQuery = @"Select " + srcSb.ToString() + " from " + dataCompareModel.Source_Table_Name + " A " + exceptVal + " Select " + tgtSb.ToString() + " from " + dataCompareModel.Target_Table_Name + " B";
                CompareQuery.OnlyBQuery = @"Select " + tgtSb.ToString() + " from " + dataCompareModel.Target_Table_Name + " B " + exceptVal + " Select " + srcSb.ToString() + " from " + dataCompareModel.Source_Table_Name + " A";
                // No per-column difference report is possible without a key to pair rows, so this
                // query is left empty.
                CompareQuery.DifferenceQuery = "";

                // INTERSECT returns the distinct rows present on both sides.
                CompareQuery.MatchedQuery = @"Select " + srcSb + " from " + dataCompareModel.Source_Table_Name + " A " + intersectVal + " Select " + tgtSb + " from " + dataCompareModel.Target_Table_Name + " B";

                // In this branch the key builders are always empty, so the duplicate queries group
                // by every included column and find fully repeated rows.
                CompareQuery.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(srcJoinSb.ToString()) ? orgSrcSb : srcJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(srcJoinValList.ToString()) ? joinSbSelectSrc : srcJoinValList) + " HAVING count(*)>1";
                CompareQuery.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(tgtJoinSb.ToString()) ? orgTgtSb : tgtJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(tgtJoinValList.ToString()) ? joinSbSelectTgt : tgtJoinValList) + " HAVING count(*)>1";
            }
            return CompareQuery;
        }

        /// <summary>
        /// Builds only the two duplicate-finding queries, using the same position-based column
        /// pairing and trimming as GenerateQueries. Unlike GenerateQueries, it collects key columns
        /// regardless of any duplicate flag.
        /// </summary>
        public Queries GenerateDuplicateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries CompareQuery = new Queries();
            StringBuilder orgSrcSb = new StringBuilder("");
            StringBuilder orgTgtSb = new StringBuilder("");
            StringBuilder joinSbSelectSrc = new StringBuilder("");
            StringBuilder joinSbSelectTgt = new StringBuilder("");
            StringBuilder srcJoinSb = new StringBuilder("");
            StringBuilder tgtJoinSb = new StringBuilder("");
            StringBuilder srcJoinValList = new StringBuilder("");
            StringBuilder tgtJoinValList = new StringBuilder("");

            string src = "";
            string tgt = "";
            string srcOrg = "";
            string tgtOrg = "";
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                // Uses the same inclusion rule as GenerateQueries: the source entry's mapped or
                // join flag decides.
                if (sourceMappingCollection.ElementAt(i).Is_Mapped || sourceMappingCollection.ElementAt(i).Is_Join)
                {
                    src = "RTRIM(LTRIM(A.\"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    tgt = "RTRIM(LTRIM(B.\"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    srcOrg = "RTRIM(LTRIM(A.\"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"))";
                    tgtOrg = "RTRIM(LTRIM(B.\"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"))";

                    // orgSrcSb is empty only before the first included column, so this test places
                    // the separators for the four all-column builders.
                    if (orgSrcSb.Length > 0)
                    {
                        orgSrcSb.Append(",");
                        orgTgtSb.Append(",");
                        joinSbSelectSrc.Append(",");
                        joinSbSelectTgt.Append(",");
                    }

                    orgSrcSb.Append(src + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                    orgTgtSb.Append(tgt + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                    joinSbSelectSrc.Append(srcOrg);
                    joinSbSelectTgt.Append(tgtOrg);

                    // Each join column is added to the select list with its alias and to the GROUP
                    // BY list without it.
                    if (sourceMappingCollection.ElementAt(i).Is_Join)
                    {
                        if (string.IsNullOrEmpty(srcJoinSb.ToString()))
                        {
                            srcJoinSb.Append(src + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                            srcJoinValList.Append(src);
                        }
                        else
                        {
                            srcJoinSb.Append("," + src + " as \"" + EscapeIdentifier(sourceMappingCollection.ElementAt(i).Column_Name) + "\"");
                            srcJoinValList.Append("," + src);
                        }

                        if (string.IsNullOrEmpty(tgtJoinSb.ToString()))
                        {
                            tgtJoinSb.Append(tgt + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                            tgtJoinValList.Append(tgt);
                        }
                        else
                        {
                            tgtJoinSb.Append("," + tgt + " as \"" + EscapeIdentifier(targetMappingCollection.ElementAt(i).Column_Name) + "\"");
                            tgtJoinValList.Append("," + tgt);
                        }
                    }
                }
            }

            // With at least one join column, the queries group by the keys and return each
            // repeated key with its count in cnt.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                CompareQuery.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(srcJoinSb.ToString()) ? orgSrcSb : srcJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(srcJoinValList.ToString()) ? joinSbSelectSrc : srcJoinValList) + " HAVING count(*)>1";
                CompareQuery.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(tgtJoinSb.ToString()) ? orgTgtSb : tgtJoinSb) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(tgtJoinValList.ToString()) ? joinSbSelectTgt : tgtJoinValList) + " HAVING count(*)>1";
            }
            else
            {
                // With no join columns there is no key to check for repeats, so both queries are
                // returned empty.
                CompareQuery.DuplicateQuerySource = "";
                CompareQuery.DuplicateQueryTarget = "";
            }
            return CompareQuery;
        }
    }
}
