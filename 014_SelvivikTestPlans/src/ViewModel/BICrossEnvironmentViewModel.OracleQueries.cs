/*
 * Builds a set of Oracle SQL comparison queries for a source view and a target view from two
 * parallel column-mapping lists, and returns them in a Queries object. A single pass over the
 * mapped or join columns fills many StringBuilders side by side: select lists, group-by lists,
 * DECODE or variance CASE expressions, an ORA_HASH chain of exact-match columns, the join
 * predicate and filters on the variance columns. After the loop, the join flags and duplicateExist
 * pick the query shape. With join columns, rows are matched through the NVL join. Otherwise the
 * queries use MINUS and INTERSECT set operations.
 */
using System;
using System.Linq;
using System.Text;

using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.CommonControls.Model;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The two mapping collections are read by the same index, so the target list needs at
        /// least as many entries as the source list, and entry i of each must describe the same
        /// logical column. When duplicateExist is true, the join columns are ignored and the
        /// set-operation queries are produced.
        /// </summary>
        public static Queries GenerateOracleQueries(string source_View_Query, string Target_View_Query, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist = false)
        {
            Queries query = new Queries();
            // Holds the comma-separated list of raw source column names. It is spliced into every
            // "Select ... A" and "Select ... B" subquery, so both sides project the same names.
            StringBuilder hash = new StringBuilder("");
            string joinCol = "";
            //Source
            StringBuilder aQuerySelect = new StringBuilder("");
            //Target
            StringBuilder bQuerySelect = new StringBuilder("");
            //Source
            StringBuilder aQuerySelectDif = new StringBuilder("");
            //Target
            StringBuilder bQuerySelectDif = new StringBuilder("");
            //Source
            StringBuilder aQueryGrpBy = new StringBuilder("");
            //Target
            StringBuilder bQueryGrpBy = new StringBuilder("");
            //Source
            StringBuilder aJoinSelect = new StringBuilder("");
            //Target
            StringBuilder bJoinSelect = new StringBuilder("");
            //Source
            StringBuilder aJoinGpBy = new StringBuilder("");
            //Target
            StringBuilder bJoinGpBy = new StringBuilder("");
            //Difference Query
            StringBuilder diffSelClause = new StringBuilder("");
            // These two collect filters on the variance columns. diffWhere joins them with "or",
            // so a row is a difference if any column is outside its tolerance. matchWhere, further
            // down, joins them with "and", so a row matches only if all of them are within
            // tolerance.
            StringBuilder diffWhere = new StringBuilder("");

            StringBuilder matchSelClause = new StringBuilder("");
            StringBuilder matchWhere = new StringBuilder("");

            StringBuilder joinClause = new StringBuilder("");
            string where;
            string whereMatch;

            // Builds a single ORA_HASH over the source exact-match columns. matchWhereClauseRev
            // builds the same over the target columns, so one equality or inequality test compares
            // all of those columns at once.
            StringBuilder matchWhereClause = new StringBuilder("");

            StringBuilder matchWhereClauseRev = new StringBuilder("");

            string srcCol = "";
            string tgtCol = "";

            string srcColAlias = "";
            string tgtColAlias = "";

            // Only entries flagged as mapped or join take part. All other indexes are skipped, and
            // they add no separators.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {

                if (sourceMappingCollection.ElementAt(i).Is_Mapped || sourceMappingCollection.ElementAt(i).Is_Join)
                {


                    // Every value is wrapped in TRIM, so leading or trailing spaces never count as
                    // a difference.
                    srcCol = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + ")";
                    tgtCol = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + ")";


                    srcColAlias = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + ")";
                    tgtColAlias = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + ")";

                    // A null column name becomes an empty string, which still gets a comma
                    // separator in the hash list.
                    joinCol = sourceMappingCollection.ElementAt(i).Column_Name ?? "";

                    // Separators are added only once an earlier column has been processed.
                    if (aQuerySelect.Length != 0)
                    {

                        aQuerySelect.Append(",");



                        if (hash.Length > 0)
                        {
                            hash.Append(",");
                        }
                        bQuerySelect.Append(",");
                        aQuerySelectDif.Append(",");
                        bQuerySelectDif.Append(",");
                        aQueryGrpBy.Append(",");
                        bQueryGrpBy.Append(",");
                        diffSelClause.Append(", ");
                        matchSelClause.Append(", ");

                        //Apppending for Var%
                        if (sourceMappingCollection.ElementAt(i).Var_Percentage == 0 && !matchWhereClause.ToString().EndsWith("("))
                        {
                            matchWhereClause.Append("||");
                            matchWhereClauseRev.Append("||");
                        }

                    }

                    else
                    {
                        // The hash expression is opened on the first processed column, and it is
                        // closed after the loop. This keeps the parentheses balanced.
                        matchWhereClause.Append("ORA_HASH(");
                        matchWhereClauseRev.Append("ORA_HASH(");
                    }

                    // Source Select Columns
                    aQuerySelect.Append(srcCol + " as " + targetMappingCollection.ElementAt(i).Column_Name);


                    // Target Select Columns
                    bQuerySelect.Append(tgtCol + " as " + targetMappingCollection.ElementAt(i).Column_Name);

                    // Source Diff Select Columns
                    aQuerySelectDif.Append(srcCol + " as " + sourceMappingCollection.ElementAt(i).Column_Name);

                    // Target Diff Select Columns
                    bQuerySelectDif.Append(tgtCol + " as " + targetMappingCollection.ElementAt(i).Column_Name);

                    // Group By Source
                    aQueryGrpBy.Append(srcColAlias);

                    // Group By Target
                    bQueryGrpBy.Append(tgtColAlias);

                    hash.Append(joinCol);

                    string sInner = string.Empty;
                    string sInner1 = string.Empty;
                    // For exact-match columns, Oracle DECODE returns the source value when both
                    // sides are equal. DECODE treats two nulls as equal. When they differ, it
                    // returns a "Benchmark:/Result:" text with a newline (chr(10)) between the
                    // parts. The match select just shows the source value.
                    if (sourceMappingCollection.ElementAt(i).Var_Percentage == 0)
                    {

                        sInner = "Decode(" + srcCol + "," + tgtCol + "," + srcCol + ",'Benchmark: ' ||" + srcCol + "||chr(10)||'Result: ' ||" + tgtCol + ") as " + targetMappingCollection.ElementAt(i).Column_Name;
                        sInner1 = srcCol + " as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    else
                    {
                        // Variance columns compare the percent difference relative to the source,
                        // rounded to 2 places, when both sides are non-zero and non-null. Example:
                        // source 100, target 103, allowed 5 gives variance 3. The match expression
                        // shows the detail text and the difference expression gives 'NA'. A target
                        // of 110 gives 10, which exceeds 5, so the roles swap. If the outer
                        // condition fails, no ELSE applies and the result is null.
                        sInner1 = " CASE WHEN (abs(" + srcCol + ")!=0  and abs(" + srcCol + ") is not null  and abs(" + tgtCol + ")!=0 and abs(" + tgtCol + ") is not null)  then CASE WHEN abs(Round(((abs(" + srcCol + ")-abs(" + tgtCol + "))/abs(" + srcCol + "))*100,2)) <=" + sourceMappingCollection.ElementAt(i).Var_Percentage + " THEN 'Benchmark: ' ||" + srcCol + "||chr(10)||'Result: ' ||" + tgtCol + "||chr(10)||'Variance:' || abs(Round(((abs(" + srcCol + ")-abs(" + tgtCol + "))/abs(" + srcCol + "))*100,2))||chr(10)||'Allowed Variance:' || " + sourceMappingCollection.ElementAt(i).Var_Percentage + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
                        sInner = " CASE WHEN (abs(" + srcCol + ")!= 0  and abs(" + srcCol + ") is not null  and abs(" + tgtCol + ")!=0 and abs(" + tgtCol + ") is not null)  then CASE WHEN abs(Round(((abs(" + srcCol + ")-abs(" + tgtCol + "))/abs(" + srcCol + "))*100,2)) >" + sourceMappingCollection.ElementAt(i).Var_Percentage + " THEN 'Benchmark: ' ||" + srcCol + "||chr(10)||'Result: ' ||" + tgtCol + "||chr(10)||'Variance: ' ||abs(Round(((abs(" + srcCol + ")-abs(" + tgtCol + "))/abs(" + srcCol + "))*100,2)) ||chr(10)||'Allowed Variance:' ||" + sourceMappingCollection.ElementAt(i).Var_Percentage + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    diffSelClause.Append(sInner);
                    matchSelClause.Append(sInner1);

                    // Only exact-match columns go into the hash chain. Variance columns are
                    // instead checked through the 'NA' filters.
                    if (sourceMappingCollection.ElementAt(i).Var_Percentage == 0)
                    {
                        matchWhereClause.Append("ORA_HASH(" + srcCol + ")");
                        matchWhereClauseRev.Append("ORA_HASH(" + tgtCol + ")");
                    }
                    // A join column goes into the join predicate and the duplicate-key lists. It
                    // is never added to the 'NA' filters, even if it has a variance.
                    if (sourceMappingCollection.ElementAt(i).Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinClause.ToString()))
                        {
                            joinClause.Append(" and ");
                        }
                        // NVL maps nulls to a single space on both sides, so null keys still pair
                        // up in the join.
                        joinClause.Append(" NVL(" + srcCol + ",' ') =  NVL(" + tgtCol + ",' ')");

                        // The key lists are kept separately for the duplicate queries, so that
                        // duplicates are grouped by the join key and not by every mapped column.
                        // Column aliases are double-quoted here, so Oracle keeps their case
                        // exactly.
                        if (string.IsNullOrEmpty(aJoinSelect.ToString()))
                        {
                            aJoinSelect.Append(srcCol + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            aJoinGpBy.Append(srcCol);
                        }
                        else
                        {
                            aJoinSelect.Append("," + srcCol + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            aJoinGpBy.Append("," + srcCol);
                        }
                        if (string.IsNullOrEmpty(bJoinSelect.ToString()))
                        {
                            bJoinSelect.Append(tgtCol + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            bJoinGpBy.Append(tgtCol);
                        }
                        else
                        {
                            bJoinSelect.Append("," + tgtCol + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            bJoinGpBy.Append("," + tgtCol);
                        }


                    }
                    else if (sourceMappingCollection.ElementAt(i).Var_Percentage != 0)
                    {
                        if (!string.IsNullOrEmpty(matchWhere.ToString()))
                        {
                            matchWhere.Append(" and ");
                        }

                        matchWhere.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");


                        if (!string.IsNullOrEmpty(diffWhere.ToString()))
                        {
                            diffWhere.Append(" or ");

                        }
                        diffWhere.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                    }
                }
            }

            // This closes the ORA_HASH opened on the first processed column. With no processed
            // columns at all, only ")" is appended.
            matchWhereClause.Append(")");
            matchWhereClauseRev.Append(")");
            // whereMatch flags rows whose exact-match hash differs between the two sides. where
            // keeps only rows where the hashes are equal.
            whereMatch = matchWhereClause.ToString() + "!= " + matchWhereClauseRev.ToString();
            where = matchWhereClause.ToString() + "= " + matchWhereClauseRev.ToString();

            // The join-based shape is used only when some source entry is a join column and
            // duplicates were not reported. Duplicates would multiply rows in a join.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && !duplicateExist)
            {
                // Source-only rows are source rows for which no target row satisfies the join
                // predicate. The target-only query is the mirror image.
                query.OnlyAQuery = "Select " + aQuerySelect.ToString() + " from (Select " + hash.ToString() + " " + source_View_Query + " A where not exists (Select 1  from (Select " + hash.ToString() + " " + Target_View_Query + " B  where " + joinClause.ToString() + ")";
                query.OnlyBQuery = "Select " + bQuerySelect + " from  (Select " + hash.ToString() + " " + Target_View_Query + " B where not exists (Select 1  from (Select " + hash.ToString() + " " + source_View_Query + " A where " + joinClause.ToString() + ")";

                // When variance columns exist, a difference means the exact columns agree and at
                // least one variance column is outside tolerance. The outer "Select *" wrapper is
                // needed so the filter can refer to the CASE aliases.
                if (!string.IsNullOrEmpty(diffWhere.ToString()))
                {
                    query.DifferenceQuery = "Select " + diffSelClause + " from (Select " + hash.ToString() + " " + source_View_Query + " A,(Select " + hash.ToString() + " " + Target_View_Query + " B where " + joinClause.ToString() + " and " + where;
                    query.MatchedQuery = "Select " + matchSelClause + source_View_Query + " A," + Target_View_Query + " B where " + joinClause.ToString() + " and " + where;

                    query.DifferenceQuery = " Select * from (" + query.DifferenceQuery + " )  where " + diffWhere;
                    query.MatchedQuery = " Select * from (" + query.MatchedQuery + " )  where " + matchWhere;

                }
                else
                {
                    // When there are no variance columns, a difference is simply a joined pair
                    // whose exact-match hashes differ.
                    query.DifferenceQuery = "Select " + diffSelClause + " from (Select " + hash.ToString() + " " + source_View_Query + "  A, (Select " + hash.ToString() + " " + Target_View_Query + "  B where " + joinClause.ToString() + " and " + whereMatch;
                    query.MatchedQuery = "Select " + matchSelClause + source_View_Query + " A," + Target_View_Query + " B where " + joinClause.ToString() + " and " + where;
                }


                // Groups by the join key when one was collected, and otherwise by all trimmed
                // mapped columns. It returns each combination that appears more than once, with
                // its count.
                query.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(aJoinSelect.ToString()) ? aQuerySelectDif : aJoinSelect) + ", COUNT(*) cnt  " + source_View_Query + " A GROUP BY " + (string.IsNullOrEmpty(aJoinGpBy.ToString()) ? aQueryGrpBy : aJoinGpBy) + " HAVING count(*)>1";
                query.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(bJoinSelect.ToString()) ? bQuerySelectDif : bJoinSelect) + ", COUNT(*) cnt  " + Target_View_Query + " B GROUP BY " + (string.IsNullOrEmpty(bJoinGpBy.ToString()) ? bQueryGrpBy : bJoinGpBy) + " HAVING count(*)>1";

            }
            else
            {
                // This is the keyless comparison. MINUS gives the rows on one side only and
                // INTERSECT gives the identical rows. No difference query is produced, because
                // rows cannot be paired without a key.
                string minus = "minus";
                string intersect = "intersect";
                query.OnlyAQuery = "Select " + aQuerySelect + "(Select " + hash.ToString() + " " + source_View_Query + " A " + minus + " Select " + bQuerySelect + Target_View_Query + " B";
                query.OnlyBQuery = "Select " + bQuerySelect + Target_View_Query + " B " + minus + " Select " + aQuerySelect + "(Select " + hash.ToString() + " " + source_View_Query + " A";
                query.DifferenceQuery = "";
                query.MatchedQuery = "Select " + aQuerySelect + " from (Select " + hash.ToString() + " " + source_View_Query + " A " + intersect + " Select " + bQuerySelect + Target_View_Query + " B";
                // duplicateExist skips the join-key lists, so in this branch the duplicate checks
                // always group by every mapped column.
                query.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(aJoinSelect.ToString()) ? aQuerySelectDif : aJoinSelect) + ", COUNT(*) cnt  " + source_View_Query + " A GROUP BY " + (string.IsNullOrEmpty(aJoinGpBy.ToString()) ? aQueryGrpBy : aJoinGpBy) + " HAVING count(*)>1";
                query.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(bJoinSelect.ToString()) ? bQuerySelectDif : bJoinSelect) + ", COUNT(*) cnt  " + Target_View_Query + " B GROUP BY " + (string.IsNullOrEmpty(bJoinGpBy.ToString()) ? bQueryGrpBy : bJoinGpBy) + " HAVING count(*)>1";

            }



            return query;
        }
    }
}
