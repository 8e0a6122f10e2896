/*
 * Builds the SQL text that compares a source table, aliased A, with a target table, aliased B,
 * with one method for SQL Server and one for Oracle. Both methods walk the source mapping list by
 * index and pair each entry with the target entry at the same index. As they go they grow a set of
 * StringBuilders with trimmed column expressions, join tests, checksum or hash terms and variance
 * tests. After the loop the pieces become a Queries object with queries for rows only in A, rows
 * only in B, differing rows, matching rows and duplicate keys on each side. When a join column
 * exists and duplicateExist is false, rows are paired on the join columns; otherwise whole rows
 * are compared with set operators and the difference query is left empty.
 */
namespace Selvivik.CommonControls.Model.Report
{
    using System;
    using System.Linq;

    using System.Text;

    using System.Windows;

    using Selvivik.Entities;

    /// <summary>
    /// This is a model class for holding the data compare model details.
    /// </summary>

    public partial class ReportRunModel : SelvivikViewModelBase
    {

        #region Public Properties

        #endregion

        #region Methods

        /// <summary>
        /// This method generates the SQL Server queries.
        /// </summary>
        /// <param name="dataCompareModel">The data compare model.</param>
        /// <param name="sourceMappingCollection">The source mapping collection.</param>
        public static Queries GenerateSqlServerQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Result object. Its six query strings are assigned in both branches at the end, and
            // DifferenceQuery is set to an empty string in the set-operator branch.
            Queries queries = new Queries();

            // Select lists for the only-in-A and only-in-B queries. Both alias their columns with
            // target column names. The length of aOnlyColumn also tells every other builder
            // whether the current column is the first one included.
            StringBuilder aOnlyColumn = new StringBuilder("");
            StringBuilder bOnlyColumn = new StringBuilder("");

            // Select lists aliased with each side's own column names. The duplicate queries fall
            // back to them when no join-column list was built.
            StringBuilder sourceAliasColumn = new StringBuilder("");
            StringBuilder targetAliasColumn = new StringBuilder("");

            // Per-column select expressions for MatchedQuery and DifferenceQuery. Each column is
            // rendered as a plain value, as Benchmark/Result text or as 'NA'.
            StringBuilder matchedColumn = new StringBuilder("");
            StringBuilder differenceColumn = new StringBuilder("");
            // Filled only from join columns, and only when duplicateExist is false. They hold the
            // select lists for the duplicate queries and the A-to-B pairing condition used by
            // every join-branch query.
            StringBuilder onlyAJoinColumn = new StringBuilder("");
            StringBuilder onlyBJoinColumn = new StringBuilder("");
            StringBuilder onlyAJoinCondition = new StringBuilder("");
            // Trimmed expressions without aliases, used for GROUP BY. The plain lists cover every
            // included column; the Group lists cover only the join columns.
            StringBuilder sourceDuplicateColumn = new StringBuilder("");
            StringBuilder sourceDuplicateGroupColumn = new StringBuilder("");
            StringBuilder targetDuplicateColumn = new StringBuilder("");
            StringBuilder targetDuplicateGroupColumn = new StringBuilder("");

            // Variance tests for non-join columns that have a non-zero Var_Percentage.
            // differenceCondition ANDs the within-limit tests and feeds MatchedQuery;
            // matchedCondition ORs the beyond-limit tests and feeds DifferenceQuery.
            StringBuilder differenceCondition = new StringBuilder("");
            StringBuilder matchedCondition = new StringBuilder("");
            // Whole-row checksum comparisons, built after the loop from sourceChecksumComparison
            // and targetChecksumComparison as a "!=" test and an "=" test.
            String sourceCheckSum = "";
            String targetCheckSum = "";
            StringBuilder sourceChecksumComparison = new StringBuilder("");
            StringBuilder targetChecksumComparison = new StringBuilder("");

