/*
 * Builds, for Oracle and for SQLite, a set of SQL strings that compare a source table (alias A)
 * with a target table (alias B) column by column. Each method walks the source mapping list by
 * index and pairs entry i with the target entry at the same index. For every mapped or join column
 * it grows select lists, group-by lists, a whole-row comparison expression, key predicates and
 * tolerance filters in StringBuilders. After the loop it picks one of two shapes: keyed NOT EXISTS
 * and join queries when join columns exist and duplicateExist is false, or set-operator queries
 * over all mapped columns otherwise. The results fill one new Entities.Queries, covering rows only
 * in A, rows only in B, differences, matches and duplicate groups per side.
 */
using System;
using System.Data;
using System.Linq;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : Selvivik.Entities.SelvivikViewModelBase
    {
        /// <summary>
        /// Returns Oracle SQL in a new Entities.Queries. targetMappingCollection must hold at least
        /// as many entries as sourceMappingCollection, because each source index i is also read
        /// from the target list, and ElementAt throws ArgumentOutOfRangeException past its end.
        /// Entries with neither Is_Mapped nor Is_Join add nothing. Passing duplicateExist as true
        /// forces the set-operator shape even when join columns exist. Column and table names are
        /// pasted into the SQL as they are.
        /// </summary>
        public static Entities.Queries GenerateOracleQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Starts empty. Each branch below assigns all six properties, and the keyless branch
            // sets DifferenceQuery to "".
            Entities.Queries queries = new Entities.Queries { };
            // selectQuery aliases trimmed source values with target column names.
            // selectQueryForOnlyTargetQuery does the same for target values, so both lists yield
            // identical names in the same order, which the MINUS and INTERSECT queries rely on.
            System.Text.StringBuilder selectQuery = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryForOnlyTargetQuery = new System.Text.StringBuilder("");
            // These two lists alias each side with its own column names and serve only as the
            // fallback select lists for the duplicate queries.
            System.Text.StringBuilder selectQueryOnlySource = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryOnlyTarget = new System.Text.StringBuilder("");
            // Per-column display expressions. The difference list shows a mismatch or an
            // out-of-tolerance value, and the matched list shows the value or an in-tolerance
            // note.
            System.Text.StringBuilder selectQueryDifference = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryMatched = new System.Text.StringBuilder("");

            // Group-by lists over every mapped column, used for the duplicate checks when no key
            // lists are built.
            System.Text.StringBuilder Group_by_Query = new System.Text.StringBuilder("");
            System.Text.StringBuilder Group_by_Query_Target = new System.Text.StringBuilder("");
            // Key-only group-by lists, filled only for join columns while duplicateExist is false.
            System.Text.StringBuilder dup_select_query_Group_by_Query = new System.Text.StringBuilder("");
            System.Text.StringBuilder dup_select_query_target_Group_by_Query = new System.Text.StringBuilder("");

            // The ANDed key-equality predicates, shared by both NOT EXISTS subqueries and by the
            // A,B joins.
            System.Text.StringBuilder Join_Query = new System.Text.StringBuilder("");
            System.Text.StringBuilder select_dup_query_source_keys = new System.Text.StringBuilder("");
            System.Text.StringBuilder select_dup_query_target_keys = new System.Text.StringBuilder("");

            // only_data_matching_case ANDs a "col != 'NA'" test for each qualifying tolerance
            // column, while the _with_null variant ORs the same tests.
            System.Text.StringBuilder only_data_matching_case = new System.Text.StringBuilder("");
            System.Text.StringBuilder only_data_matching_case_with_null = new System.Text.StringBuilder("");
            // These hold the whole-row hash comparisons (equal and not equal), assembled after the
            // loop from exp and exp1.
            string case_sq = "";
            string no_case_sq = "";

            // exp and exp1 build one hash over the exact-match columns of A and B. They grow in
            // step so both sides have the same shape.
            System.Text.StringBuilder exp = new System.Text.StringBuilder("");
            System.Text.StringBuilder exp1 = new System.Text.StringBuilder("");
            string colRef = "";
            string colRef1 = "";

            string groupBy_colRef = "";
            string groupBy_colRef1 = "";

            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                // The source entry's Is_Mapped, Is_Join and Var_Percentage settings decide how
                // both sides of pair i are handled. Only the name is taken from the target entry.
                MappingColumn mapColumn = sourceMappingCollection.ElementAt(i); 
                if (mapColumn.Is_Mapped || mapColumn.Is_Join)
                {
                    // TRIM on both sides keeps leading and trailing spaces from counting as a
                    // difference. The double quotes keep each name's exact case.
                    colRef = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    colRef1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    groupBy_colRef = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    groupBy_colRef1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    // Separators go before every column except the first mapped one, so each list
                    // reads col1,col2,...
                    if (selectQuery.Length != 0)
                    {

                        selectQuery.Append(",");
                        selectQueryForOnlyTargetQuery.Append(",");
                        selectQueryOnlySource.Append(",");
                        selectQueryOnlyTarget.Append(",");
                        Group_by_Query.Append(",");
                        Group_by_Query_Target.Append(",");
                        selectQueryDifference.Append(", ");
                        selectQueryMatched.Append(", ");

                        // A "||" is added only when exp already holds a hash term beyond the
                        // opening wrapper. For example, a first column with Var_Percentage 5
                        // leaves exp as "ORA_HASH(", which has length 9. A second, exact column
                        // then sees length 9, which is not greater than 9, so no leading "||" is
                        // added.
                        if (mapColumn.Var_Percentage == 0 && exp.Length > "ORA_HASH(".Length)
                        {
                            exp.Append("||");
                            exp1.Append("||");
                        }
                    }
                    else
                    {
                        // The first mapped column opens the outer ORA_HASH( whether or not it is
                        // an exact column. The wrapper is closed after the loop.
                        exp.Append("ORA_HASH(");
                        exp1.Append("ORA_HASH(");
                    }

                    // Every mapped column, including tolerance columns, goes into all four select
                    // lists and both group-by lists. Only the hash and the filters distinguish
                    // exact columns from tolerance columns.
                    selectQuery.Append(colRef + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryForOnlyTargetQuery.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryOnlySource.Append(colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryOnlyTarget.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    Group_by_Query.Append(groupBy_colRef);
                    Group_by_Query_Target.Append(groupBy_colRef1);

                    var select_dup_query_tmp = string.Empty;
                    var selectQueryMatched_tmp = string.Empty;
                    // For an exact column, Decode returns the source value when the two trimmed
                    // values are equal, and DECODE counts two NULLs as equal. Otherwise it returns
                    // Benchmark and Result on two lines joined by chr(10). The matched view just
                    // shows the source value under the target name.
                    if (mapColumn.Var_Percentage == 0)
                    {
                        select_dup_query_tmp = "Decode(" + colRef + "," + colRef1 + "," + colRef + ",'Benchmark: ' ||" + colRef + "||chr(10)||'Result: ' ||" + colRef1 + ") as " + targetMappingCollection.ElementAt(i).Column_Name;
                        selectQueryMatched_tmp = colRef + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // For a tolerance column, both values must be non-zero and non-null;
                        // otherwise the outer CASE has no ELSE and yields NULL. Variance is
                        // abs(round((|a|-|b|)/|a|*100, 2)). For example, with benchmark 200,
                        // result 190 and allowance 10, the variance is (200-190)/200*100 = 5,
                        // which is at most 10, so the cell shows four lines of text. With result
                        // 150 the variance is 25 and the cell is 'NA'.
                        selectQueryMatched_tmp = " CASE WHEN (abs(" + colRef + ")!=0  and abs(" + colRef + ") is not null  and abs(" + colRef1 + ")!=0 and abs(" + colRef1 + ") is not null)  then CASE WHEN abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) <=" + mapColumn.Var_Percentage + " THEN 'Benchmark: ' ||" + colRef + "||chr(10)||'Result: ' ||" + colRef1 + "||chr(10)||'Variance:' || abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2))||chr(10)||'Allowed Variance:' || " + mapColumn.Var_Percentage + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
                       
                        // This mirrors the matched test with > instead of <=. The difference cell
                        // carries text only when the variance exceeds the allowance, so each
                        // non-null variance lands as text in exactly one of the two views.
                        select_dup_query_tmp = " CASE WHEN (abs(" + colRef + ")!= 0  and abs(" + colRef + ") is not null  and abs(" + colRef1 + ")!=0 and abs(" + colRef1 + ") is not null)  then CASE WHEN abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) >" + mapColumn.Var_Percentage + " THEN 'Benchmark: ' ||" + colRef + "||chr(10)||'Result: ' ||" + colRef1 + "||chr(10)||'Variance: ' ||abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) ||chr(10)||'Allowed Variance:' ||" + mapColumn.Var_Percentage + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    selectQueryDifference.Append(select_dup_query_tmp);
                    selectQueryMatched.Append(selectQueryMatched_tmp);
                    if (mapColumn.Var_Percentage == 0)
                    {
                        // Each exact column is hashed on its own before concatenation, and
                        // tolerance columns stay out of the hash; they are judged only by their
                        // CASE cells. For example, exact columns X and Y end up as
                        // ORA_HASH(ORA_HASH(TRIM(A."X"))||ORA_HASH(TRIM(A."Y"))).
                        exp.Append("ORA_HASH(" + colRef + ")");
                        exp1.Append("ORA_HASH(" + colRef1 + ")");
                    }
                    // Key handling happens only while duplicateExist is false. When it is true, a
                    // join column with a non-zero Var_Percentage falls through to the tolerance
                    // branch below instead.
                    if (mapColumn.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(Join_Query.ToString()))
                        {
                            Join_Query.Append(" and ");
                        }
                            // NVL turns NULL on either side into ' ', so two NULL keys still pair
                            // up.
                            Join_Query.Append(" NVL(" + colRef + ",' ') =  NVL(" + colRef1 + ",' ')");

                            // The first key is written without a leading comma, and later keys are
                            // prefixed with one. The group-by list tracks the select list entry
                            // for entry.
                            if (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()))
                            {
                                select_dup_query_source_keys.Append(colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                dup_select_query_Group_by_Query.Append(colRef);
                            }
                            else
                            {
                                select_dup_query_source_keys.Append("," + colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                dup_select_query_Group_by_Query.Append("," + colRef);
                            }
                            if (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()))
                            {
                                select_dup_query_target_keys.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                dup_select_query_target_Group_by_Query.Append(colRef1);
                            }
                            else
                            {
                                select_dup_query_target_keys.Append("," + colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                dup_select_query_target_Group_by_Query.Append("," + colRef1);
                            }
                    }
                    else if (mapColumn.Var_Percentage != 0)
                    {
                        // Active key columns never reach here. Each tolerance column adds a test
                        // against the 'NA' sentinel that its CASE produces.
                        if (!string.IsNullOrEmpty(only_data_matching_case.ToString()))
                        {
                            only_data_matching_case.Append(" and ");
                        }
                        // The alias is unquoted here, just as in the CASE expressions, so the
                        // outer filter refers to the same column name.
                        only_data_matching_case.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                        if (!string.IsNullOrEmpty(only_data_matching_case_with_null.ToString()))
                        {
                            only_data_matching_case_with_null.Append(" or ");
                        }
                            only_data_matching_case_with_null.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                    }
                }
            }

            // Closes the outer ORA_HASH opened at the first mapped column.
            exp.Append(")");
            exp1.Append(")");

            // These compare the whole-row hashes, not the individual columns, so a single
            // comparison covers every exact column.
            no_case_sq = exp.ToString() + "!= " + exp1.ToString();
            case_sq = exp.ToString() + "= " + exp1.ToString();

            // The keyed shape is chosen when any source entry is a join column and duplicateExist
            // is false. Join entries always pass the Is_Mapped || Is_Join test, so Join_Query is
            // non-empty here.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                // Source rows with no target row matching on every key. Non-key values play no
                // part in this query.
                queries.OnlyAQuery = "Select " + selectQuery.ToString() + " from " 
                    + dataCompareModel.Source_Table_Name + " A" 
                    + " where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + Join_Query.ToString() + ")";
                // The reverse check: target rows with no source row on the same keys, showing
                // target values under target names.
                queries.OnlyBQuery = "Select " + selectQueryForOnlyTargetQuery + " from " 
                    + dataCompareModel.Target_Table_Name + " B" + 
                    " where not exists" +
                    " (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + Join_Query.ToString() + ")";
                // At least one non-key tolerance column exists, so rows are split by both the hash
                // and the tolerance cells.
                if (!string.IsNullOrEmpty(only_data_matching_case.ToString()))
                {
                     // Both inner queries require equal hashes, meaning the exact columns agree.
                     // The outer filters then split rows by the tolerance cells.
                     queries.DifferenceQuery = "Select " + selectQueryDifference + " from " + dataCompareModel.Source_Table_Name + " A,"
                         + dataCompareModel.Target_Table_Name + " B where " + Join_Query.ToString() + " and " + case_sq;
                     queries.MatchedQuery = "Select " + selectQueryMatched + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + Join_Query.ToString() + " and " + case_sq;
                    // The wrappers read the inner strings assigned just above, so they must come
                    // after those assignments. Difference keeps a row when any tolerance cell is
                    // text, meaning beyond allowance. Matched keeps a row only when every cell is
                    // text, meaning all within allowance. A NULL cell fails != 'NA', which drops
                    // the row from Matched.
                    queries.DifferenceQuery = " Select * from (" + queries.DifferenceQuery + " )  where " + only_data_matching_case_with_null;
                    queries.MatchedQuery = " Select * from (" + queries.MatchedQuery + " )  where " + only_data_matching_case;
                }
                else
                {
                    // Without tolerance columns, rows are split only by the whole-row hash:
                    // unequal hashes go to DifferenceQuery and equal hashes go to MatchedQuery.
                    queries.DifferenceQuery = "Select " + selectQueryDifference + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + Join_Query.ToString() + " and " + no_case_sq;
                    queries.MatchedQuery = "Select " + selectQueryMatched + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + Join_Query.ToString() + " and " + case_sq;
                }
                // In this branch the key lists are never empty, so duplicates are counted per key
                // combination. cnt holds the number of occurrences, and HAVING keeps only
                // combinations seen more than once.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()) ? selectQueryOnlySource : select_dup_query_source_keys) + ", COUNT(*) cnt from " + 
                    dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(dup_select_query_Group_by_Query.ToString()) ? Group_by_Query : dup_select_query_Group_by_Query) + " HAVING count(*)>1";

                // The same per-key duplicate count, run on the target table.
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()) ? selectQueryOnlyTarget : select_dup_query_target_keys) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(dup_select_query_target_Group_by_Query.ToString()) ? Group_by_Query_Target : dup_select_query_target_Group_by_Query) + " HAVING count(*)>1";
            }

            //Without Primary Key columns
            else
            {
                // Without usable keys, rows can only be compared whole. Oracle MINUS returns the
                // distinct rows of the first query that are absent from the second.
                string minusKeyword = "minus";
                string intersectKeyword = "intersect";
                queries.OnlyAQuery = "Select " + selectQuery + " from " 
                    + dataCompareModel.Source_Table_Name + " A "
                    + minusKeyword + " Select " + selectQueryForOnlyTargetQuery + " from "
                    + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + selectQueryForOnlyTargetQuery + " from "
                    + dataCompareModel.Target_Table_Name + " B "
                    + minusKeyword + " Select " + selectQuery + " from " 
                    + dataCompareModel.Source_Table_Name + " A";
                // Without keys there is no way to pair a source row with a target row, so no
                // difference query is produced.
                queries.DifferenceQuery = "";
                // INTERSECT returns the distinct rows whose trimmed values appear on both sides.
                queries.MatchedQuery = "Select " + selectQuery + " from " + 
                    dataCompareModel.Source_Table_Name + " A "
                    + intersectKeyword + " Select " + selectQueryForOnlyTargetQuery + " from " +
                    dataCompareModel.Target_Table_Name + " B";

                // Here the key lists are always empty, since either no column is a join column or
                // duplicateExist kept them from being filled. Grouping therefore uses every mapped
                // column, and each side is aliased with its own names.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()) ? selectQueryOnlySource : select_dup_query_source_keys) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(dup_select_query_Group_by_Query.ToString()) ? Group_by_Query : dup_select_query_Group_by_Query) + " HAVING count(*)>1";

                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()) ? selectQueryOnlyTarget : select_dup_query_target_keys) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(dup_select_query_target_Group_by_Query.ToString()) ? Group_by_Query_Target : dup_select_query_target_Group_by_Query) + " HAVING count(*)>1";
            }
            // In either branch the returned object carries all six strings.
            return queries;
        }

        /// <summary>
        /// Builds the SQLite query set with the same shape as the Oracle version. Here the row
        /// comparison concatenates the quoted, trimmed exact-match values with || instead of hashing them,
        /// and source and target entries are again paired by index.
        /// </summary>
        public static Entities.Queries GenerateSQLiteQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Each call builds every string from scratch, so nothing carries over between the
            // Oracle and SQLite versions.
            Entities.Queries queries = new Entities.Queries { };
            System.Text.StringBuilder selectQuery = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryForOnlyTargetQuery = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryOnlySource = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryOnlyTarget = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryDifference = new System.Text.StringBuilder("");
            System.Text.StringBuilder selectQueryMatched = new System.Text.StringBuilder("");

            System.Text.StringBuilder Group_by_Query = new System.Text.StringBuilder("");
            System.Text.StringBuilder Group_by_Query_Target = new System.Text.StringBuilder("");
            System.Text.StringBuilder dup_select_query_Group_by_Query = new System.Text.StringBuilder("");
            System.Text.StringBuilder dup_select_query_target_Group_by_Query = new System.Text.StringBuilder("");

            System.Text.StringBuilder select_dup_query_source_keys = new System.Text.StringBuilder("");
            System.Text.StringBuilder select_dup_query_target_keys = new System.Text.StringBuilder("");

            System.Text.StringBuilder only_data_matching_case = new System.Text.StringBuilder("");
            // dis_where_case plays the role of the Oracle key predicate, but it uses plain
            // equality with no NVL.
            System.Text.StringBuilder dis_where_case = new System.Text.StringBuilder("");
            System.Text.StringBuilder only_data_matching_case_with_null = new System.Text.StringBuilder("");
            string case_sq = "";
            string no_case_sq = "";

            // There is no outer hash wrapper here, so exp stays empty until the first exact column
            // arrives.
            System.Text.StringBuilder exp = new System.Text.StringBuilder("");
            System.Text.StringBuilder exp1 = new System.Text.StringBuilder("");

            string colRef = "";
            string colRef1 = "";

            string groupBy_colRef = "";
            string groupBy_colRef1 = "";

            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                // As in the Oracle version, target entry i must exist for each source index i.
                MappingColumn mapColumn = sourceMappingCollection.ElementAt(i);
                if (mapColumn.Is_Mapped || mapColumn.Is_Join)
                {
                    colRef = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    colRef1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    groupBy_colRef = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    groupBy_colRef1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    if (selectQuery.Length != 0)
                    {

                        selectQuery.Append(",");
                        selectQueryForOnlyTargetQuery.Append(",");
                        selectQueryOnlySource.Append(",");
                        selectQueryOnlyTarget.Append(",");
                        Group_by_Query.Append(",");
                        Group_by_Query_Target.Append(",");
                        selectQueryDifference.Append(", ");
                        selectQueryMatched.Append(", ");
                        // Because there is no wrapper, any existing content in exp means an
                        // earlier exact term exists. For example, if a tolerance column comes
                        // first and an exact column second, exp is still empty for the second and
                        // no "||" is added.
                        if (mapColumn.Var_Percentage == 0 && exp.Length != 0)
                        {
                            exp.Append("||");
                            exp1.Append("||");
                        }
                    }

                    selectQuery.Append(colRef + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryForOnlyTargetQuery.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryOnlySource.Append(colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    selectQueryOnlyTarget.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    Group_by_Query.Append(groupBy_colRef);
                    Group_by_Query_Target.Append(groupBy_colRef1);

                    var select_dup_query_tmp = string.Empty;
                    var selectQueryMatched_tmp = string.Empty;
                    if (mapColumn.Var_Percentage == 0)
                    {
                        // In SQLite, NULL = NULL is not true, so two NULLs take the ELSE arm.
                        // Concatenating a NULL operand with || yields NULL, so such a cell comes
                        // out NULL.
                        select_dup_query_tmp = "CASE WHEN " + colRef + "=" + colRef1 + " THEN " + colRef + " ELSE 'Benchmark: ' ||" + colRef + "|| char(10) ||'Result: ' ||" + colRef1 + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
                        selectQueryMatched_tmp = colRef + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // This is the same tolerance test as the Oracle version, with char(10) for
                        // the line breaks. The cell is NULL when either value is zero or NULL.
                        selectQueryMatched_tmp = " CASE WHEN (abs(" + colRef + ")!=0  and abs(" + colRef + ") is not null  and abs(" + colRef1 + ")!=0 and abs(" + colRef1 + ") is not null)  then CASE WHEN abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) <=" + mapColumn.Var_Percentage + " THEN  'Benchmark: ' ||" + colRef + "|| char(10) ||'Result: ' ||" + colRef1 + "||char(10)||'Variance:' || abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) ||char(10)||'Allowed Variance:' ||" + mapColumn.Var_Percentage + "  else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;

                        // This mirrors the matched test with >: it shows text only when the
                        // variance exceeds the allowance and 'NA' otherwise.
                        select_dup_query_tmp = " CASE WHEN (abs(" + colRef + ")!=0  and abs(" + colRef + ") is not null  and abs(" + colRef1 + ")!=0 and abs(" + colRef1 + ") is not null)  then CASE WHEN abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2)) >" + mapColumn.Var_Percentage + " THEN  'Benchmark: ' ||" + colRef + "|| char(10) ||'Result: ' ||" + colRef1 + "||char(10)||'Variance:' || abs(Round(((abs(" + colRef + ")-abs(" + colRef1 + "))/abs(" + colRef + "))*100,2))||char(10)||'Allowed Variance:' || " + mapColumn.Var_Percentage + "  else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    selectQueryDifference.Append(select_dup_query_tmp);
                    selectQueryMatched.Append(selectQueryMatched_tmp); 
                    if (mapColumn.Var_Percentage == 0)
                    {
                        // quote() renders each value as SQL literal text, so NULL becomes the word
                        // NULL and strings gain single quotes, which keeps value boundaries
                        // intact. For example, 'ab','c' gives 'ab''c' while 'a','bc' gives
                        // 'a''bc', so the two rows do not compare equal.
                        exp.Append("quote(" + colRef + ")");
                        exp1.Append("quote(" + colRef1 + ")");
                    }
                    if (mapColumn.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(dis_where_case.ToString()))
                        {
                            dis_where_case.Append(" and ");
                        }
                        // With plain equality a NULL key never matches, so a row with a NULL key
                        // has no partner and shows up in both only-queries.
                        dis_where_case.Append(colRef + " = " + colRef1);

                        if (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()))
                        {
                            select_dup_query_source_keys.Append(colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            dup_select_query_Group_by_Query.Append(colRef);
                        }
                        else
                        {
                            select_dup_query_source_keys.Append("," + colRef + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            dup_select_query_Group_by_Query.Append("," + colRef);
                        }
                        if (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()))
                        {
                            select_dup_query_target_keys.Append(colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            dup_select_query_target_Group_by_Query.Append(colRef1);
                        }
                        else
                        {
                            select_dup_query_target_keys.Append("," + colRef1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            dup_select_query_target_Group_by_Query.Append("," + colRef1);
                        }
                    }
                    else if (mapColumn.Var_Percentage != 0)
                    {
                        // As in the Oracle version, these are ANDed and ORed tests against the
                        // 'NA' sentinel, one per non-key tolerance column.
                        if (!string.IsNullOrEmpty(only_data_matching_case.ToString()))
                        {
                            only_data_matching_case.Append(" and ");
                        }
                        only_data_matching_case.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                        if (!string.IsNullOrEmpty(only_data_matching_case_with_null.ToString()))
                        {
                            only_data_matching_case_with_null.Append(" or ");
                        }
                        only_data_matching_case_with_null.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                    }
                }
            }

            // With no wrapper to close, the concatenated quoted strings are compared directly as
            // text.
            no_case_sq = exp.ToString() + "!= " + exp1.ToString();
            case_sq = exp.ToString() + "= " + exp1.ToString();

            // Same choice as the Oracle version. Join entries always enter the loop, so
            // dis_where_case is non-empty in this branch.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                // Source rows lacking a target row with equal keys. Since NULL keys never match,
                // rows with NULL keys always appear here.
                queries.OnlyAQuery = "Select " + selectQuery.ToString() + " from "
                    + dataCompareModel.Source_Table_Name + " A"
                    + " where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + dis_where_case.ToString() + ")";
                queries.OnlyBQuery = "Select " + selectQueryForOnlyTargetQuery + " from "
                    + dataCompareModel.Target_Table_Name + " B"
                    + " where not exists (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + dis_where_case.ToString() + ")";

                // Tolerance columns exist, so the row hash must be equal and the tolerance cells
                // decide the split.
                if (!string.IsNullOrEmpty(only_data_matching_case.ToString()))
                {
                    queries.DifferenceQuery = "Select " + selectQueryDifference + " from " + dataCompareModel.Source_Table_Name + " A,"
                        + dataCompareModel.Target_Table_Name + " B where " + dis_where_case.ToString() + " and " + case_sq;
                    queries.MatchedQuery = "Select " + selectQueryMatched + " from " + dataCompareModel.Source_Table_Name + " A,"
                     + dataCompareModel.Target_Table_Name + " B where " + dis_where_case.ToString() + " and " + case_sq;
                    // The subqueries get the alias CD. The Difference filter ORs the tolerance
                    // tests and the Matched filter ANDs them, as in the Oracle version.
                    queries.DifferenceQuery = " Select * from (" + queries.DifferenceQuery + " )  as CD where " + only_data_matching_case_with_null;
                    queries.MatchedQuery = " Select * from (" + queries.MatchedQuery + " )  as CD where " + only_data_matching_case;
                }
                else
                {
                    // Without tolerance columns, unequal concatenated strings mark a difference
                    // and equal strings mark a match.
                    queries.DifferenceQuery = "Select " + selectQueryDifference + " from " + dataCompareModel.Source_Table_Name + " A,"
                        + dataCompareModel.Target_Table_Name + " B where " + dis_where_case.ToString() + " and " + no_case_sq;
                    queries.MatchedQuery = "Select " + selectQueryMatched + " from " + dataCompareModel.Source_Table_Name + " A," 
                        + dataCompareModel.Target_Table_Name + " B where " + dis_where_case.ToString() + " and " + case_sq;
                }
                // The key lists are non-empty in this branch, so duplicates are grouped by key.
                // The fallback list here is selectQuery, which aliases source values with target
                // names.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()) ? selectQuery : select_dup_query_source_keys) + ", COUNT(*) cnt from " 
                    + dataCompareModel.Source_Table_Name + " A" 
                    + " GROUP BY " + (string.IsNullOrEmpty(dup_select_query_Group_by_Query.ToString()) ? Group_by_Query : dup_select_query_Group_by_Query) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()) ? selectQueryForOnlyTargetQuery : select_dup_query_target_keys) + ", COUNT(*) cnt from " 
                    + dataCompareModel.Target_Table_Name + " B" 
                    + " GROUP BY " + (string.IsNullOrEmpty(dup_select_query_target_Group_by_Query.ToString()) ? Group_by_Query_Target : dup_select_query_target_Group_by_Query) + " HAVING count(*)>1";
            }

            //Without Primary Key columns
            else
            {
                // EXCEPT is SQLite's set difference and returns distinct rows of the first query
                // that are absent from the second.
                string exceptKeyword = "except";
                string intersectKeyword = "intersect";
                queries.OnlyAQuery = "Select " + selectQuery + " from " 
                    + dataCompareModel.Source_Table_Name + " A "
                    + exceptKeyword + " Select " + selectQueryForOnlyTargetQuery + " from " 
                    + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + selectQueryForOnlyTargetQuery + " from " 
                    + dataCompareModel.Target_Table_Name + " B "
                    + exceptKeyword + " Select " + selectQuery + " from " 
                    + dataCompareModel.Source_Table_Name + " A";
                // As in the Oracle version, rows cannot be paired without keys, so the difference
                // query is left empty.
                queries.DifferenceQuery = "";
                queries.MatchedQuery = "Select " + selectQuery + " from " 
                    + dataCompareModel.Source_Table_Name + " A "
                    + intersectKeyword + " Select " + selectQueryForOnlyTargetQuery + " from " 
                    + dataCompareModel.Target_Table_Name + " B";
                // The key lists are always empty here, so grouping covers every mapped column.
                // Unlike the Oracle version, the source side selects selectQuery under target
                // names, and the target side uses selectQueryForOnlyTargetQuery.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(select_dup_query_source_keys.ToString()) ? selectQuery : select_dup_query_source_keys) + ", COUNT(*) cnt from " 
                    + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(dup_select_query_Group_by_Query.ToString()) ? Group_by_Query : dup_select_query_Group_by_Query) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(select_dup_query_target_keys.ToString()) ? selectQueryForOnlyTargetQuery : select_dup_query_target_keys) + ", COUNT(*) cnt from " 
                    + dataCompareModel.Target_Table_Name +
                    " B GROUP BY " + (string.IsNullOrEmpty(dup_select_query_target_Group_by_Query.ToString()) ? Group_by_Query_Target : dup_select_query_target_Group_by_Query) + " HAVING count(*)>1";
            }

            // As in the Oracle version, each branch has assigned all six properties before this
            // return.
            return queries;
        }
    }
}
