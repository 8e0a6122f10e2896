/*
 * Builds the SQL text that compares two PostgreSQL views, with alias A for the benchmark side and
 * B for the result side, and returns it in a Queries object with four strings: rows only in A,
 * rows only in B, rows that differ and rows that match. One pass over the mapped and join columns
 * pairs each source column with the target column at the same position. That pass fills a set of
 * parallel builders with select lists, report CASE expressions, an md5 row fingerprint, the join
 * condition and tolerance filters. After the pass, the presence of any join column chooses the
 * query shape. With join columns, the queries use NOT EXISTS and hash comparisons on joined rows;
 * without them, they use plain EXCEPT and INTERSECT set operations.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Security.Policy;
using System.Web.UI.WebControls;
using System.Web.UI;
using Selvivik.Common;
using Selvivik.TestPlans.Data;
using System.Data.Common;
using System.Data;
using System.Linq.Expressions;
using Selvivik.ArchitectedInterfaces;
using System.Runtime.ExceptionServices;
using System.Data.OleDb;
using BusinessObjects.DSWS.Session;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.BIDataCompare;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;


namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        #region Public methods

        #region GENERATEPOSTGRES

        /// <summary>
        /// generates query for same bi connection check for postgres
        /// </summary>
        /// <param name="source_View_Query">source connection view query</param>
        /// <param name="Target_View_Query">target connection view query</param>
        /// <param name="sourceMappingCollection">source  mappingCollection</param>
        /// <param name="targetMappingCollection">target mappingCollection</param>
        /// <returns>generated query</returns>
        public Queries GeneratePostgresQueries(string source_View_Query, string Target_View_Query, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            // Holds the four generated strings; it is filled only at the end, once every builder
            // is complete.
            Queries views_query = new Queries();

            // Difference_View_Columns collects "A-expression as name" items for the source select
            // list. Target_View_QueryString collects the matching B items, and
            // Source_View_QueryString collects the bare source column names used inside the
            // subqueries.
            StringBuilder Difference_View_Columns = new StringBuilder("");
            StringBuilder Source_View_QueryString = new StringBuilder("");
            StringBuilder source_view_join_store = new StringBuilder("");
            StringBuilder Target_View_QueryString = new StringBuilder("");
            StringBuilder target_view_join_store = new StringBuilder("");
            // These hold per-column report CASE expressions, the first for the difference report
            // and the second for the matched report, in the same column order as the select lists.
            StringBuilder Difference_View_Columns_Report = new StringBuilder("");
            StringBuilder Matched_Join_Columns_Report = new StringBuilder("");
            // These build row fingerprints of the form
            // md5(md5(COALESCE(x,''))||md5(COALESCE(y,''))), using exact-match columns only;
            // columns with a variance percentage stay out of the hash.
            StringBuilder Source_Md5 = new StringBuilder("");
            StringBuilder Target_Md5 = new StringBuilder("");
            StringBuilder Md5_Difference_Statement = new StringBuilder("");
            // Join condition, one COALESCE equality per join column, joined with " and ".
            StringBuilder where = new StringBuilder("");
            StringBuilder target_col_name = new StringBuilder("");
            StringBuilder json_datat_type = new StringBuilder("");
            StringBuilder source_col_name = new StringBuilder("");
            StringBuilder source_col_name_variance = new StringBuilder("");
            StringBuilder target_col_name_variance = new StringBuilder("");
            string Difference_Query_diff = "";
            // Two filters over the tolerance columns: this string joins "col != 'NA'" terms with "
            // or " for the difference report, and the builder below joins the same terms with "
            // and " for the matched report.
            string Difference_View_Where = "";
            StringBuilder Difference_View_Where_Append = new StringBuilder("");
            // These carry the current column's expressions across iterations; after the loop
            // source_col still holds the last processed column, which the closing step after the
            // loop depends on.
            string source_col = "";
            string target_col = "";
            string target_col1 = "";
            string source_col1 = "";
            // Columns are paired by index, so targetMappingCollection must have at least as many
            // entries as sourceMappingCollection, or the lookup at the same index fails. Columns
            // that are neither mapped nor join columns are skipped entirely.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn sourceMappingColumn = sourceMappingCollection.ElementAt(i);
                if (sourceMappingColumn.Is_Mapped || sourceMappingColumn.Is_Join)
                {
                    // Text-like source columns are compared after TRIM, so padding differences
                    // don't count; DOUBLE, NUMBER, OBJECT and DATETIME columns are used as they
                    // are.
                    if (!(sourceMappingCollection.ElementAt(i).DataType == "DOUBLE" ||
                  sourceMappingCollection.ElementAt(i).DataType == "NUMBER" ||
                  sourceMappingCollection.ElementAt(i).DataType == "OBJECT" ||
                  sourceMappingCollection.ElementAt(i).DataType == "DATETIME"))
                    {
                        // JSON and XML values are cast with ::text first because TRIM takes text;
                        // a JSON column doc gives TRIM(A.doc::text).
                        if (sourceMappingCollection.ElementAt(i).DataType == "JSON" || sourceMappingCollection.ElementAt(i).DataType == "XML")
                        {
                            source_col = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + "::text)";
                            source_col1 = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + "::text)";
                        }
                        else
                        {
                            source_col = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + ")";
                            source_col1 = "TRIM(A." + sourceMappingCollection.ElementAt(i).Column_Name + ")";
                        }
                        // json_datat_type ends up holding the source column name in every branch,
                        // and it feeds the bare-name list built below.
                        json_datat_type = new StringBuilder(sourceMappingCollection.ElementAt(i).Column_Name);
                    }
                    else
                    {
                        source_col = "A." + sourceMappingCollection.ElementAt(i).Column_Name;
                        source_col1 = "A." + sourceMappingCollection.ElementAt(i).Column_Name;
                        json_datat_type = new StringBuilder(sourceMappingCollection.ElementAt(i).Column_Name);
                    }

                    // The TRIM decision for B follows the target column's DataType, but the ::text
                    // cast inside it follows the source column's DataType.
                    if (!(targetMappingCollection.ElementAt(i).DataType == "DOUBLE" ||
                   targetMappingCollection.ElementAt(i).DataType == "NUMBER" ||
                    targetMappingCollection.ElementAt(i).DataType == "OBJECT" ||
                    targetMappingCollection.ElementAt(i).DataType == "DATETIME"))
                    {
                        if (sourceMappingCollection.ElementAt(i).DataType == "JSON" || sourceMappingCollection.ElementAt(i).DataType == "XML")
                        {
                            target_col = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + "::text)";
                            target_col1 = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + "::text)";
                            json_datat_type = new StringBuilder(sourceMappingCollection.ElementAt(i).Column_Name);
                        }
                        else
                        {
                            target_col = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + ")";
                            target_col1 = "TRIM(B." + targetMappingCollection.ElementAt(i).Column_Name + ")";
                            json_datat_type = new StringBuilder(sourceMappingCollection.ElementAt(i).Column_Name);
                        }
                    }
                    else
                    {
                        target_col = "B." + targetMappingCollection.ElementAt(i).Column_Name;
                        target_col1 = "B." + targetMappingCollection.ElementAt(i).Column_Name;
                        json_datat_type = new StringBuilder(sourceMappingCollection.ElementAt(i).Column_Name);
                    }
                    // The first processed column opens both md5( expressions and takes no
                    // leading separator. From then on, a comma or || is added only when the
                    // builder already holds text, which keeps skipped columns from leaving
                    // doubled separators.
                    if (Source_Md5.Length != 0)
                    {
                        // This name check recurs throughout: any expression whose lowercased text
                        // contains testcase_id, testcase_run_id or tp_run_id is left out of the
                        // select lists, the reports, the hash and the join condition. Because the
                        // whole expression is tested, a column such as old_testcase_id is excluded
                        // as well.
                        if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id") || source_col.ToLower().Contains("tp_run_id")))
                        {
                            if (Difference_View_Columns.Length > 0)
                            {
                                Difference_View_Columns.Append(",");
                            }
                            if (Source_View_QueryString.Length > 0)
                            {
                                Source_View_QueryString.Append(",");
                            }
                            if (Target_View_QueryString.Length > 0)
                            {
                                Target_View_QueryString.Append(",");
                            }
                            if (source_col_name_variance.Length > 0)
                            {
                                source_col_name_variance.Append(",");
                            }
                            if (target_col_name_variance.Length > 0)
                            {
                                target_col_name_variance.Append(",");
                            }
                            if (Difference_View_Columns_Report.Length > 0)
                            {
                                Difference_View_Columns_Report.Append(", ");
                            }
                            if (Matched_Join_Columns_Report.Length > 0)
                            {
                                Matched_Join_Columns_Report.Append(", ");
                            }
                            // Only exact-match columns take part in the hash, so "||" is added
                            // only for them.
                            if (sourceMappingColumn.Var_Percentage == 0)
                            {
                                // The builder can still be just "md5(" when every earlier column
                                // was a tolerance or excluded column. In that case nothing has
                                // been hashed yet, and a separator would leave a leading "||".
                                if (Source_Md5.ToString().ToLower().Trim() != "md5(")
                                {
                                    Source_Md5.Append("||");
                                }
                                if (Target_Md5.ToString().ToLower().Trim() != "md5(")
                                {
                                    Target_Md5.Append("||");
                                }
                            }
                        }
                    }
                    else
                    {
                        Source_Md5.Append("md5(");
                        Target_Md5.Append("md5(");
                    }
                    // The three select lists grow in step, so position n in each refers to the
                    // same mapped column.
                    if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id")
                        || source_col.ToLower().Contains("tp_run_id")))
                    {
                        Difference_View_Columns.Append(source_col + " as " + sourceMappingCollection.ElementAt(i).Column_Name);
                        Target_View_QueryString.Append(target_col + " as " + targetMappingCollection.ElementAt(i).Column_Name);
                        Source_View_QueryString.Append(json_datat_type);
                    }
                    source_col_name_variance.Append(source_col1);
                    target_col_name_variance.Append(target_col1);
                    string Mismatched_Join_columns_or_normal_columns = string.Empty;
                    string variance_columns = string.Empty;
                    if (sourceMappingColumn.Var_Percentage == 0)
                    {
                        // Exact comparison: both sides are coalesced to '' and compared as text.
                        // Equal values show the source value, while unequal ones show "Benchmark:
                        // " with the source value, a line break via chr(10), and "Result: " with
                        // the target value; 'abc' against 'abd' shows both on two lines.
                        Mismatched_Join_columns_or_normal_columns = " CASE WHEN CAST(COALESCE(" + source_col + ",'') AS TEXT) = CAST(COALESCE(" +
                            target_col + ",'')  AS TEXT) THEN CAST(COALESCE(" + source_col + ",'') AS TEXT) ELSE " +
                         "'Benchmark: '  || COALESCE(" + source_col + ",'') || chr(10) || 'Result: '  || COALESCE(" + target_col +
                            ",'') END as " + targetMappingCollection.ElementAt(i).Column_Name + "";

                        // In the matched report an exact-match column simply shows the source
                        // value under the target column name.
                        variance_columns = source_col + " as " + targetMappingCollection.ElementAt(i).Column_Name + "";
                    }
                    else
                    {
                        // Tolerance check for the matched report, where variance = abs(round((|A|
                        // - |B|) / |A| * 100, 2)). With an allowed value of 5, A = 200 and B = 190
                        // give 5.00, which is <= 5, so the cell shows benchmark, result, variance
                        // and allowed variance. B = 180 gives 10.00, so the cell shows 'NA'. The
                        // outer CASE has no ELSE, so a zero or null on either side yields NULL.
                        variance_columns = " CASE WHEN (abs(CAST(" + source_col + " AS DOUBLE PRECISION))!=0  and abs(CAST(" + source_col + " AS DOUBLE PRECISION)) is not null" +
                        "  and abs(CAST(" + target_col + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + target_col + " AS DOUBLE PRECISION)) is not null) " +
                        " then CASE WHEN abs(Round(CAST(((abs(CAST(" + source_col + " AS DOUBLE PRECISION))-abs(CAST(" + target_col + "  AS DOUBLE PRECISION)))/abs(CAST(" + source_col + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <=" + sourceMappingColumn.Var_Percentage +
                        " THEN 'Benchmark: ' ||" + source_col + "||chr(10)||'Result: ' ||" + target_col + "||chr(10)||'Variance:' || abs(Round(CAST(((abs(CAST(" + source_col + "  AS DOUBLE PRECISION))-abs(CAST(" + target_col + "   AS DOUBLE PRECISION)))/abs(CAST(" + source_col + "  AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) " +
                        "||chr(10)||'Allowed Variance:' ||" + sourceMappingColumn.Var_Percentage + "  else 'NA'  END END  as " + targetMappingCollection.ElementAt(i).Column_Name + "";

                        // Same formula with the test reversed to >, so the difference report shows
                        // text exactly where the matched report shows 'NA'. With an allowed value
                        // of 5, A = 200 and B = 180 show the detail, while B = 190 gives 'NA'.
                        Mismatched_Join_columns_or_normal_columns = " CASE WHEN (abs(CAST(" + source_col + " AS DOUBLE PRECISION))!= 0  and abs(CAST(" + source_col + " AS DOUBLE PRECISION)) is not null " +
                        " and abs(CAST(" + target_col + " AS DOUBLE PRECISION))!=0 and abs(CAST(" + target_col + " AS DOUBLE PRECISION)) is not null) " +
                        " then CASE WHEN abs(Round(CAST(((abs(CAST(" + source_col + " AS DOUBLE PRECISION))-abs(CAST(" + target_col + " AS DOUBLE PRECISION)))/abs(CAST(" + source_col + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >" + sourceMappingColumn.Var_Percentage +
                        " THEN 'Benchmark: ' ||" + source_col + "||chr(10)||'Result: ' ||" + target_col + "||chr(10)||'Variance: ' ||abs(Round(CAST(((abs(CAST(" + source_col + "  AS DOUBLE PRECISION))" +
                        "-abs(CAST( " + target_col + "   AS DOUBLE PRECISION)))/abs(CAST(" + source_col + "  AS DOUBLE PRECISION)))*100  AS NUMERIC),2))||chr(10)||'Allowed Variance:' || " + sourceMappingColumn.Var_Percentage + "   else 'NA'  END END" +
                        "  as " + targetMappingCollection.ElementAt(i).Column_Name + "";

                    }

                    // Report expressions are added only for non-excluded columns, which keeps them
                    // aligned with the select lists that received commas above.
                    if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id") || source_col.ToLower().Contains("tp_run_id")))
                    {
                        Difference_View_Columns_Report.Append(Mismatched_Join_columns_or_normal_columns);
                        Matched_Join_Columns_Report.Append(variance_columns);
                    }

                    // Each exact-match column adds its own md5 of the coalesced value. Because
                    // every inner hash has a fixed length, the values 'ab','c' and 'a','bc' yield
                    // different outer hashes, which plain concatenation would not.
                    if (sourceMappingColumn.Var_Percentage == 0)
                    {
                        if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id")
                        || source_col.ToLower().Contains("tp_run_id")))
                        {
                            Source_Md5.Append("md5(COALESCE(" + source_col + ",''))");
                            Target_Md5.Append("md5(COALESCE(" + target_col + ",''))");
                        }
                    }
                    // Join columns feed the join condition and the join column lists. Non-join
                    // columns that have a tolerance feed the two 'NA' filters instead.
                    if (sourceMappingColumn.Is_Join)
                    {
                        if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id")
                        || source_col.ToLower().Contains("tp_run_id")))
                        {
                            // Coalescing both sides to ' ' lets rows whose join values are both
                            // NULL pair up, which a plain = would not do.
                            if (!string.IsNullOrEmpty(where.ToString()))
                            {
                                where.Append(" and ");
                            }
                            where.Append(" COALESCE(" + source_col + ",' ') =  COALESCE(" + target_col + ",' ')");
                        }

                        // Join column lists are kept comma-separated, both with and without
                        // aliases; unlike the lists above, they also take excluded names.
                        if (string.IsNullOrEmpty(source_view_join_store.ToString()))
                        {
                            source_view_join_store.Append(source_col + " as " + sourceMappingCollection.ElementAt(i).Column_Name);
                            source_col_name.Append(source_col);
                        }
                        else
                        {
                            source_view_join_store.Append("," + source_col + " as " + sourceMappingCollection.ElementAt(i).Column_Name);
                            source_col_name.Append("," + source_col);
                        }
                        if (string.IsNullOrEmpty(target_view_join_store.ToString()))
                        {
                            target_view_join_store.Append(target_col + " as " + targetMappingCollection.ElementAt(i).Column_Name);
                            target_col_name.Append(target_col);
                        }
                        else
                        {
                            target_view_join_store.Append("," + target_col + " as " + targetMappingCollection.ElementAt(i).Column_Name);
                            target_col_name.Append("," + target_col);
                        }
                    }
                    else if (sourceMappingColumn.Var_Percentage != 0)
                    {
                        // A tolerance column that is not a join column adds "col != 'NA'" to both
                        // filters. The matched filter needs every such column within tolerance,
                        // while the difference filter needs only one column out of tolerance. NULL
                        // cells fail both tests, so rows with a zero or null value in a tolerance
                        // column drop out of both reports.
                        if (!string.IsNullOrEmpty(Difference_View_Where_Append.ToString()))
                        {
                            Difference_View_Where_Append.Append(" and ");
                        }
                        Difference_View_Where_Append.Append(" " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ");
                        if (!string.IsNullOrEmpty(Difference_View_Where.ToString())) { Difference_View_Where += " or "; }
                        Difference_View_Where += " " + targetMappingCollection.ElementAt(i).Column_Name + " !=  'NA' ";
                    }
                }
            }
            // Closes the outer md5( only when source_col, the last column processed, is not an
            // excluded name.
            if (!(source_col.ToLower().Contains("testcase_id") || source_col.ToLower().Contains("testcase_run_id")
                        || source_col.ToLower().Contains("tp_run_id")))
            {
                Source_Md5.Append(")");
                Target_Md5.Append(")");
            }
            // Two forms of the hash test: != selects joined rows whose exact-match columns differ,
            // and = selects rows where all of them agree. A single differing trimmed text value
            // changes its inner md5 and therefore the outer one.
            Md5_Difference_Statement = new StringBuilder(Source_Md5.ToString() + " != " + Target_Md5.ToString());
            Difference_Query_diff = Source_Md5.ToString() + "= " + Target_Md5.ToString();
            // Any join column, mapped or not, switches to key-based comparison. Without keys, rows
            // can only be compared as whole tuples through set operations.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0)
            {
                // Rows only in A are source rows for which no target row satisfies the join
                // condition. The view query strings are spliced in right after each select list
                // and before the alias, and the where clause refers to both aliases A and B.
                views_query.OnlyAQuery = @"Select " + Difference_View_Columns.ToString() + " from (Select " + Source_View_QueryString.ToString() + " " +
                    "" + source_View_Query + " A where not exists (Select 1 from (Select " + Source_View_QueryString.ToString() + " " + Target_View_Query + " " +
                    "B where " + where.ToString() + ")";
                // Mirror image for rows only in B: it selects the target-side list and checks
                // against the source view.
                views_query.OnlyBQuery = @"Select " + Target_View_QueryString + " from (Select " + Source_View_QueryString.ToString() + " " + Target_View_Query + " B " +
                            "where not exists (Select 1 from (Select " + Source_View_QueryString.ToString() + " " + source_View_Query + " A where " + where.ToString() + ")";
                // A non-empty and-filter means at least one non-join column has a tolerance, which
                // switches both reports to tolerance-based filtering.
                if (!string.IsNullOrEmpty(Difference_View_Where_Append.ToString()))
                {
                    // With tolerance columns, the difference query starts from key-matched rows
                    // whose exact-match hashes agree, so any remaining difference can only be in
                    // tolerance columns. The wrapper below keeps the rows where any such column is
                    // over its limit.
                    views_query.DifferenceQuery = @"Select " + Difference_View_Columns_Report + " from (Select " + Source_View_QueryString + "  " + source_View_Query + " A," + Target_View_Query + " B where " + where + " and " + Difference_Query_diff;

                    // The matched query likewise takes key-matched rows whose hashes agree.
                    views_query.MatchedQuery = @"Select " + Matched_Join_Columns_Report + " from " + source_View_Query + " A," + Target_View_Query + " B where " + where + " and " + Difference_Query_diff + "";

                    // Wrapping the query as subquery CD lets the filters refer to the report
                    // columns by their alias names, which a WHERE on the inner query could not do.
                    views_query.DifferenceQuery = " Select * from (" + views_query.DifferenceQuery + " ) as CD where " + Difference_View_Where;
                    // Matched rows must have every tolerance column within its limit, as the
                    // and-joined filter requires.
                    views_query.MatchedQuery = " Select * from (" + views_query.MatchedQuery + " ) as CD where " + Difference_View_Where_Append;
                }
                else
                {
                    // Without tolerance columns, a difference is simply a key-matched pair whose
                    // exact-match hashes differ.
                    views_query.DifferenceQuery = @"Select " + Difference_View_Columns_Report + " from (Select " + Source_View_QueryString + "  " + source_View_Query + " A,(Select " + Source_View_QueryString + " " + Target_View_Query + " B where " + where + " and " + Md5_Difference_Statement;
                    // Matched rows are key-matched pairs whose hashes are equal.
                    views_query.MatchedQuery = @"Select " + Matched_Join_Columns_Report + " from " + source_View_Query + " A," + Target_View_Query + " B where " + where + " and " + Difference_Query_diff + "";
                };
            }
            else
            {
                // EXCEPT and INTERSECT compare whole rows and drop duplicates, so a row repeated
                // in one view and present once in the other counts as matched.
                string except = "except";
                string intersect = "intersect";
                // These are source rows with no identical target row. Each side's select list uses
                // its own alias, and both lists hold the same number of columns in the same order,
                // as the set operation needs.
                views_query.OnlyAQuery = @"Select " + Difference_View_Columns + " from (Select " + Source_View_QueryString.ToString() + " " + source_View_Query + " A " + except + " Select " + Target_View_QueryString + " from  (Select " + Source_View_QueryString.ToString() + " " + Target_View_Query + " B";
                views_query.OnlyBQuery = @"Select " + Target_View_QueryString + " from (Select " + Source_View_QueryString.ToString() + " " + Target_View_Query + "  B " + except + " Select " + Difference_View_Columns + " from (Select " + Source_View_QueryString.ToString() + " " + source_View_Query + " A";
                // Without join keys there is no way to pair a source row with a target row, so no
                // difference report is produced.
                views_query.DifferenceQuery = "";
                views_query.MatchedQuery = @"Select " + Difference_View_Columns + " from " + source_View_Query + " A " + intersect + " Select " + Target_View_QueryString + " from " + Target_View_Query + " B";
            }
            // The returned strings are only text; nothing in this method runs them or checks that
            // they parse.
            return views_query;
        }
        #endregion
        #region RunAction

        #endregion
        #endregion Public Methods


        #region RunCatalog_URL

        #endregion RunCatalog_URL
    }
}