            // Trimmed column references, recomputed for each included column. concatCondss and
            // concatCond2 carry the same text as concatCond and concatCond1.
            string concatCond = "";
            string concatCond1 = "";
            string concatCondss = "";
            string concatCond2 = "";
            // The target entry is read with the same index i, so the two collections are paired by
            // position. The target list must have an entry at every index where a source entry is
            // mapped or is a join column.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn mc = sourceMappingCollection.ElementAt(i);
                // Columns that are neither mapped nor join columns are skipped and leave every
                // builder untouched.
                if (mc.Is_Mapped || mc.Is_Join)
                {
                    // Both sides are trimmed on the left and right before any comparison, so
                    // values that differ only in leading or trailing spaces count as equal.
                    concatCond = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    concatCond1 = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
                    concatCondss = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    concatCond2 = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    // An empty aOnlyColumn marks the first included column. Separators are added
                    // only before later columns, and the checksum expressions are opened only
                    // once.
                    if (aOnlyColumn.Length != 0)
                    {
                        aOnlyColumn.Append(",");
                        bOnlyColumn.Append(",");
                        sourceAliasColumn.Append(",");
                        targetAliasColumn.Append(",");
                        sourceDuplicateColumn.Append(",");
                        targetDuplicateColumn.Append(",");

                        differenceColumn.Append(", ");
                        matchedColumn.Append(", ");
                    }
                    else
                    {
                        // Opens each checksum with a 0 seed so that every later term can begin
                        // with " + ". The closing parenthesis is added after the loop.
                        sourceChecksumComparison.Append("CHECKSUM(0");
                        targetChecksumComparison.Append("CHECKSUM(0");
                    }


                    // The A side takes the target column name as its alias, so the only-in-A and
                    // only-in-B results share the target column headings.
                    aOnlyColumn.Append(concatCond + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    bOnlyColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");


                    sourceAliasColumn.Append(concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    targetAliasColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    sourceDuplicateColumn.Append(concatCondss);
                    targetDuplicateColumn.Append(concatCond2);
                    String colData = String.Empty;
                    String sourceColData = String.Empty;
                    // A Var_Percentage of 0 means an exact text comparison. Any other value means
                    // a numeric comparison within that percentage.
                    if (mc.Var_Percentage == 0)
                    {
                        // Shows A's trimmed value when both sides are equal as VARCHAR(MAX).
                        // Otherwise it shows "Benchmark: " with A's value and "Result: " with B's
                        // value, on separate lines joined by CR LF. This alias is written without
                        // quotes, unlike the other select lists.
                        colData = "CASE WHEN CONVERT(VARCHAR(MAX)," + concatCond + ") = CONVERT(VARCHAR(MAX)," + concatCond1 + ") THEN " + concatCond + " ELSE 'Benchmark: '  + " + concatCond + " + CHAR(13) + CHAR(10) + 'Result: '  + " + concatCond1 + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
                        // For an exact-match column the matched query only needs A's trimmed
                        // value.
                        sourceColData = concatCond + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // Variance is abs(round(((abs(A) - abs(B)) / abs(A)) * 100, 2)); for A =
                        // 200 and B = 170 it is 15.00. If either value is zero or null the column
                        // shows 'NA'. Above Var_Percentage, equal text shows A's value and unequal
                        // text shows Benchmark, Result, Variance and Allowed Variance lines. At or
                        // under the limit, the Benchmark and Result lines end with 'Data matched
                        // with variance'.
                        colData = " CASE WHEN (abs(" + concatCond + ")!=0  and abs(" + concatCond + ") is not null  and abs(" + concatCond1 + ")!=0 and abs(" + concatCond1 + ") is not null)"
                            + "   then CASE WHEN abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) > " + mc.Var_Percentage
                            + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + concatCond + ") = CONVERT(VARCHAR(MAX)," + concatCond1 + ") THEN " + concatCond
                            + " ELSE 'Benchmark: '  + " + concatCond + " + CHAR(13) + CHAR(10) + 'Result: '  + " + concatCond1
                            + "+  CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)))+  CHAR(13) + CHAR(10)  +'Allowed Variance:" + mc.Var_Percentage + "' END"
                            + " ELSE 'Benchmark: '  + " + concatCond + " + CHAR(13) + CHAR(10) + 'Result: '  + " + concatCond1 + "+ CHAR(13) + CHAR(10) + 'Data matched with variance'"
                            + "    END else 'NA'  END  as " + targetMappingCollection.ElementAt(i).Column_Name;

                        // Same shape with the test reversed to <=. For A = 200 and B = 190 the
                        // variance is 5.00, so with Var_Percentage 10 the inner test holds. The
                        // column then shows A's value, or the Benchmark, Result, Variance and
                        // Allowed Variance lines when the texts differ.
                        sourceColData = " CASE WHEN (abs(" + concatCond + ")!=0  and abs(" + concatCond + ") is not null  and abs(" + concatCond1 + ")!=0 and abs(" + concatCond1 + ") is not null)"
                            + "   then CASE WHEN abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) <=" + mc.Var_Percentage
                            + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + concatCond + ") = CONVERT(VARCHAR(MAX)," + concatCond1 + ") THEN " + concatCond
                            + " ELSE 'Benchmark: '  + " + concatCond + " + CHAR(13) + CHAR(10) + 'Result: '  + " + concatCond1
                            + "+  CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)))+ CHAR(13) + CHAR(10)  +'Allowed Variance:" + mc.Var_Percentage + "' END"
                            + " ELSE 'Benchmark: '  + " + concatCond + " + CHAR(13) + CHAR(10) + 'Result: '  + " + concatCond1 + "+ CHAR(13) + CHAR(10) + 'Data matched with variance'"
                            + "    END else 'NA'  END  as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }

                    // Each column's expression lands at the same position as in the other select
                    // lists.
                    differenceColumn.Append(colData);
                    matchedColumn.Append(sourceColData);

                    // Only exact-match columns enter the checksum. Variance columns are judged by
                    // the variance conditions instead, so small numeric differences there do not
                    // change the checksum.
                    if (mc.Var_Percentage == 0)
                    {
                        // Each term is cast to BIGINT before the terms are added, and the outer
                        // CHECKSUM folds the sum into one value. For Name and City the result is
                        // CHECKSUM(0 + CAST(CHECKSUM(...Name...) as BIGINT) +
                        // CAST(CHECKSUM(...City...) as BIGINT)).
                        sourceChecksumComparison.Append(" + CAST(CHECKSUM(" + concatCond + ") as BIGINT)");
                        targetChecksumComparison.Append(" + CAST(CHECKSUM(" + concatCond1 + ") as BIGINT)");
                    }

                    // Join columns pair rows only when duplicateExist is false. With
                    // duplicateExist true they are handled like any other mapped column and no
                    // join condition is built.
                    if (mc.Is_Join && !duplicateExist)
                    {

                        // Join tests are ANDed, so a pair of rows needs every join column to
                        // agree.
                        if (!String.IsNullOrEmpty(onlyAJoinCondition.ToString()))
                        {
                            onlyAJoinCondition.Append(" and ");
                        }
                        // Nulls on each side become a single space before the text comparison, so
                        // a null key in A pairs with a null or blank key in B.
                        onlyAJoinCondition.Append("CONVERT(VARCHAR(MAX),ISNULL(" + concatCond + ",' ')) = CONVERT(VARCHAR(MAX),ISNULL(" + concatCond1 + ",' '))");

                        // The first join column goes in without a leading comma. The group-by list
                        // grows in step with the select list, so the duplicate queries group by
                        // exactly what they select.
                        if (String.IsNullOrEmpty(onlyAJoinColumn.ToString()))
                        {
                            onlyAJoinColumn.Append(concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceDuplicateGroupColumn.Append(concatCond);
                        }
                        else
                        {
                            onlyAJoinColumn.Append("," + concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceDuplicateGroupColumn.Append("," + concatCond);
                        }

                        // Same first-or-later handling for the B side, keeping the B lists aligned
                        // with the A lists column for column.
                        if (String.IsNullOrEmpty(onlyBJoinColumn.ToString()))
                        {
                            onlyBJoinColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetDuplicateGroupColumn.Append(concatCond1);
                        }
                        else
                        {
                            onlyBJoinColumn.Append("," + concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetDuplicateGroupColumn.Append("," + concatCond1);
                        }
                    }
                    else
                    {
                        // Join columns never reach this branch while duplicateExist is false, so
                        // their variance settings add no condition. Exact-match columns add
                        // nothing here because the checksum covers them.
                        if (mc.Var_Percentage != 0)
                        {
                            // s1 holds when both values are non-zero and non-null and the variance
                            // is at or under the limit. s2 holds when both are non-zero and
                            // non-null and the variance is above it. A zero or null on either side
                            // makes both false.
                            string s1 = "  (abs(" + concatCond + ")!=0" + " " + " and abs(" + concatCond + ") is not null" + " " + " and abs(" + concatCond1 + ")!=0" + " and abs(" + concatCond1 + ") is not null)" + "  " + " and abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) <=" + mc.Var_Percentage;
                            string s2 = " (abs(" + concatCond + ")!=0" + " " + " and abs(" + concatCond + ") is not null" + " " + " and abs(" + concatCond1 + ")!=0" + " and abs(" + concatCond1 + ") is not null)" + "  " + " and abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) > " + mc.Var_Percentage;


                            // Within-limit tests are ANDed, so the matched query needs every
                            // variance column to be in range.
                            if (!String.IsNullOrEmpty(differenceCondition.ToString()))
                            {
                                differenceCondition.Append(" and ");
                            }
                            differenceCondition.Append(" " + s1 + "  ");
                            // Beyond-limit tests are ORed, so the difference query picks up a row
                            // when any variance column is out of range.
                            if (!String.IsNullOrEmpty(matchedCondition.ToString()))
                            {
                                matchedCondition.Append(" or ");
                            }
                            matchedCondition.Append(" " + s2 + " ");
                        }
                    }
                }
            }
            // Closes the checksums opened on the first column. If no column was included, each
            // checksum is just ")".
            sourceChecksumComparison.Append(")");
            targetChecksumComparison.Append(")");
            // sourceCheckSum is true for rows whose exact-match columns differ; targetCheckSum is
            // true for rows where they agree.
            sourceCheckSum = sourceChecksumComparison.ToString() + "!= " + targetChecksumComparison.ToString();
            targetCheckSum = sourceChecksumComparison.ToString() + "= " + targetChecksumComparison.ToString();
            // Counts join flags over the whole source list, not only mapped entries. Join entries
            // are always included in the loop, so when duplicateExist is false this agrees with
            // whether a join condition was built.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                // Rows of A with no B row matching on every join column. The subquery is
                // correlated through the A and B aliases named in onlyAJoinCondition.
                queries.OnlyAQuery = "Select " + aOnlyColumn.ToString() + " from " + dataCompareModel.Source_Table_Name + " A where not exists" + " (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + ")";
                // The same condition text serves the reverse direction because it names both
                // aliases.
                queries.OnlyBQuery = "Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B where not exists" + " (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + onlyAJoinCondition + ")";
                // Non-empty only when some non-join column carries a variance limit.
                if (!String.IsNullOrEmpty(differenceCondition.ToString()))
                {
                    // Pairs rows on the join columns with a comma join. A pair is kept when any
                    // variance column is out of range or the exact-match checksum differs.
                    queries.DifferenceQuery = "Select " + differenceColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and (" + matchedCondition + " or " + sourceCheckSum + ")";
                    // A pair is kept only when every variance column is within range and the
                    // checksum agrees. A zero or null in a variance column drops the pair from
                    // MatchedQuery, and it appears in DifferenceQuery only if the checksum
                    // differs.
                    queries.MatchedQuery = "Select " + matchedColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and (" + differenceCondition + " and " + targetCheckSum + ")";
                }
                else
                {
                    // With no variance tests, the checksum alone splits paired rows into differing
                    // and matching.
                    queries.DifferenceQuery = "Select " + differenceColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and " + sourceCheckSum;
                    queries.MatchedQuery = " Select " + matchedColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and " + targetCheckSum;
                }

                // Reports source key values that occur more than once, with a cnt column. In this
                // branch the join-column lists are always filled, so grouping is on the join
                // columns only.
                queries.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(onlyAJoinColumn.ToString()) ? sourceAliasColumn : onlyAJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(sourceDuplicateGroupColumn.ToString()) ? sourceDuplicateColumn : sourceDuplicateGroupColumn) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(onlyBJoinColumn.ToString()) ? targetAliasColumn : onlyBJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(targetDuplicateGroupColumn.ToString()) ? targetDuplicateColumn : targetDuplicateGroupColumn) + " HAVING count(*)>1";

            }
            else
            {
                // Without a usable join, rows are compared whole with SQL Server's set operators,
                // which also drop repeated rows from their results.
                string onlyKeyword = "except";
                string matchedKeyword = "intersect";
                // A row counts as only-in-A unless B has a row with the same trimmed values in
                // every included column.
                queries.OnlyAQuery = "Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A " + onlyKeyword + " Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B " + onlyKeyword + " Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A";

                // A whole-row comparison cannot say which column differs, so no difference query
                // is produced.
                queries.DifferenceQuery = "";
                // INTERSECT keeps rows present on both sides. The variance settings play no part
                // here, because these select lists carry plain trimmed values.
                queries.MatchedQuery = "Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A " + matchedKeyword + " Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B";

                // In this branch the join-column lists are always empty, so the duplicate queries
                // group on every included column and find whole rows repeated within a table.
                queries.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(onlyAJoinColumn.ToString()) ? sourceAliasColumn : onlyAJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(sourceDuplicateGroupColumn.ToString()) ? sourceDuplicateColumn : sourceDuplicateGroupColumn) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(onlyBJoinColumn.ToString()) ? targetAliasColumn : onlyBJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(targetDuplicateGroupColumn.ToString()) ? targetDuplicateColumn : targetDuplicateGroupColumn) + " HAVING count(*)>1";
            }
            // The queries are returned as text; nothing here runs them.
            return queries;
        }

        /// <summary>
        /// This method generates the Oracle queries.
        /// </summary>
        /// <param name="dataCompareModel">The data compare model.</param>
        /// <param name="sourceMappingCollection">The source mapping collection.</param>
        public static Queries GenerateOracleQueries(ReportRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Mirrors GenerateSqlServerQueries step by step. Only the SQL dialect differs: TRIM,
            // ORA_HASH, DECODE, NVL, || concatenation and MINUS.
            Queries queries = new Queries();

            StringBuilder aOnlyColumn = new StringBuilder("");
            StringBuilder bOnlyColumn = new StringBuilder("");

            StringBuilder sourceAliasColumn = new StringBuilder("");
            StringBuilder targetAliasColumn = new StringBuilder("");

            StringBuilder matchedColumn = new StringBuilder("");
            StringBuilder differenceColumn = new StringBuilder("");
            StringBuilder onlyAJoinColumn = new StringBuilder("");
            StringBuilder onlyBJoinColumn = new StringBuilder("");
            StringBuilder onlyAJoinCondition = new StringBuilder("");
            StringBuilder sourceDuplicateColumn = new StringBuilder("");
            StringBuilder sourceDuplicateGroupColumn = new StringBuilder("");
            StringBuilder targetDuplicateColumn = new StringBuilder("");
            StringBuilder targetDuplicateGroupColumn = new StringBuilder("");

            StringBuilder differenceCondition = new StringBuilder("");
            StringBuilder matchedCondition = new StringBuilder("");
            String sourceCheckSum = "";
            String targetCheckSum = "";
            StringBuilder sourceChecksumComparison = new StringBuilder("");
            StringBuilder targetChecksumComparison = new StringBuilder("");
            string concatCond = "";
            string concatCond1 = "";
            string concatCondss = "";
            string concatCond2 = "";
            // Same positional pairing as the SQL Server method: the target list must have an entry
            // at every index where a source entry is mapped or is a join column.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn mc = sourceMappingCollection.ElementAt(i);
                if (mc.Is_Mapped || mc.Is_Join)
                {
                    // Oracle's TRIM removes leading and trailing spaces in one call.
                    concatCond = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    concatCond1 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    concatCondss = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    concatCond2 = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    if (aOnlyColumn.Length != 0)
                    {
                        aOnlyColumn.Append(",");
                        bOnlyColumn.Append(",");
                        sourceAliasColumn.Append(",");
                        targetAliasColumn.Append(",");
                        sourceDuplicateColumn.Append(",");
                        targetDuplicateColumn.Append(",");

                        differenceColumn.Append(", ");
                        matchedColumn.Append(", ");
                    }
                    else
                    {
                        // Opens the hash with the text '0'. Each exact-match column then appends
                        // ||ORA_HASH(column), so the outer ORA_HASH hashes the concatenated
                        // per-column hashes.
                        sourceChecksumComparison.Append("ORA_HASH('0'");
                        targetChecksumComparison.Append("ORA_HASH('0'");
                    }


                    aOnlyColumn.Append(concatCond + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    bOnlyColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");


                    sourceAliasColumn.Append(concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    targetAliasColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    sourceDuplicateColumn.Append(concatCondss);
                    targetDuplicateColumn.Append(concatCond2);

                    String colData = String.Empty;
                    String sourceColData = String.Empty;
                    if (mc.Var_Percentage == 0)
                    {
                        // DECODE returns A's value when A equals B, treating two nulls as equal.
                        // Otherwise it returns the Benchmark and Result text separated by a line
                        // feed, chr(10).
                        colData = "Decode(" + concatCond + "," + concatCond1 + "," + concatCond + ",'Benchmark: ' ||" + concatCond + "||chr(10)||'Result: ' ||" + concatCond1 + ") as " + targetMappingCollection.ElementAt(i).Column_Name;
                        sourceColData = concatCond + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // Matched column for a variance column. At or under the limit it shows
                        // Benchmark, Result, Variance and Allowed Variance lines; above it, 'NA'.
                        // The 'NA' sits in the inner CASE, so when either value is zero or null
                        // the outer CASE has no ELSE and yields null.
                        sourceColData = " CASE WHEN (abs(" + concatCond + ")!=0 "
                           + " and abs(" + concatCond + ") is not null "
                        + " and abs(" + concatCond1 + ")!=0"
                           + " and abs(" + concatCond1 + ") is not null)"
                            + "  then CASE WHEN abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) <=" + mc.Var_Percentage
                               + " THEN 'Benchmark: ' ||" + concatCond + "||chr(10)||'Result: ' ||" + concatCond1
                              + "||chr(10)||'Variance:' || abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2))||"
                                + "chr(10)||'Allowed Variance:' || " + mc.Var_Percentage
                               + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name + "";

                        // Difference column with the test reversed: above the limit it shows the
                        // four lines, and at or under it 'NA'. A zero or null value again yields
                        // null. Unlike the SQL Server form, equal values still show the text
                        // lines.
                        colData = " CASE WHEN (abs(" + concatCond + ")!= 0 "
                           + " and abs(" + concatCond + ") is not null "
                        + " and abs(" + concatCond1 + ")!=0"
                           + " and abs(" + concatCond1 + ") is not null)"
                            + "  then CASE WHEN abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) >" + mc.Var_Percentage
                               + " THEN 'Benchmark: ' ||" + concatCond + "||chr(10)||'Result: ' ||" + concatCond1
                              + "||chr(10)||'Variance: ' ||abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) ||chr(10)||'Allowed Variance:' ||" + mc.Var_Percentage
                               + "   else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name + "";

                    }

                    differenceColumn.Append(colData);
                    matchedColumn.Append(sourceColData);

                    if (mc.Var_Percentage == 0)
                    {
                        // Each column's hash is appended as text. For two columns the result reads
                        // ORA_HASH('0'||ORA_HASH(a)||ORA_HASH(b)).
                        sourceChecksumComparison.Append("||ORA_HASH(" + concatCond + ")");
                        targetChecksumComparison.Append("||ORA_HASH(" + concatCond1 + ")");
                    }

                    if (mc.Is_Join && !duplicateExist)
                    {

                        if (!String.IsNullOrEmpty(onlyAJoinCondition.ToString()))
                        {
                            onlyAJoinCondition.Append(" and ");
                        }

                        // NVL turns null into a single space, so null keys on both sides pair up.
                        onlyAJoinCondition.Append(" NVL(" + concatCond + ",' ') =  NVL(" + concatCond1 + ",' ')");

                        if (String.IsNullOrEmpty(onlyAJoinColumn.ToString()))
                        {
                            onlyAJoinColumn.Append(concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceDuplicateGroupColumn.Append(concatCond);
                        }
                        else
                        {
                            onlyAJoinColumn.Append("," + concatCond + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceDuplicateGroupColumn.Append("," + concatCond);
                        }

                        if (String.IsNullOrEmpty(onlyBJoinColumn.ToString()))
                        {
                            onlyBJoinColumn.Append(concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetDuplicateGroupColumn.Append(concatCond1);
                        }
                        else
                        {
                            onlyBJoinColumn.Append("," + concatCond1 + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetDuplicateGroupColumn.Append("," + concatCond1);
                        }
                    }
                    else
                    {
                        if (mc.Var_Percentage != 0)
                        {
                            // Same within-limit and beyond-limit tests as the SQL Server method,
                            // in Oracle syntax. For A = 200, B = 170 and a limit of 10 the
                            // variance is 15, so s2 holds and s1 does not.
                            String s1 = " (abs(" + concatCond + ")!=0" + " " + " and abs(" + concatCond + ") is not null" + " " + " and abs(" + concatCond1 + ")!=0" + " and abs(" + concatCond1 + ") is not null)" + " and abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) <=" + mc.Var_Percentage;
                            String s2 = "  (abs(" + concatCond + ")!= 0" + " " + " and abs(" + concatCond + ") is not null" + " " + " and abs(" + concatCond1 + ")!=0" + " and abs(" + concatCond1 + ") is not null)" + " " + " and abs(Round(((abs(" + concatCond + ")-abs(" + concatCond1 + "))/abs(" + concatCond + "))*100,2)) >" + mc.Var_Percentage;
                            if (!String.IsNullOrEmpty(differenceCondition.ToString()))
                            {
                                differenceCondition.Append(" and ");
                            }
                            differenceCondition.Append(" " + s1 + "  ");
                            if (!String.IsNullOrEmpty(matchedCondition.ToString()))
                            {
                                matchedCondition.Append(" or ");
                            }
                            matchedCondition.Append(" " + s2 + " ");
                        }
                    }
                }
            }
            // Closes the hash expressions; with no included column each is just ")".
            sourceChecksumComparison.Append(")");
            targetChecksumComparison.Append(")");
            sourceCheckSum = sourceChecksumComparison.ToString() + "!= " + targetChecksumComparison.ToString();
            targetCheckSum = sourceChecksumComparison.ToString() + "= " + targetChecksumComparison.ToString();
            // Same branch choice as the SQL Server method: join pairing only when a join column
            // exists and duplicateExist is false.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                queries.OnlyAQuery = "Select " + aOnlyColumn.ToString() + " from " + dataCompareModel.Source_Table_Name + " A where not exists" + " (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + ")";
                queries.OnlyBQuery = "Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B where not exists" + " (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + onlyAJoinCondition + ")";
                if (!String.IsNullOrEmpty(differenceCondition.ToString()))
                {
                    // The difference and matched queries are built exactly as in the SQL Server
                    // method, over the Oracle expressions.
                    queries.DifferenceQuery = "Select " + differenceColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and (" + matchedCondition + " or " + sourceCheckSum + ")";
                    queries.MatchedQuery = "Select " + matchedColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and (" + differenceCondition + " and " + targetCheckSum + ")";
                }
                else
                {
                    queries.DifferenceQuery = "Select " + differenceColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and " + sourceCheckSum;
                    queries.MatchedQuery = "Select " + matchedColumn + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + onlyAJoinCondition + " and " + targetCheckSum;
                }

                // Groups on the join columns, which are always filled in this branch.
                queries.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(onlyAJoinColumn.ToString()) ? sourceAliasColumn : onlyAJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(sourceDuplicateGroupColumn.ToString()) ? sourceDuplicateColumn : sourceDuplicateGroupColumn) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(onlyBJoinColumn.ToString()) ? targetAliasColumn : onlyBJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(targetDuplicateGroupColumn.ToString()) ? targetDuplicateColumn : targetDuplicateGroupColumn) + " HAVING count(*)>1";

            }
            else
            {
                // Oracle spells the set difference MINUS; INTERSECT is shared with SQL Server.
                string onlyKeyword = "minus";
                string matchedKeyword = "intersect";
                queries.OnlyAQuery = "Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A " + onlyKeyword + " Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B " + onlyKeyword + " Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A";

                // As in the SQL Server method, the whole-row branch yields no difference query.
                queries.DifferenceQuery = "";
                queries.MatchedQuery = "Select " + aOnlyColumn + " from " + dataCompareModel.Source_Table_Name + " A " + matchedKeyword + " Select " + bOnlyColumn + " from " + dataCompareModel.Target_Table_Name + " B";

                // The join-column lists are empty here, so duplicates are found over whole rows of
                // included columns.
                queries.DuplicateQuerySource = "Select " + (String.IsNullOrEmpty(onlyAJoinColumn.ToString()) ? sourceAliasColumn : onlyAJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (String.IsNullOrEmpty(sourceDuplicateGroupColumn.ToString()) ? sourceDuplicateColumn : sourceDuplicateGroupColumn) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (String.IsNullOrEmpty(onlyBJoinColumn.ToString()) ? targetAliasColumn : onlyBJoinColumn) + ", COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (String.IsNullOrEmpty(targetDuplicateGroupColumn.ToString()) ? targetDuplicateColumn : targetDuplicateGroupColumn) + " HAVING count(*)>1";
            }

            // The queries are returned as text for the caller to run.
            return queries;
        }

        #endregion

    }
}
