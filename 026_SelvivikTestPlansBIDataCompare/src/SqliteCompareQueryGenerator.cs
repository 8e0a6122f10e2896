/*
 * Turns two position-paired column mappings into SQLite query text that compares a source table,
 * aliased A, with a target table, aliased B. GenerateQueries walks the pairs once and grows
 * several comma-, AND- and OR-joined lists in step. It then picks key-based NOT EXISTS and join
 * queries when key columns are marked and no duplicates are flagged, or EXCEPT and INTERSECT set
 * queries otherwise. GenerateDuplicateQueries repeats the same walk to build only the per-table
 * duplicate-count queries. Every column is read through TRIM, and the class holds no fields, so
 * calls share no state and can come in any order.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Selvivik;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Only builds SQL text; each method returns a new Queries object filled with statement strings
    /// and runs nothing itself.
    /// </summary>
    public class SqliteCompareQueryGenerator : ICompareQueryGenerator
    {

        /// <summary>
        /// When duplicateExist is true, no join condition or key lists are built, so the method
        /// falls through to the set-based branch and groups duplicates by every mapped column.
        /// Target items are read at the same index as source items, so targetMappingCollection
        /// needs at least as many entries as sourceMappingCollection, or ElementAt throws.
        /// </summary>
        public Queries GenerateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection,bool duplicateExist)
        {
            Queries queries = new Queries();
            StringBuilder onlyASelectedColumns = new StringBuilder("");
            StringBuilder onlyBSelectedColumns = new StringBuilder("");
            StringBuilder diffSelectedColumnsTargetAliases = new StringBuilder("");
            StringBuilder subSelectedColumns = new StringBuilder("");
            StringBuilder matchedSelectedColumns = new StringBuilder("");
            StringBuilder joinColumnsSource = new StringBuilder("");
            StringBuilder joinColumnsTarget = new StringBuilder("");
            StringBuilder joinSquery = new StringBuilder("");
            StringBuilder joinTquery = new StringBuilder("");
            StringBuilder groupBySourceCls = new StringBuilder("");
            StringBuilder groupByTargetCls = new StringBuilder("");
            StringBuilder groupByTmpS = new StringBuilder("");
            StringBuilder groupByTmpT = new StringBuilder("");
            // The per-column tests are wrapped in parentheses so they can follow "and joinSquery"
            // safely. Without them, "k = k and x IS NOT y OR z IS NOT w" would let the OR match
            // rows whose keys differ.
            string matchCls = "";
            string unMatchCls = "";
            StringBuilder matchClsCol = new StringBuilder("");
            StringBuilder unMatchClsCol = new StringBuilder("");

            // The NoAlias forms get the same text as the plain forms. The join, group-by and IS
            // tests use the NoAlias forms, and the select lists use the plain ones.
            string sourceColumnExpr = "";
            string targetColumnExpr = "";
            string sourceColumnExprNoAlias = "";
            string targetColumnExprNoAlias = "";

            // Pairs match purely by position: source item i is compared with target item i. Only
            // the source item's Is_Mapped and Is_Join flags decide whether the pair is used.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn sourceMcItem = sourceMappingCollection.ElementAt(i);

                if (sourceMcItem.Is_Mapped || sourceMcItem.Is_Join)
                {
                    // TRIM strips leading and trailing spaces before any comparison, so 'abc ' in
                    // A equals 'abc' in B. Column names go inside double quotes, so names with
                    // spaces or mixed case still resolve.
                    sourceColumnExpr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColumnExpr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    sourceColumnExprNoAlias = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColumnExprNoAlias = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    // All lists grow together, one entry per used pair, so the length of one list
                    // decides the separator for all of them. The first used pair gets no
                    // separator.
                    if (onlyASelectedColumns.Length > 0)
                    {
                        onlyASelectedColumns.Append(",");
                        onlyBSelectedColumns.Append(",");
                        subSelectedColumns.Append(",");
                        joinTquery.Append(",");
                        groupByTmpS.Append(",");
                        groupByTmpT.Append(",");
                        diffSelectedColumnsTargetAliases.Append(", ");
                        matchedSelectedColumns.Append(", ");
                        unMatchClsCol.Append(" OR ");
                        matchClsCol.Append(" AND ");
                    }

                    // Both one-sided lists alias their columns with the target names, so the
                    // EXCEPT and INTERSECT halves and the key-based results present the same
                    // column headings.
                    onlyASelectedColumns.Append(sourceColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    onlyBSelectedColumns.Append(targetColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    subSelectedColumns.Append(sourceColumnExpr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    joinTquery.Append(targetColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    groupByTmpS.Append(sourceColumnExprNoAlias);
                    groupByTmpT.Append(targetColumnExprNoAlias);


                    string expr = string.Empty;
                    // A differing cell shows both values on two lines, joined by char(10). The
                    // alias here is quoted, like the other select lists.
                    expr = "CASE WHEN " + sourceColumnExpr + "=" + targetColumnExpr + " THEN " + sourceColumnExpr + " ELSE 'Source Report: ' ||" + sourceColumnExpr
                            + "|| char(10) ||'Target Report/Query: ' ||" + targetColumnExpr + " END as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    string matchedExpr = string.Empty;
                    matchedExpr = sourceColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    // Worked example: source ' Oslo' and target 'Bergen' in column City give the
                    // cell 'Source Report: Oslo', a line break, then 'Target Report/Query:
                    // Bergen'. Equal trimmed values show just the source value.
                    diffSelectedColumnsTargetAliases.Append(expr);
                    matchedSelectedColumns.Append(matchedExpr);
                    // The unmatch tests are joined with OR, so one differing column marks a row
                    // pair as different. The match tests are joined with AND, so every mapped
                    // column must agree.
                    unMatchClsCol.Append(sourceColumnExprNoAlias + " IS NOT " + targetColumnExprNoAlias);
                    matchClsCol.Append(sourceColumnExprNoAlias + " IS " + targetColumnExprNoAlias);

                    // Key columns feed the join condition and the key-only duplicate lists only
                    // when duplicates are not flagged. With duplicateExist, all of these lists
                    // stay empty.
                    if (sourceMcItem.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinSquery.ToString()))
                        {
                            joinSquery.Append(" and ");
                        }


                        // The key condition uses plain =, so a key that is NULL on either side
                        // never pairs rows, unlike the IS tests on mapped columns.
                        joinSquery.Append(sourceColumnExprNoAlias + " = " + targetColumnExprNoAlias);

            

                        // This uses the same empty-check-then-comma pattern, kept apart because
                        // only key pairs land here. Example: keys Id and Code give TRIM(A."Id") as
                        // "Id",TRIM(A."Code") as "Code" and the group-by
                        // TRIM(A."Id"),TRIM(A."Code").
                        if (string.IsNullOrEmpty(joinColumnsSource.ToString()))
                        {
                            joinColumnsSource.Append(sourceColumnExprNoAlias + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            groupBySourceCls.Append(sourceColumnExprNoAlias);
                        }
                        else
                        {
                            joinColumnsSource.Append("," + sourceColumnExprNoAlias + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            groupBySourceCls.Append("," + sourceColumnExprNoAlias);
                          
                        }

                        if (string.IsNullOrEmpty(joinColumnsTarget.ToString()))
                        {
                            joinColumnsTarget.Append(targetColumnExprNoAlias + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            groupByTargetCls.Append(targetColumnExprNoAlias);                          
                        }
                        else
                        {
                            joinColumnsTarget.Append("," + targetColumnExprNoAlias + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            groupByTargetCls.Append("," + targetColumnExprNoAlias);
                        }
                    }
                }
            }

            // The difference and match tests compare each mapped column pair on its own with the
            // NULL-safe IS / IS NOT operators, so two NULLs count as equal.
            unMatchCls = "(" + unMatchClsCol.ToString() + ")";
            matchCls = "(" + matchClsCol.ToString() + ")";

            // Key-based branch. Any source item with Is_Join also passed the mapped-or-join test,
            // so reaching here means joinSquery and all the key lists are non-empty.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && !duplicateExist)   // Do Join if there are any mapped and checked Key Columns.
            {
                // Lists rows of A with no B row that shares the trimmed key values; the subquery's
                // joinSquery refers to A from the outer query. Example: key Id gives ...where not
                // exists (Select 1 from T B where TRIM(A."Id") = TRIM(B."Id")). Table names are
                // inserted as given, unquoted, unlike column names.
                queries.OnlyAQuery = "Select " + onlyASelectedColumns.ToString() + " from "  +
                    dataCompareModel.Source_Table_Name + " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + joinSquery.ToString() + ")";

                // Mirrors OnlyAQuery with the tables' roles swapped. joinSquery names both
                // aliases, so the same condition serves either side.
                queries.OnlyBQuery = "Select " + onlyBSelectedColumns + " from " + dataCompareModel.Target_Table_Name + " B where not exists (Select 1 from " + dataCompareModel.Source_Table_Name +
                    " A where " + joinSquery.ToString() + ")";

                // The comma join plus the key condition pairs rows by key, and unMatchCls keeps
                // only the pairs where any mapped column differs.
                queries.DifferenceQuery = "Select " + diffSelectedColumnsTargetAliases + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name +
                    " B where " + joinSquery + " and " + unMatchCls;

                // Matched rows show only the source values, aliased to target names, since the two
                // sides agree on every mapped column here.
                queries.MatchedQuery = "Select " + matchedSelectedColumns + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name +
                    " B where " + joinSquery + " and " + matchCls;

                // In this branch the key lists are never empty, so the ternary always takes the
                // key columns. Each key value that occurs more than once in A is listed with its
                // count in cnt.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinColumnsSource.ToString()) ? onlyASelectedColumns : joinColumnsSource) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                    (string.IsNullOrEmpty(groupBySourceCls.ToString()) ? groupByTmpS : groupBySourceCls) + " HAVING count(*)>1";


                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(joinColumnsTarget.ToString()) ? onlyBSelectedColumns : joinColumnsTarget) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name +
                    " B GROUP BY " + (string.IsNullOrEmpty(groupByTargetCls.ToString()) ? groupByTmpT : groupByTargetCls) + " HAVING count(*)>1";
            }
            else
            {
                // Set-based branch, used when no key column is marked or duplicates are flagged.
                // EXCEPT and INTERSECT compare whole rows by position and return distinct rows, so
                // rows repeated within one table collapse to one.
                string exceptCls = "except";
                string intersectCls = "intersect";

                // Example: with columns Id and Name, row (1,'x') in A and row (1,'y') in B each
                // appear in their one-sided result. Without keys, a changed value cannot be told
                // apart from a missing row.
                queries.OnlyAQuery = "Select " + onlyASelectedColumns + " from " + dataCompareModel.Source_Table_Name + " A " + exceptCls + " Select " +
                    onlyBSelectedColumns + " from " + dataCompareModel.Target_Table_Name + " B";

                queries.OnlyBQuery = "Select " + onlyBSelectedColumns + " from " + dataCompareModel.Target_Table_Name + " B " + exceptCls + " Select " +
                    onlyASelectedColumns + " from " + dataCompareModel.Source_Table_Name + " A";

                // Rows cannot be paired without keys, so no difference query is built; an empty
                // string marks it as absent.
                queries.DifferenceQuery = "";

                // Rows equal on every trimmed mapped column in both tables, each listed once
                // whatever its count on either side.
                queries.MatchedQuery = "Select " + onlyASelectedColumns + " from " + dataCompareModel.Source_Table_Name + " A " + intersectCls + " Select " +
                     onlyBSelectedColumns + " from " + dataCompareModel.Target_Table_Name + " B";

                // The key lists are always empty here, because they fill only when a key exists
                // and duplicateExist is false, which selects the other branch. Duplicates are
                // therefore grouped over every mapped column, which means fully repeated rows.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(joinColumnsSource.ToString()) ? onlyASelectedColumns : joinColumnsSource) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                    (string.IsNullOrEmpty(groupBySourceCls.ToString()) ? groupByTmpS : groupBySourceCls) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(joinColumnsTarget.ToString()) ? onlyBSelectedColumns : joinColumnsTarget) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name +
                    " B GROUP BY " + (string.IsNullOrEmpty(groupByTargetCls.ToString()) ? groupByTmpT : groupByTargetCls) + " HAVING count(*)>1";

            }

            return queries;
        }

        /// <summary>
        /// Builds only the two duplicate-count queries, grouped by key columns. Unlike
        /// GenerateQueries it has no duplicateExist switch, so marked keys are always used. It
        /// keeps the same positional pairing and the same rule that the target collection must be
        /// at least as long as the source.
        /// </summary>
        public Queries GenerateDuplicateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();
            StringBuilder querySText = new StringBuilder("");
            StringBuilder queryTText = new StringBuilder("");
            StringBuilder queryJoinSText = new StringBuilder("");
            StringBuilder queryJoinTText = new StringBuilder("");
            StringBuilder queryGroupBySText = new StringBuilder("");
            StringBuilder queryGroupByTText = new StringBuilder("");
            StringBuilder temGpS = new StringBuilder("");
            StringBuilder temGpT = new StringBuilder("");
            
            string sourceColumnExpr = "";
            string targetColumnExpr = "";
            
            string sourceColumnExprNoAlias = "";
            string targetColumnExprNoAlias = "";
            // Same walk as in GenerateQueries: each used pair adds a trimmed, quoted column to the
            // select and group-by lists. The separator is decided by the length of querySText.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn sourceMcItem = sourceMappingCollection.ElementAt(i);
                if (sourceMcItem.Is_Mapped || sourceMcItem.Is_Join)
                {
                    sourceColumnExpr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColumnExpr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    
                    sourceColumnExprNoAlias = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColumnExprNoAlias = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    if (querySText.Length > 0)
                    {
                        querySText.Append(",");
                        queryTText.Append(",");
                        temGpS.Append(",");
                        temGpT.Append(",");
                    }

                    querySText.Append(sourceColumnExpr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    queryTText.Append(targetColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                 
                    temGpS.Append(sourceColumnExprNoAlias);
                    temGpT.Append(targetColumnExprNoAlias);

                    // Key pairs also feed separate key-only lists. The group-by here uses the
                    // plain expressions, which have the same text as the NoAlias ones.
                    if (sourceMcItem.Is_Join)
                    {
                        if (string.IsNullOrEmpty(queryJoinSText.ToString()))
                        {
                            queryJoinSText.Append(sourceColumnExpr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            queryGroupBySText.Append(sourceColumnExpr);
                        }
                        else
                        {
                            queryJoinSText.Append("," + sourceColumnExpr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            queryGroupBySText.Append("," + sourceColumnExpr);
                        }
                        if (string.IsNullOrEmpty(queryJoinTText.ToString()))
                        {
                            queryJoinTText.Append(targetColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            queryGroupByTText.Append(targetColumnExpr);
                        }
                        else
                        {
                            queryJoinTText.Append("," + targetColumnExpr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            queryGroupByTText.Append("," + targetColumnExpr);
                        }
                    }                    
                }
            }


            // With at least one key, the key lists are non-empty, so the ternaries below never
            // fall back to all mapped columns.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0)   // Do Join if there are any mapped and checked Key Columns.
            {  
                // Example: key Id yields Select TRIM(A."Id") as "Id", COUNT(*) cnt from S A GROUP
                // BY TRIM(A."Id") HAVING count(*)>1, which lists each key value found more than
                // once.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(queryJoinSText.ToString()) ? querySText : queryJoinSText) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY "
                    + (string.IsNullOrEmpty(queryGroupBySText.ToString()) ? temGpS : queryGroupBySText) + " HAVING count(*)>1";
                
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(queryJoinTText.ToString()) ? queryTText : queryJoinTText) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY "
                    + (string.IsNullOrEmpty(queryGroupByTText.ToString()) ? temGpT : queryGroupByTText) + " HAVING count(*)>1";

            }
            else
            {


                // Without key columns no duplicate query is produced; both strings are set empty
                // rather than left null.
                queries.DuplicateQuerySource = "";

                queries.DuplicateQueryTarget = "";
              
            }

            return queries;
        }
        }
    }
