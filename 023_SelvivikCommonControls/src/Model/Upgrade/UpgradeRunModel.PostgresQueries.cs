/*
 * Builds PostgreSQL comparison SQL for a source table aliased A and a target table aliased B, from
 * two mapping collections paired by position. GeneratePostgresQueries walks the mapped and join
 * columns once, growing parallel select lists, an md5 row fingerprint, join conditions and
 * percentage tolerance tests. It then assembles only-in-A, only-in-B, difference, matched and
 * duplicate queries into a Queries object. With join columns and duplicateExist false, rows are
 * paired through the join columns; otherwise whole rows are compared with except and intersect and
 * the difference query is left empty. The two duplicate generators repeat the column walk but fill
 * only the duplicate-count queries, and none of the methods reads or writes instance state.
 */
using System;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : Selvivik.Entities.SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Returns query texts for one comparison run; which strategy is used depends on whether
        /// any column is a join column and on duplicateExist. Table names come from
        /// dataCompareModel and are pasted into the SQL as they stand.
        /// </summary>
        public Selvivik.Entities.Queries GeneratePostgresQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Every branch below sets OnlyAQuery, OnlyBQuery, DifferenceQuery, MatchedQuery,
            // DuplicateQuerySource and DuplicateQueryTarget on this object before it is returned.
            Selvivik.Entities.Queries queries = new Selvivik.Entities.Queries();
            // Aliased select lists for A and B, one entry per processed column; the B list is
            // aliased with target names so both sides of except/intersect line up by position.
            StringBuilder stringBuilderForColumnsInMatchQuery = new StringBuilder("");
            StringBuilder stringBuilderForTColumnsInMatchQuery = new StringBuilder("");
            // These two receive exactly the same text as the two above and serve as the fallback
            // select lists of the duplicate queries.
            StringBuilder stringBuilderForColumnsInMatchQueryWithSplit = new StringBuilder("");
            StringBuilder stringBuilderForTColumnsInMatchQueryWithSplit = new StringBuilder("");
            // Per-column CASE expressions: the first builds the difference query's select list,
            // the second the matched query's select list.
            StringBuilder stringBuilderForColumnsInDiffQuery = new StringBuilder("");
            StringBuilder stringBuilderForConcatColumnsInMatchQueryWithSplit = new StringBuilder("");
            // Select and GROUP BY lists made only of join columns, filled only when duplicateExist
            // is false; when empty, the duplicate queries fall back to the full column lists.
            StringBuilder stringBuilderForColumnsInDuplicateQuerySourceToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryTargetToUse = new StringBuilder("");
            // Unaliased column expressions, used as the fallback GROUP BY list when no join
            // columns were collected.
            StringBuilder stringBuilderForColumnsInOnlyColumnNameWithOutAlias = new StringBuilder("");
            StringBuilder stringBuilderForTColumnsInOnlyColumnNameWithOutAlias = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupSource = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupTarget = new StringBuilder("");
            // AND-joined equality tests on the join columns, shared by the only-A, only-B,
            // difference and matched queries.
            StringBuilder stringBuilderForJoinConditions = new StringBuilder("");
            // Tolerance tests for columns with a Var_Percentage: the first holds the
            // within-tolerance tests joined by AND, the second the beyond-tolerance tests joined
            // by OR.
            StringBuilder stringBuilderForColumnsInSplitPercentage = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInSplitPercentageInException = new StringBuilder("");

            // Set after the loop to the inequality and equality of the two fingerprints.
            String sourceAColQuery = "";
            String targetBColQuery = "";
            StringBuilder newEqMd5HashOfAllColumnsOfA = new StringBuilder("");
            StringBuilder newEqMd5HashOfAllColumnsOfB = new StringBuilder("");
            // Overwritten on each pass of the loop; the Target variants always get the same text
            // as their plain counterparts.
            string columnValueA = "";
            string columnValueATarget = "";
            string columnValueB = "";
            string columnValueBTarget = "";
            // The target collection is read at the same index as the source one, so it must hold a
            // column at every index the source has, in matching order.
            for (int columnIndex = 0; columnIndex < sourceMappingCollection.Count; columnIndex++)
            {
                MappingColumn sColumn = sourceMappingCollection.ElementAt(columnIndex);
                // Columns that are neither mapped nor join are left out of every list; a join
                // column takes part even when it is not mapped.
                if (sColumn.Is_Mapped == false && sColumn.Is_Join == false)
                {
                    continue;
                }

                // Any DataType other than the four listed is wrapped in TRIM, so leading and
                // trailing spaces do not make two values differ; the four listed types go in bare.
                if (
                    sourceMappingCollection.ElementAt(columnIndex).DataType != "DOUBLE"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "NUMBER"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "OBJECT"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "DATETIME"
                )
                {
                    columnValueA = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueATarget = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                }
                else
                {
                    columnValueA = @"A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                    columnValueATarget = @"A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                }
                // The target side is judged by its own DataType, so one side of a pair may be
                // trimmed while the other is not.
                if (
                    targetMappingCollection.ElementAt(columnIndex).DataType != "DOUBLE"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "NUMBER"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "OBJECT"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "DATETIME"
                )
                {
                    columnValueB = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueBTarget = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                }
                else
                {
                    columnValueBTarget = @"B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                    columnValueB = @"B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                }

                // Commas are added before every column except the first one written, which keeps each select
                // list a valid comma-separated list.
                if (stringBuilderForColumnsInMatchQuery.Length != 0)
                {
                    stringBuilderForColumnsInMatchQuery.Append(",");
                    stringBuilderForTColumnsInMatchQuery.Append(",");
                    stringBuilderForColumnsInMatchQueryWithSplit.Append(",");
                    stringBuilderForTColumnsInMatchQueryWithSplit.Append(",");
                    stringBuilderForColumnsInOnlyColumnNameWithOutAlias.Append(",");
                    stringBuilderForTColumnsInOnlyColumnNameWithOutAlias.Append(",");
                    stringBuilderForColumnsInDiffQuery.Append(", ");
                    stringBuilderForConcatColumnsInMatchQueryWithSplit.Append(", ");
                    // A column with a tolerance adds nothing to the fingerprint, so no separator
                    // is written for it; the EndsWith check stops a separator right after the
                    // opening md5( when every earlier column had a tolerance. Example: a tolerance
                    // column followed by an exact one gives md5(COALESCE(md5(...), '-') with no
                    // stray ||.
                    if (sColumn.Var_Percentage == 0 && !newEqMd5HashOfAllColumnsOfA.ToString().EndsWith("md5("))
                    {
                        newEqMd5HashOfAllColumnsOfA.Append("||");
                        newEqMd5HashOfAllColumnsOfB.Append("||");
                    }
                } 
                else
                {
                    // The fingerprint has the form md5(md5(c1)||md5(c2)...), with the outer md5
                    // closed after the loop. Hashing each column first keeps the values 'ab','c'
                    // and 'a','bc' from giving the same concatenated string.
                    // A null column counts as '-', so it does not make the whole fingerprint null.
                    newEqMd5HashOfAllColumnsOfA.Append("md5(");
                    newEqMd5HashOfAllColumnsOfB.Append("md5(");
                }

                // Both lists alias A and B columns by their own side's names, while the diff and
                // match columns below use the target name.
                stringBuilderForColumnsInMatchQuery.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                stringBuilderForTColumnsInMatchQuery.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');

                stringBuilderForColumnsInMatchQueryWithSplit.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                stringBuilderForTColumnsInMatchQueryWithSplit.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                // Same expressions without aliases, as needed inside a GROUP BY.
                stringBuilderForColumnsInOnlyColumnNameWithOutAlias.Append(columnValueATarget);
                stringBuilderForTColumnsInOnlyColumnNameWithOutAlias.Append(columnValueBTarget);

                // colValue1 feeds the difference query and colValue2 the matched query.
                string colValue1 = String.Empty;
                string colValue2 = String.Empty;
                if (sColumn.Var_Percentage == 0)
                {
                    // Exact comparison as text; when the values differ the cell shows both.
                    // Example: A 'x', B 'y' gives 'Pre-Connection: x', a line break, then
                    // 'Post-Connection: y'. The alias here is not quoted, so PostgreSQL folds it
                    // to lower case.
                    colValue1 = @" CASE WHEN CAST(" + columnValueA + @" AS TEXT) = CAST(" + columnValueB + @"  AS TEXT) THEN CAST(" + columnValueA + @" AS TEXT)  ELSE 'Pre-Connection: '  || " + columnValueA + @" || chr(10) || 'Post-Connection: '  || " + columnValueB + " END as "+ targetMappingCollection.ElementAt(columnIndex).Column_Name;
                    // Matched rows hold equal values, so the source value alone is shown under the
                    // target column name.
                    colValue2 = columnValueA + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                }
                else
                {
                    // Variance is abs(round((abs(A)-abs(B))/abs(A)*100, 2)). Example: A 200, B 190
                    // gives 10/200*100 = 5.00; with Var_Percentage 10 the matched cell shows both
                    // values, 'Variance:5.00' and the allowed value, and with 3 it shows 'NA'.
                    // When either value is zero or null the outer CASE has no ELSE, so the cell is
                    // null.
                    colValue2 = @" CASE WHEN (abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))!=0 " + @" and abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION)) is not null " + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION))!=0" + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)) is not null) " + @" then CASE WHEN abs(Round(CAST(((abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))-abs(CAST(" + columnValueB + @"  AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + @"   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <=" + sColumn.Var_Percentage + @" THEN 'Pre-Connection: ' ||" + columnValueA + @"||chr(10)||'Post-Connection: ' ||" + columnValueB + @"||chr(10)||'Variance:' || abs(Round(CAST(((abs(CAST(" + columnValueA + @"  AS DOUBLE PRECISION))-abs(CAST(" + columnValueB + @"   AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + @"  AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) ||chr(10)||'Allowed Variance:' ||" + sColumn.Var_Percentage + @"  else 'NA' END END  as " + targetMappingCollection.ElementAt(columnIndex).Column_Name;
                    // Mirror of the matched-side expression with the test reversed to greater
                    // than, so with A 200, B 190 and Var_Percentage 3 the 5.00 variance is printed
                    // here and 'NA' appears when the variance is within tolerance.
                    colValue1 = @" CASE WHEN (abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))!= 0 " + @" and abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION)) is not null " + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION))!=0" + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)) is not null) " + @" then CASE WHEN abs(Round(CAST(((abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))-abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + @"   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >" + sColumn.Var_Percentage + @" THEN 'Pre-Connection: ' ||" + columnValueA + @"||chr(10)||'Post-Connection: ' ||" + columnValueB + @"||chr(10)||'Variance: ' ||abs(Round(CAST(((abs(CAST(" + columnValueA + @"  AS DOUBLE PRECISION))-abs(CAST( " + columnValueB + @"   AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + @"  AS DOUBLE PRECISION)))*100  AS NUMERIC),2))||chr(10)||'Allowed Variance:' || " + sColumn.Var_Percentage + @"  else 'NA' END END  as " + targetMappingCollection.ElementAt(columnIndex).Column_Name;
                }
                stringBuilderForColumnsInDiffQuery.Append(colValue1);
                stringBuilderForConcatColumnsInMatchQueryWithSplit.Append(colValue2);
                
                // Only exact-compare columns enter the fingerprint; tolerance columns are judged
                // by the split-percentage tests built further down.
                if (sColumn.Var_Percentage == 0)
                {
                    newEqMd5HashOfAllColumnsOfA.Append("COALESCE(md5(" + columnValueA + "), '-')");
                    newEqMd5HashOfAllColumnsOfB.Append("COALESCE(md5(" + columnValueB + "), '-')");
                }

                // Join columns shape the join and duplicate lists only when duplicateExist is
                // false; otherwise a join column falls through to the tolerance branch like any
                // other column.
                if (sColumn.Is_Join == true && duplicateExist == false)
                {
                    if (!string.IsNullOrEmpty(stringBuilderForJoinConditions.ToString()))
                    {
                        stringBuilderForJoinConditions.Append(" and ");
                    }
                    // Both sides are wrapped in COALESCE so a null on each side compares as ' ' =
                    // ' ' and the pair still joins, where a plain = on nulls would not be true.
                    stringBuilderForJoinConditions.Append(" COALESCE(" + columnValueA + ",' ') =  COALESCE(" + columnValueB + ",' ')");
                    
                    // The first join column goes in without a leading comma, later ones with one;
                    // the source and target lists are checked separately but always grow together.
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSource.Append(columnValueA);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append("," + columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSource.Append("," + columnValueA);
                    }
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTarget.Append(columnValueB);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append("," + columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTarget.Append("," + columnValueB);
                    }
                }
                else if (sColumn.Var_Percentage != 0)
                {
                    // True only when both values are non-zero, not null and the variance is at
                    // most Var_Percentage, the same test the matched-side CASE uses.
                    string strPre = "  (abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))!=0 " + @" and abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION)) is not null " + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION))!=0" + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)) is not null) "
                            + @" and abs(Round(CAST(((abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))-abs(CAST(" + columnValueB + "  AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + "   AS DOUBLE PRECISION)))*100 AS NUMERIC),2)) <=" + sColumn.Var_Percentage;
                    // The opposite test, variance strictly greater than Var_Percentage, under the
                    // same non-zero and not-null guard.
                    string strPreinComplement = "  (abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))!= 0 " + @" and abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION)) is not null " + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION))!=0" + @" and abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)) is not null) "
                            + @" and abs(Round(CAST(((abs(CAST(" + columnValueA + @" AS DOUBLE PRECISION))-abs(CAST(" + columnValueB + @" AS DOUBLE PRECISION)))/abs(CAST(" + columnValueA + "   AS DOUBLE PRECISION)))*100  AS NUMERIC),2)) >" + sColumn.Var_Percentage;

                    // Joined by AND: a pair counts as matched only when every tolerance column is
                    // within its limit.
                    if (!string.IsNullOrEmpty(stringBuilderForColumnsInSplitPercentage.ToString()))
                    {
                        stringBuilderForColumnsInSplitPercentage.Append(" and ");
                    }
                    stringBuilderForColumnsInSplitPercentage.Append(" " + strPre + "  ");
                    

                    // Joined by OR: one tolerance column beyond its limit is enough to make the
                    // pair a difference.
                    if (!string.IsNullOrEmpty(stringBuilderForColumnsInSplitPercentageInException.ToString()))
                    {
                        stringBuilderForColumnsInSplitPercentageInException.Append(" or ");
                    }
                    stringBuilderForColumnsInSplitPercentageInException.Append(" " + strPreinComplement + " ");

                }
            }
            
            // This closes the outer md5( that was opened with the first column written.
            newEqMd5HashOfAllColumnsOfA.Append(")");
            newEqMd5HashOfAllColumnsOfB.Append(")");
            // The != form selects pairs whose exact-compare columns differ in at least one value;
            // the = form selects pairs where all of them agree.
            sourceAColQuery = newEqMd5HashOfAllColumnsOfA.ToString() + " != " + newEqMd5HashOfAllColumnsOfB.ToString();
            targetBColQuery = newEqMd5HashOfAllColumnsOfA.ToString() + "= " + newEqMd5HashOfAllColumnsOfB.ToString();

            // Key-based mode: at least one join column and no duplicates flagged, so rows of A and
            // B can be paired through the join conditions.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && duplicateExist == false)
            {
                // Rows of A with no B row sharing the join key, and below the same for B against
                // A; only the join columns decide, not the other values.
                queries.OnlyAQuery = "Select " + stringBuilderForColumnsInMatchQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + stringBuilderForJoinConditions.ToString() + ")";
                queries.OnlyBQuery = "Select " + stringBuilderForTColumnsInMatchQuery + " from " + dataCompareModel.Target_Table_Name + " B where not exists (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + stringBuilderForJoinConditions.ToString() + ")";
                // A non-empty tolerance list means at least one column carries a Var_Percentage,
                // so both queries add the tolerance tests.
                if (!string.IsNullOrEmpty(stringBuilderForColumnsInSplitPercentage.ToString()))
                {
                    // The comma between the tables with the join conditions in WHERE acts as an
                    // inner join; a pair is a difference when any tolerance column is beyond its
                    // limit or the fingerprints differ.
                    queries.DifferenceQuery = "Select " + stringBuilderForColumnsInDiffQuery + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + stringBuilderForJoinConditions.ToString() + " and (" + stringBuilderForColumnsInSplitPercentageInException + " or " + sourceAColQuery + ")";
                    // A pair is matched only when every tolerance column is within its limit and
                    // the fingerprints are equal, the complement of the difference test above
                    // except for zero or null tolerance values, which pass neither test.
                    queries.MatchedQuery = "Select " + stringBuilderForConcatColumnsInMatchQueryWithSplit.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + stringBuilderForJoinConditions.ToString() + " and (" + stringBuilderForColumnsInSplitPercentage + " and " + targetBColQuery + ")";
                }
                else
                {
                    // Without tolerance columns, the fingerprint comparison alone splits joined
                    // pairs into differences and matches.
                    queries.DifferenceQuery = "Select " + stringBuilderForColumnsInDiffQuery + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + stringBuilderForJoinConditions.ToString() + " and " + sourceAColQuery;
                    queries.MatchedQuery = "Select " + stringBuilderForConcatColumnsInMatchQueryWithSplit.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + stringBuilderForJoinConditions.ToString() + " and " + targetBColQuery;
                }
                // In this branch the join lists are always filled, so duplicates are counted per
                // join key: each key value held by more than one row is listed with its count in
                // cnt.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()) ? stringBuilderForColumnsInMatchQueryWithSplit : stringBuilderForColumnsInDuplicateQuerySourceToUse) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupSource.ToString()) ? stringBuilderForColumnsInOnlyColumnNameWithOutAlias : stringBuilderForColumnsInDuplicateQueryGroupSource) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()) ? stringBuilderForTColumnsInMatchQueryWithSplit : stringBuilderForColumnsInDuplicateQueryTargetToUse) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupTarget.ToString()) ? stringBuilderForTColumnsInOnlyColumnNameWithOutAlias : stringBuilderForColumnsInDuplicateQueryGroupTarget) + " HAVING count(*)>1";
            }
            else
            {
                // Set mode: rows are compared whole and by column position, so both select lists
                // must have the same number of compatible columns, and except and intersect also
                // drop repeated rows.
                string minus = "except";
                string intersect = "intersect";
                // Rows of A that have no identical row in B, and below the reverse; a row whose
                // values differ in any column shows up in both queries.
                queries.OnlyAQuery = "Select " + stringBuilderForColumnsInMatchQuery + " from " + dataCompareModel.Source_Table_Name + " A " + minus + " Select " + stringBuilderForTColumnsInMatchQuery + " from " + dataCompareModel.Target_Table_Name + " B";
                queries.OnlyBQuery = "Select " + stringBuilderForTColumnsInMatchQuery + " from " + dataCompareModel.Target_Table_Name + " B " + minus + " Select " + stringBuilderForColumnsInMatchQuery + " from " + dataCompareModel.Source_Table_Name + " A";
                // Without a key there is no way to pair a row of A with a row of B, so no
                // difference query is built.
                queries.DifferenceQuery = "";
                // Rows present, with identical values, in both tables.
                queries.MatchedQuery = "Select " + stringBuilderForColumnsInMatchQuery + " from " + dataCompareModel.Source_Table_Name + " A " + intersect + " Select " + stringBuilderForTColumnsInMatchQuery + " from " + dataCompareModel.Target_Table_Name + " B";
                // The join lists are never filled in this branch, so duplicates are counted over
                // all processed columns, meaning fully identical rows.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()) ? stringBuilderForColumnsInMatchQueryWithSplit : stringBuilderForColumnsInDuplicateQuerySourceToUse) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupSource.ToString()) ? stringBuilderForColumnsInOnlyColumnNameWithOutAlias : stringBuilderForColumnsInDuplicateQueryGroupSource) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()) ? stringBuilderForTColumnsInMatchQueryWithSplit : stringBuilderForColumnsInDuplicateQueryTargetToUse) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupTarget.ToString()) ? stringBuilderForTColumnsInOnlyColumnNameWithOutAlias : stringBuilderForColumnsInDuplicateQueryGroupTarget) + " HAVING count(*)>1";
            }
            // The caller gets all six query texts; DifferenceQuery is empty in set mode.
            return queries;
        }

        /// <summary>
        /// Builds only the duplicate-count queries for both tables, using the same TRIM rules by
        /// DataType as GeneratePostgresQueries but without its duplicateExist switch.
        /// </summary>
        public Selvivik.Entities.Queries GeneratePostgresDuplicateQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Selvivik.Entities.Queries queries = new Selvivik.Entities.Queries();

            StringBuilder stringBuilderForColumnsInMatchQuery = new StringBuilder("");
            StringBuilder stringBuilderForTColumnsInMatchQuery = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQuerySourceToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryTargetToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupSource = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupTarget = new StringBuilder("");
            // Join-only GROUP BY lists; the two above them hold every processed column and act as
            // the fallback.
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupSourceToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupTargetToUse = new StringBuilder("");

            string columnValueA = "";
            string columnValueATarget = "";
            string columnValueB = "";
            string columnValueBTarget = "";

            // Same pairing by index as the first method, so the target collection needs a column
            // at each source index.
            for (int columnIndex = 0; columnIndex < sourceMappingCollection.Count; columnIndex++)
            {
                MappingColumn sColumn = sourceMappingCollection.ElementAt(columnIndex);
                if (sColumn.Is_Mapped == false && sColumn.Is_Join == false)
                {
                    continue;
                }

                if (
                    sourceMappingCollection.ElementAt(columnIndex).DataType != "DOUBLE"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "NUMBER"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "OBJECT"
                    && sourceMappingCollection.ElementAt(columnIndex).DataType != "DATETIME"
                )
                {
                    columnValueA = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueATarget = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                }
                else
                {
                    columnValueA = @"A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                    columnValueATarget = @"A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                }
                if (
                    targetMappingCollection.ElementAt(columnIndex).DataType != "DOUBLE"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "NUMBER"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "OBJECT"
                    && targetMappingCollection.ElementAt(columnIndex).DataType != "DATETIME"
                )
                {
                    columnValueB = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueBTarget = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                }
                else
                {
                    columnValueBTarget = @"B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                    columnValueB = @"B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"';
                }

                // Here the full GROUP BY lists get their commas in the same step as the select
                // lists, so they stay in step with them.
                if (stringBuilderForColumnsInMatchQuery.Length != 0)
                {
                    stringBuilderForColumnsInMatchQuery.Append(",");
                    stringBuilderForTColumnsInMatchQuery.Append(",");
                    stringBuilderForColumnsInDuplicateQueryGroupSource.Append(",");
                    stringBuilderForColumnsInDuplicateQueryGroupTarget.Append(",");
                }

                stringBuilderForColumnsInMatchQuery.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                stringBuilderForTColumnsInMatchQuery.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                // Unaliased expressions, usable directly in GROUP BY.
                stringBuilderForColumnsInDuplicateQueryGroupSource.Append(columnValueATarget);
                stringBuilderForColumnsInDuplicateQueryGroupTarget.Append(columnValueBTarget);

                // Unlike the first method, join columns are collected regardless of any duplicate
                // flag.
                if (sColumn.Is_Join)
                {
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.Append(columnValueA);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append("," + columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.Append("," + columnValueA);
                    }
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.Append(columnValueB);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append("," + columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.Append("," + columnValueB);
                    }
                }

            }

            // Join columns are never skipped by the loop, so when any exist the join-only lists
            // are filled and the queries group by the join key, listing each key held by more than
            // one row together with cnt.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                
                    queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()) ? stringBuilderForColumnsInMatchQuery : stringBuilderForColumnsInDuplicateQuerySourceToUse) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.ToString()) ? stringBuilderForColumnsInDuplicateQueryGroupSource : stringBuilderForColumnsInDuplicateQueryGroupSourceToUse) + " HAVING count(*)>1";
                    queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()) ? stringBuilderForTColumnsInMatchQuery : stringBuilderForColumnsInDuplicateQueryTargetToUse) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.ToString()) ? stringBuilderForColumnsInDuplicateQueryGroupTarget : stringBuilderForColumnsInDuplicateQueryGroupTargetToUse) + " HAVING count(*)>1";
                
            }
            else
            {
                // Empty strings mean no duplicate check is run when no join column is defined.
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }
            // Only the two duplicate properties are set here.
            return queries;
        }
        /// <summary>
        /// Static twin of GeneratePostgresDuplicateQueries that builds the same duplicate-count
        /// queries from the same inputs.
        /// </summary>
        public static Selvivik.Entities.Queries GenerateOracleDuplicateQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Selvivik.Entities.Queries queries = new Selvivik.Entities.Queries();

            StringBuilder stringBuilderForColumnsInMatchQuery = new StringBuilder("");
            StringBuilder stringBuilderForTColumnsInMatchQuery = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQuerySourceToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryTargetToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupSource = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupTarget = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupSourceToUse = new StringBuilder("");
            StringBuilder stringBuilderForColumnsInDuplicateQueryGroupTargetToUse = new StringBuilder("");

            string columnValueA = "";
            string columnValueATarget = "";
            string columnValueB = "";
            string columnValueBTarget = "";

            for (int columnIndex = 0; columnIndex < sourceMappingCollection.Count; columnIndex++)
            {
                MappingColumn sColumn = sourceMappingCollection.ElementAt(columnIndex);
                if (sColumn.Is_Mapped == false && sColumn.Is_Join == false)
                {
                    continue;
                }

                    // Every column is wrapped in TRIM whatever its DataType, which is the one
                    // difference from the Postgres duplicate method; numeric and date columns are
                    // trimmed too.
                    columnValueA = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueB = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueATarget = @"TRIM(A." + '"' + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";
                    columnValueBTarget = @"TRIM(B." + '"' + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"' + ")";

                // Commas go in before every entry after the first in the select and full GROUP BY
                // lists alike.
                if (stringBuilderForColumnsInMatchQuery.Length != 0)
                {
                    stringBuilderForColumnsInMatchQuery.Append(",");
                    stringBuilderForTColumnsInMatchQuery.Append(",");
                    stringBuilderForColumnsInDuplicateQueryGroupSource.Append(",");
                    stringBuilderForColumnsInDuplicateQueryGroupTarget.Append(",");
                }

                stringBuilderForColumnsInMatchQuery.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                stringBuilderForTColumnsInMatchQuery.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                stringBuilderForColumnsInDuplicateQueryGroupSource.Append(columnValueATarget);
                stringBuilderForColumnsInDuplicateQueryGroupTarget.Append(columnValueBTarget);

                // Join columns build the select and group lists that the queries below prefer.
                if (sColumn.Is_Join)
                {
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append(columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.Append(columnValueA);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQuerySourceToUse.Append("," + columnValueA + " as \"" + sourceMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.Append("," + columnValueA);
                    }
                    if (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()))
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append(columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.Append(columnValueB);
                    }
                    else
                    {
                        stringBuilderForColumnsInDuplicateQueryTargetToUse.Append("," + columnValueB + " as \"" + targetMappingCollection.ElementAt(columnIndex).Column_Name + '"');
                        stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.Append("," + columnValueB);
                    }
                }

            }

            // With any join column, duplicates are counted per join key; the join-only lists are
            // always filled in that case, so the fallback lists are not reached.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                
                    queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQuerySourceToUse.ToString()) ? stringBuilderForColumnsInMatchQuery : stringBuilderForColumnsInDuplicateQuerySourceToUse) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupSourceToUse.ToString()) ? stringBuilderForColumnsInDuplicateQueryGroupSource : stringBuilderForColumnsInDuplicateQueryGroupSourceToUse) + " HAVING count(*)>1";
                    queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryTargetToUse.ToString()) ? stringBuilderForTColumnsInMatchQuery : stringBuilderForColumnsInDuplicateQueryTargetToUse) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(stringBuilderForColumnsInDuplicateQueryGroupTargetToUse.ToString()) ? stringBuilderForColumnsInDuplicateQueryGroupTarget : stringBuilderForColumnsInDuplicateQueryGroupTargetToUse) + " HAVING count(*)>1";
                
            }
            else
            {
                // No join column defined, so no duplicate queries are produced.
                queries.DuplicateQuerySource = "";
                queries.DuplicateQueryTarget = "";
            }
            return queries;
        }

    }
}
