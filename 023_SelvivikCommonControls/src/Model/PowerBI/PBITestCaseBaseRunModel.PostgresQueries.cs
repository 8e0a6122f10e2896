/*
 * Builds PostgreSQL query text that compares a source table (alias A) with a target table (alias
 * B), column by column, from two mapping collections paired by index. Each method walks the mapped
 * columns once and appends to several StringBuilders in step: aliased select lists, per-column
 * CASE expressions that show 'Benchmark'/'Result' text or a percentage variance, and an md5
 * fingerprint of the row that decides whether an A/B pair counts as matched or different. The
 * pieces are put together into a Queries object, whose strings are returned and not run here.
 * GeneratePostgresQueries_Single_Column_Row pairs every row of A with every row of B and fills
 * only the difference and matched queries. GeneratePostgresQueries pairs rows on key columns when
 * any exist and duplicateExist is false, and otherwise falls back to EXCEPT and INTERSECT.
 */
using Selvivik.Entities;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {

        /// <summary>
        /// Table reference for the A side, placed as is after FROM, so it must already be valid
        /// PostgreSQL (schema-qualified or quoted as needed). Both methods read it from their
        /// dataCompareModel argument rather than from this instance.
        /// </summary>
        public string Source_Table_Name { get; set; }

        /// <summary>
        /// Table reference for the B side, placed as is after FROM in every generated query. It has
        /// the same rules as Source_Table_Name and is read from the dataCompareModel argument.
        /// </summary>
        public string Target_Table_Name { get; set; }

        /// <summary>
        /// Builds DifferenceQuery and MatchedQuery with no join condition, so every row of A is
        /// paired with every row of B and the md5 row fingerprint alone decides which pairs match.
        /// Unlike GeneratePostgresQueries, this method puts variance columns into the fingerprint
        /// too, so any change in them also changes the fingerprint.
        /// </summary>
        public Queries GeneratePostgresQueries_Single_Column_Row(
            PBITestCaseBaseRunModel dataCompareModel,
            MappingColumnCollection sourceMappingCollection,
            MappingColumnCollection targetMappingCollection,
            bool duplicateExist
        )
        {
            // Only DifferenceQuery and MatchedQuery are assigned below; the other Queries members
            // keep whatever the Queries constructor gives them.
            Queries query = new Queries();

            StringBuilder sourceQuery = new StringBuilder("");
            StringBuilder targetQuery = new StringBuilder("");

            StringBuilder sourceQueryOnly = new StringBuilder("");
            StringBuilder targetQueryOnly = new StringBuilder("");

            StringBuilder sourceJoinDupSelectQuery = new StringBuilder("");
            StringBuilder targetJoinDupSelectQuery = new StringBuilder("");

            StringBuilder sourceJoinSelectQuery = new StringBuilder("");
            StringBuilder targetJoinSelectQuery = new StringBuilder("");

            StringBuilder sourceDupSelectQuery = new StringBuilder("");
            StringBuilder sourceJoinColumns = new StringBuilder("");

            StringBuilder targetDupSelectQuery = new StringBuilder("");
            StringBuilder targetJoinColums = new StringBuilder("");

            StringBuilder joinStringAlone = new StringBuilder("");

            StringBuilder percentageVarience = new StringBuilder("");
            StringBuilder excludingPercentageVarience = new StringBuilder("");

            string diffQuery = "";
            string matchQuery = "";

            // Per-column select lists for the two returned queries. diffBuilder gets the CASE
            // expressions that label differing values, and matchBuilder gets the source value or
            // the within-variance text.
            StringBuilder matchBuilder = new StringBuilder("");
            StringBuilder diffBuilder = new StringBuilder("");

            // Per-column SQL expressions, overwritten for each mapped column: the A or B column,
            // wrapped in TRIM unless its type is DOUBLE, NUMBER, OBJECT or DATETIME. The Alias
            // variants hold the same text as the plain ones.
            string tempSourceTrimQuery = "";
            string tempTargetTrimQuery = "";
            string tempSourceTrimAliasQuery = "";
            string tempTargetTrimAliasQuery = "";
            // The target collection is read with the same index as the source, so both must list
            // paired columns in the same order, and the target needs at least as many entries as
            // the source or ElementAt throws. Only the source column's Is_Mapped, Is_Join and
            // Var_Percentage are consulted.
            for (int colIn = 0; colIn < sourceMappingCollection.Count; colIn++)
            {
                MappingColumn mc = sourceMappingCollection.ElementAt(colIn);
                // A column that is neither mapped nor a key is skipped entirely and adds nothing
                // to any builder.
                if (mc.Is_Mapped || mc.Is_Join)
                {
                    // The source DataType decides trimming. For example, a text value 'abc  '
                    // compares as 'abc', while DOUBLE, NUMBER, OBJECT and DATETIME columns are
                    // used as stored.
                    if (
                        sourceMappingCollection.ElementAt(colIn).DataType != "DOUBLE"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "NUMBER"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "OBJECT"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "DATETIME"
                    )
                    {
                        tempSourceTrimQuery =
                            "TRIM(A.\""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                        tempSourceTrimAliasQuery =
                            "TRIM(A.\""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                    }
                    else
                    {
                        tempSourceTrimQuery =
                            "A.\"" + sourceMappingCollection.ElementAt(colIn).Column_Name + "\"";
                        tempSourceTrimAliasQuery =
                            "A.\"" + sourceMappingCollection.ElementAt(colIn).Column_Name + "\"";
                    }
                    // The target side checks its own DataType, so a pair can be trimmed on one
                    // side and not on the other.
                    if (
                        targetMappingCollection.ElementAt(colIn).DataType != "DOUBLE"
                        && targetMappingCollection.ElementAt(colIn).DataType != "NUMBER"
                        && targetMappingCollection.ElementAt(colIn).DataType != "OBJECT"
                        && targetMappingCollection.ElementAt(colIn).DataType != "DATETIME"
                    )
                    {
                        tempTargetTrimQuery =
                            "TRIM(B.\""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                        tempTargetTrimAliasQuery =
                            "TRIM(B.\""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                    }
                    else
                    {
                        tempTargetTrimAliasQuery =
                            "B.\"" + targetMappingCollection.ElementAt(colIn).Column_Name + "\"";
                        tempTargetTrimQuery =
                            "B.\"" + targetMappingCollection.ElementAt(colIn).Column_Name + "\"";
                    }

                    // Column 0 opens the fingerprint with "md5(". Every later mapped column adds
                    // list separators, and it adds "||" here only when it has no allowed variance;
                    // a variance column adds it together with its md5 part below.
                    if (colIn != 0)
                    {
                        sourceQuery.Append(",");
                        targetQuery.Append(",");
                        sourceQueryOnly.Append(",");
                        targetQueryOnly.Append(",");
                        sourceJoinColumns.Append(",");
                        targetJoinColums.Append(",");
                        diffBuilder.Append(", ");
                        matchBuilder.Append(", ");
                        if (mc.Var_Percentage == 0)
                        {
                            sourceJoinSelectQuery.Append("||");
                            targetJoinSelectQuery.Append("||");
                        }
                    }
                    else
                    {
                        sourceJoinSelectQuery.Append("md5(");
                        targetJoinSelectQuery.Append("md5(");
                    }

                    sourceQuery.Append(
                        tempSourceTrimQuery
                            + " as \""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    targetQuery.Append(
                        tempTargetTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    sourceQueryOnly.Append(
                        tempSourceTrimQuery
                            + " as \""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    targetQueryOnly.Append(
                        tempTargetTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    sourceJoinColumns.Append(tempSourceTrimAliasQuery);
                    targetJoinColums.Append(tempTargetTrimAliasQuery);

                    string diffSelectQuery = string.Empty;
                    string matchSelectQuery = string.Empty;

                    // A Var_Percentage of zero means an exact comparison; any other value switches
                    // both select expressions to the numeric variance check.
                    if (mc.Var_Percentage == 0)
                    {
                        // Compares the two sides as text. Equal values show the source value, and
                        // unequal ones show 'Benchmark: <source>' and 'Result: <target>' on two
                        // lines, since chr(10) is a newline. If either side is NULL, the test is
                        // not true and the || chain yields NULL, so the column comes out NULL. The
                        // alias is unquoted, so PostgreSQL folds it to lower case, just as it
                        // folds the unquoted name in the outer filter of DifferenceQuery.
                        diffSelectQuery =
                            " CASE WHEN CAST("
                            + tempSourceTrimQuery
                            + " AS TEXT) = CAST("
                            + tempTargetTrimQuery
                            + "  AS TEXT) THEN CAST("
                            + tempSourceTrimQuery
                            + " AS TEXT) ELSE 'Benchmark: '  || "
                            + tempSourceTrimQuery
                            + " || chr(10) || 'Result: '  || "
                            + tempTargetTrimQuery
                            + " END as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                        // Matched pairs show the source expression under the target column name,
                        // quoted so that its case is kept.
                        matchSelectQuery =
                            tempSourceTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\"";
                    }
                    else
                    {
                        // The outer CASE runs only when both values are non-zero and non-NULL;
                        // otherwise it has no ELSE and yields NULL. The variance is
                        // abs(round((|source| - |target|) / |source| * 100, 2)), so signs are
                        // ignored. Example: source 200 and target 190 give (200 - 190) / 200 * 100
                        // = 5.00. With Var_Percentage 5 that is <= 5, so the column shows
                        // Benchmark, Result, Variance:5.00 and Allowed Variance:5; with
                        // Var_Percentage 4 it shows 'NA'.
                        matchSelectQuery =
                            " CASE WHEN (abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))!=0  and abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION)) is not null  and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION))!=0 and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)) is not null)  then CASE WHEN abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + "  AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <="
                            + mc.Var_Percentage
                            + " THEN 'Benchmark: ' ||"
                            + tempSourceTrimQuery
                            + "||chr(10)||'Result: ' ||"
                            + tempTargetTrimQuery
                            + "||chr(10)||'Variance:' || abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + "   AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) ||chr(10)||'Allowed Variance:' ||"
                            + mc.Var_Percentage
                            + "  else 'NA'  END END  as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                        // This mirrors the match expression with > in place of <=. The 200 against
                        // 190 example yields 'NA' when 5 is allowed and the labelled text when 4
                        // is allowed, and zero or NULL on either side again gives NULL.
                        // Var_Percentage is concatenated as C# text, so its string form must read
                        // as a valid SQL number.
                        diffSelectQuery =
                            " CASE WHEN (abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))!= 0  and abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION)) is not null  and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION))!=0 and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)) is not null)  then CASE WHEN abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >"
                            + mc.Var_Percentage
                            + " THEN 'Benchmark: ' ||"
                            + tempSourceTrimQuery
                            + "||chr(10)||'Result: ' ||"
                            + tempTargetTrimQuery
                            + "||chr(10)||'Variance: ' ||abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION))-abs(CAST( "
                            + tempTargetTrimQuery
                            + "   AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION)))*100  AS NUMERIC),2))||chr(10)||'Allowed Variance:' || "
                            + mc.Var_Percentage
                            + "   else 'NA'  END END  as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                    }

                    // Both select lists gain exactly one item per mapped column, so they stay
                    // aligned with the commas added above.
                    diffBuilder.Append(diffSelectQuery);
                    matchBuilder.Append(matchSelectQuery);

                    // Every mapped column, exact or variance, adds md5 of its expression, with '-'
                    // for NULL. A variance column after column 0 brings its own '||' here because
                    // the separator block above leaves it out. Each part is either 32 hex
                    // characters or '-', so adjacent values cannot blur together. Example with a
                    // text Name at 0 and a NUMBER Amt at 1, once closed below:
                    // md5(COALESCE(md5(TRIM(A."Name")), '-')||COALESCE(md5(A."Amt"), '-')).
                    sourceJoinSelectQuery.Append(
                        (colIn != 0 && mc.Var_Percentage != 0 ? "||" : "") + "COALESCE(md5(" + tempSourceTrimQuery + "), '-')"
                    );
                    targetJoinSelectQuery.Append(
                        (colIn != 0 && mc.Var_Percentage != 0 ? "||" : "") + "COALESCE(md5(" + tempTargetTrimQuery + "), '-')"
                    );

                    if (mc.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinStringAlone.ToString()))
                        {
                            joinStringAlone.Append(" and ");
                        }
                        joinStringAlone.Append(
                            " COALESCE("
                                + tempSourceTrimQuery
                                + ",' ') =  COALESCE("
                                + tempTargetTrimQuery
                                + ",' ')"
                        );

                        if (string.IsNullOrEmpty(sourceDupSelectQuery.ToString()))
                        {
                            sourceDupSelectQuery.Append(
                                tempSourceTrimQuery
                                    + " as \""
                                    + sourceMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            sourceJoinDupSelectQuery.Append(tempSourceTrimQuery);
                        }
                        else
                        {
                            sourceDupSelectQuery.Append(
                                ","
                                    + tempSourceTrimQuery
                                    + " as \""
                                    + sourceMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            sourceJoinDupSelectQuery.Append("," + tempSourceTrimQuery);
                        }
                        if (string.IsNullOrEmpty(targetDupSelectQuery.ToString()))
                        {
                            targetDupSelectQuery.Append(
                                tempTargetTrimQuery
                                    + " as \""
                                    + targetMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            targetJoinDupSelectQuery.Append(tempTargetTrimQuery);
                        }
                        else
                        {
                            targetDupSelectQuery.Append(
                                ","
                                    + tempTargetTrimQuery
                                    + " as \""
                                    + targetMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            targetJoinDupSelectQuery.Append("," + tempTargetTrimQuery);
                        }
                    }
                    else if (mc.Var_Percentage != 0)
                    {
                        if (!string.IsNullOrEmpty(excludingPercentageVarience.ToString()))
                        {
                            excludingPercentageVarience.Append(" and ");
                        }
                        excludingPercentageVarience.Append(
                            " "
                                + targetMappingCollection.ElementAt(colIn).Column_Name
                                + " !=  'NA' "
                        );

                        if (!string.IsNullOrEmpty(percentageVarience.ToString()))
                        {
                            percentageVarience.Append(" or ");
                        }

                        percentageVarience.Append(
                            " "
                                + targetMappingCollection.ElementAt(colIn).Column_Name
                                + " !=  'NA' "
                        );
                    }
                }
            }
            // Closes the outer md5( that column 0 opened, on both sides.
            sourceJoinSelectQuery.Append(")");
            targetJoinSelectQuery.Append(")");

            // In PostgreSQL, md5 of NULL is NULL, so each part stands in '-' for a NULL value and
            // a row holding a NULL still gets a fingerprint.
            diffQuery = sourceJoinSelectQuery.ToString() + " != " + targetJoinSelectQuery.ToString();
            // The same two fingerprints compared with = in place of !=, selecting pairs whose
            // mapped columns all agree.
            matchQuery = sourceJoinSelectQuery.ToString() + "= " + targetJoinSelectQuery.ToString();

            // Cross join of A and B, filtered to pairs whose fingerprints differ and then to pairs
            // whose first target column is not 'NA'; only that first column is returned. An exact
            // first column drops pairs where it is NULL, since NULL != 'NA' is not true, and a
            // variance first column keeps only pairs outside the allowance. ElementAt(0) reads the
            // target's first entry, so that column must be mapped for its alias to exist in the
            // subquery.
            query.DifferenceQuery =
                "select "
                + targetMappingCollection.ElementAt(0).Column_Name
                + " from (Select "
                + diffBuilder
                + " from "
                + dataCompareModel.Source_Table_Name
                + " A,"
                + dataCompareModel.Target_Table_Name
                + " B where "
                + diffQuery
                + ") as t where "
                + targetMappingCollection.ElementAt(0).Column_Name
                + "!='NA'";
            // Cross join of A and B, kept only where the fingerprints are equal, with every mapped
            // column selected through matchBuilder. With no join condition, each A row appears
            // once for every B row with the same fingerprint, so repeated rows multiply.
            query.MatchedQuery =
                "Select "
                + matchBuilder
                + " from "
                + dataCompareModel.Source_Table_Name
                + " A,"
                + dataCompareModel.Target_Table_Name
                + " B where  "
                + matchQuery;

            return query;
        }

        /// <summary>
        /// Builds the full set of comparison queries. When the source has a join column and
        /// duplicateExist is false, A and B rows are paired on those key columns and the Only,
        /// Difference, Matched and Duplicate queries are built around that pairing. Otherwise whole
        /// rows are compared with EXCEPT and INTERSECT, and DifferenceQuery is empty. Only exact
        /// columns feed the fingerprint here; variance columns are judged by their CASE text in a
        /// wrapping filter.
        /// </summary>
        public Queries GeneratePostgresQueries(
            PBITestCaseBaseRunModel dataCompareModel,
            MappingColumnCollection sourceMappingCollection,
            MappingColumnCollection targetMappingCollection,
            bool duplicateExist
        )
        {
            // Both branches at the end assign all six Queries members.
            Queries query = new Queries();
            // Aliased select items (expr as "Column_Name"). The Only lists serve the key path's
            // NOT EXISTS queries, while sourceQuery and targetQuery hold the same text for EXCEPT,
            // INTERSECT and the duplicate fallback.
            StringBuilder sourceQueryOnly = new StringBuilder("");
            StringBuilder targetQueryOnly = new StringBuilder("");

            StringBuilder sourceQuery = new StringBuilder("");
            StringBuilder targetQuery = new StringBuilder("");

            // Per-column select lists for the key-joined queries: sourceQueryCombine holds the
            // difference CASE expressions and sourceQueryCombineMatch the match expressions. Both
            // read from A and from B.
            StringBuilder sourceQueryCombine = new StringBuilder("");
            StringBuilder sourceQueryCombineMatch = new StringBuilder("");

            StringBuilder sourceJoinSelectQuery = new StringBuilder("");
            StringBuilder targetJoinSelectQuery = new StringBuilder("");

            // Key-column select items for the duplicate queries. They stay empty unless a join
            // column is seen while duplicateExist is false.
            StringBuilder sourceDupSelectQuery = new StringBuilder("");
            StringBuilder targetDupSelectQuery = new StringBuilder("");
            // Bare expressions of every mapped column, without aliases, used for GROUP BY when the
            // key lists are empty.
            StringBuilder sourceDupGroupQuery = new StringBuilder("");
            StringBuilder targetDupGroupQuery = new StringBuilder("");

            StringBuilder sourceJoinDupSelectQuery = new StringBuilder("");
            StringBuilder targetJoinDupSelectQuery = new StringBuilder("");

            // Key-pairing condition, one COALESCE equality per join column joined by AND. It goes
            // into the NOT EXISTS subqueries and into the WHERE of the joined queries.
            StringBuilder joinString = new StringBuilder("");

            // Filters over the variance CASE columns: percentageVarience joins 'col != NA' terms
            // with OR and excludingPercentageVarience joins them with AND.
            StringBuilder percentageVarience = new StringBuilder("");
            StringBuilder excludingPercentageVarience = new StringBuilder("");

            string diffQuery = "";
            string matchQuery = "";

            string tempSourceTrimQuery = "";
            string tempTargetTrimQuery = "";
            string tempSourceTrimAliasQuery = "";
            string tempTargetTrimAliasQuery = "";
            // As in the single-row method, target entries are read with the source index, so both
            // collections must be in the same order and the target must be at least as long.
            for (int colIn = 0; colIn < sourceMappingCollection.Count; colIn++)
            {
                MappingColumn outerMap = sourceMappingCollection.ElementAt(colIn);
                // Unmapped non-key columns are skipped. The first column that passes opens every
                // builder, because the separator test below checks sourceQuery's length and not
                // the index.
                if (outerMap.Is_Mapped || outerMap.Is_Join)
                {
                    // TRIM is applied unless the source DataType is DOUBLE, NUMBER, OBJECT or
                    // DATETIME; the target side below checks its own DataType.
                    if (
                        sourceMappingCollection.ElementAt(colIn).DataType != "DOUBLE"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "NUMBER"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "OBJECT"
                        && sourceMappingCollection.ElementAt(colIn).DataType != "DATETIME"
                    )
                    {
                        tempSourceTrimQuery =
                            "TRIM(A.\""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                        tempSourceTrimAliasQuery =
                            "TRIM(A.\""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                    }
                    else
                    {
                        tempSourceTrimQuery =
                            "A.\"" + sourceMappingCollection.ElementAt(colIn).Column_Name + "\"";
                        tempSourceTrimAliasQuery =
                            "A.\"" + sourceMappingCollection.ElementAt(colIn).Column_Name + "\"";
                    }

                    if (
                        targetMappingCollection.ElementAt(colIn).DataType != "DOUBLE"
                        && targetMappingCollection.ElementAt(colIn).DataType != "NUMBER"
                        && targetMappingCollection.ElementAt(colIn).DataType != "OBJECT"
                        && targetMappingCollection.ElementAt(colIn).DataType != "DATETIME"
                    )
                    {
                        tempTargetTrimQuery =
                            "TRIM(B.\""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                        tempTargetTrimAliasQuery =
                            "TRIM(B.\""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\")";
                    }
                    else
                    {
                        tempTargetTrimAliasQuery =
                            "B.\"" + targetMappingCollection.ElementAt(colIn).Column_Name + "\"";
                        tempTargetTrimQuery =
                            "B.\"" + targetMappingCollection.ElementAt(colIn).Column_Name + "\"";
                    }

                    // "||" is added only for an exact column that follows an earlier exact one. Here the
                    // md5 part is also added only for exact columns, so variance columns stay out
                    // of the fingerprint.
                    if (sourceQuery.Length != 0)
                    {
                        sourceQueryOnly.Append(",");
                        targetQueryOnly.Append(",");
                        sourceQuery.Append(",");
                        targetQuery.Append(",");
                        sourceDupGroupQuery.Append(",");
                        targetDupGroupQuery.Append(",");
                        sourceQueryCombine.Append(", ");
                        sourceQueryCombineMatch.Append(", ");
                        // The second test keeps a '||' from directly following the opening 'md5('
                        // while every column so far has had a variance. Example with Rate
                        // (variance), then exact Name and Code: Rate opens 'md5(' and adds no
                        // part, Name adds its part with no '||', and Code adds '||' and then its
                        // part.
                        if (outerMap.Var_Percentage == 0 && sourceJoinSelectQuery.ToString() != "md5(")
                        {
                            sourceJoinSelectQuery.Append("||");
                            targetJoinSelectQuery.Append("||");
                        }
                    }
                    else
                    {
                        sourceJoinSelectQuery.Append("md5(");
                        targetJoinSelectQuery.Append("md5(");
                    }

                    // The Only lists, the plain lists and the GROUP BY lists all take this column
                    // on every mapped pass, so they stay the same length.
                    sourceQueryOnly.Append(
                        tempSourceTrimQuery
                            + " as \""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    targetQueryOnly.Append(
                        tempTargetTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    sourceQuery.Append(
                        tempSourceTrimQuery
                            + " as \""
                            + sourceMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    targetQuery.Append(
                        tempTargetTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\""
                    );
                    // GROUP BY needs the expressions without aliases, so these lists hold the bare
                    // TRIM or column text.
                    sourceDupGroupQuery.Append(tempSourceTrimAliasQuery);
                    targetDupGroupQuery.Append(tempTargetTrimAliasQuery);

                    string diffSelectQuery = string.Empty;
                    string matchSelectQuery = string.Empty;

                    // These are the same exact and variance expressions as in
                    // GeneratePostgresQueries_Single_Column_Row, including NULL when either
                    // variance value is zero or NULL.
                    if (outerMap.Var_Percentage == 0)
                    {
                        diffSelectQuery =
                            " CASE WHEN CAST("
                            + tempSourceTrimQuery
                            + " AS TEXT) = CAST("
                            + tempTargetTrimQuery
                            + "  AS TEXT) THEN CAST("
                            + tempSourceTrimQuery
                            + " AS TEXT) ELSE 'Benchmark: '  || "
                            + tempSourceTrimQuery
                            + " || chr(10) || 'Result: '  || "
                            + tempTargetTrimQuery
                            + " END as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                        matchSelectQuery =
                            tempSourceTrimQuery
                            + " as \""
                            + targetMappingCollection.ElementAt(colIn).Column_Name
                            + "\"";
                    }
                    else
                    {
                        // Within-variance text: the Benchmark, Result, Variance and Allowed
                        // Variance lines when abs(round((|s| - |t|) / |s| * 100, 2)) <=
                        // Var_Percentage, else 'NA'. For 50 against 49 the variance is 2.00, so
                        // the text is shown when 2 is allowed and 'NA' when 1 is allowed.
                        matchSelectQuery =
                            " CASE WHEN (abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))!=0  and abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION)) is not null  and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION))!=0 and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)) is not null)  then CASE WHEN abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + "  AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <="
                            + outerMap.Var_Percentage
                            + " THEN 'Benchmark: ' ||"
                            + tempSourceTrimQuery
                            + "||chr(10)||'Result: ' ||"
                            + tempTargetTrimQuery
                            + "||chr(10)||'Variance:' || abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + "   AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) ||chr(10)||'Allowed Variance:' ||"
                            + outerMap.Var_Percentage
                            + "  else 'NA'  END END  as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                        // Outside-variance text uses the opposite test: 50 against 49 shows the
                        // labels when 1 is allowed and gives 'NA' when 2 is allowed. The wrapping
                        // filters below rely on 'NA' standing for the other case.
                        diffSelectQuery =
                            " CASE WHEN (abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))!= 0  and abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION)) is not null  and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION))!=0 and abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)) is not null)  then CASE WHEN abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + " AS DOUBLE PRECISION))-abs(CAST("
                            + tempTargetTrimQuery
                            + " AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >"
                            + outerMap.Var_Percentage
                            + " THEN 'Benchmark: ' ||"
                            + tempSourceTrimQuery
                            + "||chr(10)||'Result: ' ||"
                            + tempTargetTrimQuery
                            + "||chr(10)||'Variance: ' ||abs(Round(CAST(((abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION))-abs(CAST( "
                            + tempTargetTrimQuery
                            + "   AS DOUBLE PRECISION)))/abs(CAST("
                            + tempSourceTrimQuery
                            + "  AS DOUBLE PRECISION)))*100  AS NUMERIC),2))||chr(10)||'Allowed Variance:' || "
                            + outerMap.Var_Percentage
                            + "   else 'NA'  END END  as "
                            + targetMappingCollection.ElementAt(colIn).Column_Name;
                    }

                    sourceQueryCombine.Append(diffSelectQuery);
                    sourceQueryCombineMatch.Append(matchSelectQuery);

                    if (outerMap.Var_Percentage == 0)
                    {
                        sourceJoinSelectQuery.Append(
                            "COALESCE(md5(" + tempSourceTrimQuery + "), '-')"
                        );
                        targetJoinSelectQuery.Append(
                            "COALESCE(md5(" + tempTargetTrimQuery + "), '-')"
                        );
                    }
                    // Key columns are used only when duplicateExist is false. When it is true they
                    // act as ordinary mapped columns, and the set-based branch is taken below.
                    if (outerMap.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinString.ToString()))
                        {
                            joinString.Append(" and ");
                        }
                        // COALESCE turns a NULL key into a single space on both sides, so two NULL
                        // keys pair up, which plain = would not allow.
                        joinString.Append(
                            " COALESCE("
                                + tempSourceTrimQuery
                                + ",' ') =  COALESCE("
                                + tempTargetTrimQuery
                                + ",' ')"
                        );

                        // The first key column starts each list without a comma and later ones
                        // prepend one. The JoinDup variants hold the same expressions without
                        // aliases for GROUP BY.
                        if (string.IsNullOrEmpty(sourceDupSelectQuery.ToString()))
                        {
                            sourceDupSelectQuery.Append(
                                tempSourceTrimQuery
                                    + " as \""
                                    + sourceMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            sourceJoinDupSelectQuery.Append(tempSourceTrimQuery);
                        }
                        else
                        {
                            sourceDupSelectQuery.Append(
                                ","
                                    + tempSourceTrimQuery
                                    + " as \""
                                    + sourceMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            sourceJoinDupSelectQuery.Append("," + tempSourceTrimQuery);
                        }
                        if (string.IsNullOrEmpty(targetDupSelectQuery.ToString()))
                        {
                            targetDupSelectQuery.Append(
                                tempTargetTrimQuery
                                    + " as \""
                                    + targetMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            targetJoinDupSelectQuery.Append(tempTargetTrimQuery);
                        }
                        else
                        {
                            targetDupSelectQuery.Append(
                                ","
                                    + tempTargetTrimQuery
                                    + " as \""
                                    + targetMappingCollection.ElementAt(colIn).Column_Name
                                    + "\""
                            );
                            targetJoinDupSelectQuery.Append("," + tempTargetTrimQuery);
                        }
                    }
                    else if (outerMap.Var_Percentage != 0)
                    {
                        // AND of 'col != NA' terms. The matched side keeps a pair only if every
                        // variance column is within its allowance and non-NULL, since NULL != 'NA'
                        // is not true.
                        if (!string.IsNullOrEmpty(excludingPercentageVarience.ToString()))
                        {
                            excludingPercentageVarience.Append(" and ");
                        }
                        excludingPercentageVarience.Append(
                            " "
                                + targetMappingCollection.ElementAt(colIn).Column_Name
                                + " !=  'NA' "
                        );

                        // OR of the same terms. The difference side keeps a pair if any variance
                        // column is outside its allowance.
                        if (!string.IsNullOrEmpty(percentageVarience.ToString()))
                        {
                            percentageVarience.Append(" or ");
                        }

                        percentageVarience.Append(
                            " "
                                + targetMappingCollection.ElementAt(colIn).Column_Name
                                + " !=  'NA' "
                        );
                    }
                }
            }
            // With no exact column the fingerprint is still a bare 'md5('. Adding '' makes it
            // md5('') on both sides, so every pair counts as matched and diffQuery is never true.
            if (sourceJoinSelectQuery.ToString() == "md5(")
            {
                sourceJoinSelectQuery.Append("''");
                targetJoinSelectQuery.Append("''");
            }
            sourceJoinSelectQuery.Append(")");
            targetJoinSelectQuery.Append(")");

            // Both comparisons look at the fingerprints of one A/B pair, so they only mean
            // something once a WHERE clause has paired the rows.
            diffQuery = sourceJoinSelectQuery.ToString() + " != " + targetJoinSelectQuery.ToString();
            matchQuery =
                sourceJoinSelectQuery.ToString() + "= " + targetJoinSelectQuery.ToString();
            // Key path: at least one source column is flagged Is_Join, and such a column always
            // passed the filter above, so with duplicateExist false joinString is non-empty.
            if (
                sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist
            )
            {
                // Rows of A for which no B row shares all key values; only A's mapped columns are
                // returned.
                query.OnlyAQuery =
                    "Select "
                    + sourceQueryOnly.ToString()
                    + " from "
                    + dataCompareModel.Source_Table_Name
                    + " A where not exists (Select 1 from "
                    + dataCompareModel.Target_Table_Name
                    + " B where "
                    + joinString.ToString()
                    + ")";

                // The reverse: rows of B for which no A row shares all key values.
                query.OnlyBQuery =
                    "Select "
                    + targetQueryOnly
                    + " from "
                    + dataCompareModel.Target_Table_Name
                    + " B where not exists (Select 1 from "
                    + dataCompareModel.Source_Table_Name
                    + " A where "
                    + joinString.ToString()
                    + ")";

                // When some filtered column has a variance, both queries start from key-paired
                // rows whose exact-column fingerprints are equal, and the variance columns are
                // then judged by the CD wrappers below. Pairs whose exact columns differ appear in
                // neither query on this path.
                if (!string.IsNullOrEmpty(percentageVarience.ToString()))
                {
                    query.DifferenceQuery =
                        "Select "
                        + sourceQueryCombine
                        + " from "
                        + dataCompareModel.Source_Table_Name
                        + " A,"
                        + dataCompareModel.Target_Table_Name
                        + " B where "
                        + joinString.ToString()
                        + " and "
                        + matchQuery;
                    query.MatchedQuery =
                        "Select "
                        + sourceQueryCombineMatch
                        + " from "
                        + dataCompareModel.Source_Table_Name
                        + " A,"
                        + dataCompareModel.Target_Table_Name
                        + " B where "
                        + joinString.ToString()
                        + " and "
                        + matchQuery;

                    // Keeps a pair only if at least one variance column holds its labelled
                    // out-of-range text. The CASE aliases are unquoted, like the names in the
                    // filter, so both fold to lower case and match.
                    query.DifferenceQuery =
                        " Select * from ("
                        + query.DifferenceQuery
                        + " ) as CD where "
                        + percentageVarience;
                    // Keeps a pair only if every variance column holds its within-range text.
                    query.MatchedQuery =
                        " Select * from ("
                        + query.MatchedQuery
                        + " ) as CD where "
                        + excludingPercentageVarience;
                }
                else
                {
                    // With no variance filters, a key-paired row is a difference when any exact
                    // column's md5 part differs.
                    query.DifferenceQuery =
                        "Select "
                        + sourceQueryCombine
                        + " from "
                        + dataCompareModel.Source_Table_Name
                        + " A,"
                        + dataCompareModel.Target_Table_Name
                        + " B where "
                        + joinString.ToString()
                        + " and "
                        + diffQuery;
                    // It is a match when all parts agree. Each A row joins every B row with the
                    // same keys, so repeated keys multiply the result.
                    query.MatchedQuery =
                        "Select "
                        + sourceQueryCombineMatch
                        + " from "
                        + dataCompareModel.Source_Table_Name
                        + " A,"
                        + dataCompareModel.Target_Table_Name
                        + " B where "
                        + joinString.ToString()
                        + " and "
                        + matchQuery;
                }

                // Key values that occur more than once in A, with their count as cnt. On this path
                // a join column always exists, so the key select and GROUP BY lists are the ones
                // used.
                query.DuplicateQuerySource =
                    "Select "
                        + (string.IsNullOrEmpty(sourceDupSelectQuery.ToString()) ? sourceQuery : sourceDupSelectQuery)
                        + ", COUNT(*) cnt from "
                        + dataCompareModel.Source_Table_Name
                        + " A GROUP BY "
                        + (
                            string.IsNullOrEmpty(sourceJoinDupSelectQuery.ToString()) ? sourceDupGroupQuery : sourceJoinDupSelectQuery
                        )
                        + " HAVING count(*)>1";
                // The same count of repeated key values for B.
                query.DuplicateQueryTarget =
                    "Select "
                        + (string.IsNullOrEmpty(targetDupSelectQuery.ToString()) ? targetQuery : targetDupSelectQuery)
                        + ", COUNT(*) cnt from "
                        + dataCompareModel.Target_Table_Name
                        + " B GROUP BY "
                        + (
                            string.IsNullOrEmpty(targetJoinDupSelectQuery.ToString())
                                ? targetDupGroupQuery
                                : targetJoinDupSelectQuery
                        )
                        + " HAVING count(*)>1";
            }
            else
            {
                // Set path: without keys, rows are compared as whole tuples of the mapped columns
                // in select order, so both lists must have the same length and compatible types.
                string exceptString = "except";
                string intersectString = "intersect";

                // Rows of A with no identical row in B. EXCEPT without ALL also removes
                // duplicates, so a row present twice in A and once in B does not appear.
                query.OnlyAQuery =
                    "Select "
                    + sourceQuery
                    + " from "
                    + dataCompareModel.Source_Table_Name
                    + " A "
                    + exceptString
                    + " Select "
                    + targetQuery
                    + " from "
                    + dataCompareModel.Target_Table_Name
                    + " B";

                // Rows of B with no identical row in A; the result columns take their names from
                // the first select.
                query.OnlyBQuery =
                    "Select "
                    + targetQuery
                    + " from "
                    + dataCompareModel.Target_Table_Name
                    + " B "
                    + exceptString
                    + " Select "
                    + sourceQuery
                    + " from "
                    + dataCompareModel.Source_Table_Name
                    + " A";

                // Without keys there is no per-column difference view, so DifferenceQuery is an
                // empty string.
                query.DifferenceQuery = "";

                // Distinct rows present in both tables, since INTERSECT without ALL collapses
                // duplicates. Variance columns get no tolerance here and are compared exactly.
                query.MatchedQuery =
                    "Select "
                    + sourceQuery
                    + " from "
                    + dataCompareModel.Source_Table_Name
                    + " A "
                    + intersectString
                    + " Select "
                    + targetQuery
                    + " from "
                    + dataCompareModel.Target_Table_Name
                    + " B";

                // The key lists are always empty on this path, so the duplicate check groups by
                // every mapped column and reports whole A rows that occur more than once.
                query.DuplicateQuerySource =
                    "Select "
                          + (string.IsNullOrEmpty(sourceDupSelectQuery.ToString()) ? sourceQuery : sourceDupSelectQuery)
                        + ", COUNT(*) cnt from "
                        + dataCompareModel.Source_Table_Name
                        + " A GROUP BY "
                        + (
                            string.IsNullOrEmpty(sourceJoinDupSelectQuery.ToString()) ? sourceDupGroupQuery : sourceJoinDupSelectQuery
                        )
                        + " HAVING count(*)>1";
                // The same whole-row duplicate count for B.
                query.DuplicateQueryTarget =
                    "Select "
                        + (string.IsNullOrEmpty(targetDupSelectQuery.ToString()) ? targetQuery : targetDupSelectQuery)
                        + ", COUNT(*) cnt from "
                        + dataCompareModel.Target_Table_Name
                        + " B GROUP BY "
                        + (
                            string.IsNullOrEmpty(targetJoinDupSelectQuery.ToString())
                                ? targetDupGroupQuery
                                : targetJoinDupSelectQuery
                        )
                        + " HAVING count(*)>1";
            }

            return query;
        }
    }
}
