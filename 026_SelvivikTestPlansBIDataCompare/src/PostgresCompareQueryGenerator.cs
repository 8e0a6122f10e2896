/*
 * Builds the PostgreSQL text of the comparison queries between a source work table (alias A) and a
 * target work table (alias B). It works from two column-mapping collections that are read side by
 * side by index. One pass over the mapped and key entries turns each column into a trimmed or
 * plain expression and appends it to a set of builders: select lists, per-row md5 hash
 * expressions, a key join condition and grouping lists. After the pass, one of three query shapes
 * is chosen: a key join with hash comparison, the same over row-numbered CTEs when the caller
 * reports duplicates, or EXCEPT/INTERSECT when no key is marked. The table-name overloads do the
 * work, while the model overloads only pass on the model's two table names.
 * GenerateDuplicateQueries repeats the column pass in a reduced form and produces only the
 * grouping queries that list repeated keys.
 */
#region Using Directives
using Selvivik.Common;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using System.Linq;
using System.Text;

#endregion

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Generator for postgres queries 
    /// </summary>
    public class PostgresCompareQueryGenerator : ICompareQueryGenerator
    {

        /// <summary>
        /// Generate the DifferenceQuery, MatchedQuery, OnlyAQuery, OnlyBQuery and duplicate queries
        /// and return them in a queries object.
        /// </summary>
        /// <param name="dataCompareModel">Data compare model object.</param>
        /// <param name="sourceMappingCollection">Source mapping collection.</param>
        /// <param name="targetMappingCollection">Target mapping collection.</param>
        public Queries GenerateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // Forwards to the table-name overload, so only Source_Table_Name and Target_Table_Name
            // of the model ever reach the SQL; the model is dereferenced here, so it must not be
            // null.
            return GenerateQueries(dataCompareModel.Source_Table_Name, dataCompareModel.Target_Table_Name, sourceMappingCollection, targetMappingCollection, duplicateExist);
        }

        /// <summary>
        /// The same queries over the two work tables by name: the model gives the queries nothing
        /// but its source and target table names.
        /// </summary>
        public Queries GenerateQueries(string sourceTableName, string targetTableName, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection, bool duplicateExist)
        {
            // An anonymous object with the model's property names, so the code below reads
            // dataCompareModel.Source_Table_Name the same way in both overloads. The names go into
            // the SQL text as given, unquoted, so they must already be valid PostgreSQL table
            // references.
            var dataCompareModel = new { Source_Table_Name = sourceTableName, Target_Table_Name = targetTableName };
            Queries dataCompareModelQuery = new Queries();
            // Each builder below collects one comma-separated list during the same loop, and all
            // of them gain a separator at the same step, so their k-th items refer to the same
            // mapping entry. The plain pair feeds the only-in, CTE and set queries, the ForSummary
            // pair feeds the fallback select of the duplicate queries, and the ForResult pair
            // feeds the difference and matched select lists.
            StringBuilder queryForDiffAndMatch = new StringBuilder("");
            StringBuilder queryForDiffAndMatchTarget = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForSummary = new StringBuilder("");
            StringBuilder queryForDiffAndMatchTargetForSummary = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResult = new StringBuilder("");
            StringBuilder queryForDiffAndMatchTargetForResult = new StringBuilder("");
            // Key-only select list for each side; it stays empty when no entry is a key, and that
            // switches the duplicate queries over to all columns.
            StringBuilder colForFetch = new StringBuilder("");
            StringBuilder colForFetchTarget = new StringBuilder("");
            // The SummaryOnlyIn lists are GROUP BY lists over all taken columns, without aliases
            // and without the type-mismatch cast, while the ResultOnlyIn lists hold the same kind
            // of list over the key columns only.
            StringBuilder queryForDiffAndMatchForSummaryOnlyInSource = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForSummaryOnlyInTarget = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResultOnlyInSource = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResultOnlyInTarget = new StringBuilder("");

            // These grow into one md5 expression per side over every taken column, later compared
            // with = or != to split matched from differing row pairs.
            StringBuilder hashQueryForDiffAndMatchSource = new StringBuilder("");
            StringBuilder hashQueryForDiffAndMatchTarget = new StringBuilder("");
            // AND-joined equality over the key columns, shared as the join or NOT EXISTS condition
            // by every keyed query.
            StringBuilder joinQuery = new StringBuilder("");

            // Target-side expression for the current entry, the counterpart of sourceColName; both
            // are rebuilt per entry and may be wrapped in a cast further down.
            string comparecolumnTarget = "";

            string sourceColName = "";
            string targetColName = "";

            string colnameSource = "";
            string colnameTarget = "";

            string colnameAll = "";
            string onlyInSourceJoinCols = "";
            string onlyInTargetJoinCols = "";
            // Key column references without TRIM or cast, used as PARTITION BY in the row-numbered
            // queries; the onlyIn JoinCols pair above holds the non-key columns used as ORDER BY.
            string duplicateSourceJoinCols = "";
            string duplicateTargetJoinCols = "";

            // Select lists for the row-numbered branch; each keeps its literal start until the
            // first column is added, which is how the code tells whether a comma is needed.
            string selectquery = " select ";
            string onlyInSourceSelectQuery = " select ";
            string onlyInTargetSelectQuery = " select ";
            // Source and target collections are read in step by the same index, so the target
            // collection must hold at least as many entries as the source, and entry i of each
            // must describe the same column pair. Only the source entry's Is_Mapped and Is_Join
            // decide whether the pair is taken.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                if (sourceMappingCollection.ElementAt(i).Is_Mapped || sourceMappingCollection.ElementAt(i).Is_Join)
                {
                    // Types other than exactly DOUBLE, NUMBER, OBJECT or DATETIME are wrapped in
                    // TRIM so that surrounding spaces do not count as a difference. The test is
                    // case-sensitive: column CODE of type VARCHAR gives TRIM(A."CODE"), while
                    // AMOUNT of type NUMBER gives A."AMOUNT".
                    if (sourceMappingCollection.ElementAt(i).DataType != "DOUBLE" && sourceMappingCollection.ElementAt(i).DataType != "NUMBER" && sourceMappingCollection.ElementAt(i).DataType != "OBJECT" && sourceMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        sourceColName = "TRIM(A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                        colnameSource = "TRIM(A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                    }
                    else
                    {
                        sourceColName = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        colnameSource = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                    }

                    if (colnameAll == "")
                    {
                        colnameAll = sourceMappingCollection.ElementAt(i).Column_Name;
                    }
                    else
                    {
                        colnameAll = colnameAll + ',' + sourceMappingCollection.ElementAt(i).Column_Name;
                    }

                    if (targetColName == "")
                    {
                        targetColName = targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    else
                    {
                        targetColName = targetColName + ',' + targetMappingCollection.ElementAt(i).Column_Name;
                    }


                    // Same TRIM rule for the target entry, on the B alias.
                    if (targetMappingCollection.ElementAt(i).DataType != "DOUBLE" && targetMappingCollection.ElementAt(i).DataType != "NUMBER" && targetMappingCollection.ElementAt(i).DataType != "OBJECT" && targetMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        comparecolumnTarget = "TRIM(B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                        colnameTarget = "TRIM(B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                    }
                    else
                    {
                        comparecolumnTarget = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        colnameTarget = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                    }


                    // Per-column output of the row-numbered difference and matched queries. Both
                    // sides are cast to character varying with null mapped to ''. When they agree,
                    // the source text is shown; otherwise the output is 'Src: ', the source value,
                    // a line feed from chr(10), 'Tgt:' and the target value. The alias is the
                    // unquoted target column name, which PostgreSQL folds to lower case. These
                    // lists use the expressions from before the type-mismatch cast below.
                    if (selectquery != " select ")
                    {
                        selectquery = selectquery + @",(case when coalesce(cast(" + sourceColName + " as character varying),'')=coalesce(cast(" + comparecolumnTarget + " as character varying),'') then " +
                           " CAST(" + sourceColName + " as character varying) else concat('Src: '," + sourceColName + ",chr(10),'Tgt:' ," + comparecolumnTarget + ") end) as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    else
                    {
                        selectquery = selectquery + @"(case when coalesce(cast(" + sourceColName + " as character varying),'')=coalesce(cast(" + comparecolumnTarget + " as character varying),'') then " +
                           " CAST(" + sourceColName + " as character varying) else concat('Src: '," + sourceColName + ",chr(10),'Tgt:' ," + comparecolumnTarget + ") end) as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }

                    // Select lists for the row-numbered only-in queries, each aliased with its own
                    // side's quoted column name.
                    if (onlyInSourceSelectQuery != " select ")
                    {
                        onlyInSourceSelectQuery = onlyInSourceSelectQuery + "," + sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                    }
                    else
                    {
                        onlyInSourceSelectQuery = onlyInSourceSelectQuery + sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                    }

                    if (onlyInTargetSelectQuery != " select ")
                    {
                        onlyInTargetSelectQuery = onlyInTargetSelectQuery + "," + comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                    }
                    else
                    {
                        onlyInTargetSelectQuery = onlyInTargetSelectQuery + comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                    }






                    // The first column taken opens the outer md5( and each later column is joined
                    // with ||.
                    if (queryForDiffAndMatch.Length != 0)
                    {
                        queryForDiffAndMatch.Append(",");
                        queryForDiffAndMatchTarget.Append(",");
                        queryForDiffAndMatchForSummary.Append(",");
                        queryForDiffAndMatchTargetForSummary.Append(",");
                        queryForDiffAndMatchForSummaryOnlyInSource.Append(",");
                        queryForDiffAndMatchForSummaryOnlyInTarget.Append(",");

                        queryForDiffAndMatchForResult.Append(", ");
                        queryForDiffAndMatchTargetForResult.Append(", ");
                        hashQueryForDiffAndMatchSource.Append("||");
                        hashQueryForDiffAndMatchTarget.Append("||");
                    }
                    else
                    {
                        hashQueryForDiffAndMatchSource.Append("md5(");
                        hashQueryForDiffAndMatchTarget.Append("md5(");
                    }

                    // When the two declared types differ, ignoring case, both expressions are cast
                    // to character varying so that the later lists, the hashes and the join
                    // compare text with text. For INTEGER against VARCHAR this gives cast(A."ID"
                    // as character varying) and cast(TRIM(B."ID") as character varying). The
                    // select lists built above are not affected, because they were finished before
                    // this step.
                    if (sourceMappingCollection.ElementAt(i).DataType.ToLower() != targetMappingCollection.ElementAt(i).DataType.ToLower())
                    {
                        sourceColName = "cast(" + sourceColName + " as character varying)";
                        comparecolumnTarget = "cast(" + comparecolumnTarget + " as character varying)";
                    }

                    // These four lists take the expressions after the mismatch cast, each aliased
                    // with its own side's quoted column name.
                    queryForDiffAndMatch.Append(sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                    queryForDiffAndMatchTarget.Append(comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                    queryForDiffAndMatchForSummary.Append(sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                    queryForDiffAndMatchTargetForSummary.Append(comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                    // The GROUP BY fallback lists use colnameSource and colnameTarget, which never
                    // get the mismatch cast and carry no alias.
                    queryForDiffAndMatchForSummaryOnlyInSource.Append(colnameSource);
                    queryForDiffAndMatchForSummaryOnlyInTarget.Append(colnameTarget);
                    string comparecolumnRes = string.Empty;
                    // Difference output for the keyed branch: it shows the source text when both
                    // sides agree as TEXT, and otherwise joins the labelled source value, a line
                    // feed and the labelled target value with ||.
                    comparecolumnRes = " CASE WHEN CAST(" + sourceColName + " AS TEXT) = CAST(" + comparecolumnTarget + "  AS TEXT) THEN CAST(" + sourceColName + " AS TEXT) ELSE 'Source Report: ' " +
                                                   " || " + sourceColName + " || chr(10) || 'Target Report/Query: ' "
                                                   + " || " + comparecolumnTarget + " END as " + targetMappingCollection.ElementAt(i).Column_Name;
                    string comparecolumn = string.Empty;
                    // Matched rows show only the source value, under the target column name, since
                    // both sides are equal by hash.
                    comparecolumn = sourceColName + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';

                    queryForDiffAndMatchForResult.Append(comparecolumnRes);
                    queryForDiffAndMatchTargetForResult.Append(comparecolumn);

                    // Each column is hashed on its own, with null turned into '' before md5, and
                    // the per-column hashes are chained with || inside the outer md5 opened
                    // earlier. With two columns X and Y (Y of type TEXT), the source side reads
                    // md5(md5(coalesce(cast(X as character varying),''))||md5(coalesce(Y,''))), so
                    // a null and an empty string hash the same. A type of TEXT, in any case, skips
                    // the cast.
                    if (sourceMappingCollection.ElementAt(i).DataType.ToUpper() != "TEXT")
                    {
                        hashQueryForDiffAndMatchSource.Append("md5(coalesce(cast(" + sourceColName + " as character varying),''))");
                    }
                    else if (sourceMappingCollection.ElementAt(i).DataType.ToUpper() == "TEXT")
                    {
                        hashQueryForDiffAndMatchSource.Append("md5(coalesce(" + sourceColName + ",''))");
                    }

                    // Same hash term for the target side; only a declared type of TEXT skips the
                    // cast.
                    if (targetMappingCollection.ElementAt(i).DataType.ToUpper() != "TEXT")
                    {
                        hashQueryForDiffAndMatchTarget.Append("md5(coalesce(cast(" + comparecolumnTarget + "as character varying),''))");
                    }
                    else if (targetMappingCollection.ElementAt(i).DataType.ToUpper() == "TEXT")
                    {
                        hashQueryForDiffAndMatchTarget.Append("md5(coalesce(" + comparecolumnTarget + ",''))");
                    }


                    // Key entries feed the join and the duplicate lists, while other mapped
                    // entries only feed the ORDER BY list used for row numbering.
                    if (sourceMappingCollection.ElementAt(i).Is_Join)
                    {
                        if (duplicateSourceJoinCols != "")
                        {
                            duplicateSourceJoinCols = duplicateSourceJoinCols + ",A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        }
                        else
                        {
                            duplicateSourceJoinCols = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        }

                        if (duplicateTargetJoinCols != "")
                        {
                            duplicateTargetJoinCols = duplicateTargetJoinCols + ",B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        }
                        else
                        {
                            duplicateTargetJoinCols = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        }

                        // Key conditions are joined with AND, so a pair of rows joins only when
                        // every key column matches.
                        if (!string.IsNullOrEmpty(joinQuery.ToString()))
                        {
                            joinQuery.Append(" and ");
                        }

                        // Null keys are coalesced to a single space on both sides, so a row with a
                        // null key can join a row whose key is also null.
                        joinQuery.Append(" COALESCE( cast(" + sourceColName + "as character varying)" + " ,' ')" + " =  COALESCE(cast(" + comparecolumnTarget + "as character varying),' ')");

                        // Key columns go in aliased for the select list and bare for the GROUP BY,
                        // both in the form after any mismatch cast.
                        if (string.IsNullOrEmpty(colForFetch.ToString()))
                        {
                            colForFetch.Append(sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInSource.Append(sourceColName);
                        }
                        else
                        {
                            colForFetch.Append("," + sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInSource.Append("," + sourceColName);
                        }

                        if (string.IsNullOrEmpty(colForFetchTarget.ToString()))
                        {
                            colForFetchTarget.Append(comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInTarget.Append(comparecolumnTarget);
                        }
                        else
                        {
                            colForFetchTarget.Append("," + comparecolumnTarget + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInTarget.Append("," + comparecolumnTarget);
                        }
                    }
                    else
                    {
                        // Non-key entries become the ORDER BY of the row numbering, taken without
                        // TRIM or cast.
                        if (onlyInSourceJoinCols != "")
                        {
                            onlyInSourceJoinCols = onlyInSourceJoinCols + ",A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        }
                        else
                        {
                            onlyInSourceJoinCols = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        }

                        if (onlyInTargetJoinCols != "")
                        {
                            onlyInTargetJoinCols = onlyInTargetJoinCols + ",B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        }
                        else
                        {
                            onlyInTargetJoinCols = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        }
                    }
                }
            }

            // Closes the outer md5 opened at the first taken column.
            hashQueryForDiffAndMatchSource.Append(")");
            hashQueryForDiffAndMatchTarget.Append(")");

            // With no non-key columns, the key columns serve as the ORDER BY for row numbering.
            if (onlyInSourceJoinCols == "")
            {
                onlyInSourceJoinCols = duplicateSourceJoinCols;
            }
            if (onlyInTargetJoinCols == "")
            {
                onlyInTargetJoinCols = duplicateTargetJoinCols;
            }

            // Differing pairs are those whose combined hashes are unequal, and matched pairs are
            // those whose hashes are equal. Both conditions are appended after the key join in the
            // keyed branches.
            string diffHashCondition = string.Empty;
            diffHashCondition = hashQueryForDiffAndMatchSource.ToString() + "!= " + hashQueryForDiffAndMatchTarget.ToString();
            string matchedHashCondition = string.Empty;
            matchedHashCondition = hashQueryForDiffAndMatchSource.ToString() + "= " + hashQueryForDiffAndMatchTarget.ToString();


            // Three query shapes follow. With at least one key and duplicateExist false, rows are
            // joined directly on the keys. With keys and duplicateExist true, each table is first
            // numbered within its key groups. With no key, whole rows are compared as sets.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && !duplicateExist)
            {
                #region STANDARD QUERIES
                // Source rows whose keys have no counterpart in the target; NOT EXISTS keeps the
                // output to source columns only.
                dataCompareModelQuery.OnlyAQuery = "Select " + queryForDiffAndMatch.ToString() + " from " + dataCompareModel.Source_Table_Name + " A where not exists (Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + joinQuery.ToString() + ")";
                // Target rows whose keys are absent from the source, with the target column names
                // as aliases.
                dataCompareModelQuery.OnlyBQuery = "Select " + queryForDiffAndMatchTarget + " from " + dataCompareModel.Target_Table_Name + " B where not exists (Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + joinQuery.ToString() + ")";
                // The comma join on the keys plus the unequal-hash condition yields one row per
                // key pair with at least one differing column. A key that occurs twice on one side
                // pairs with every row sharing it on the other side.
                dataCompareModelQuery.DifferenceQuery = "Select " + queryForDiffAndMatchForResult + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery.ToString() + " and " + diffHashCondition;
                // Key pairs whose combined hashes are equal, shown with source values under target
                // names.
                dataCompareModelQuery.MatchedQuery = "Select " + queryForDiffAndMatchTargetForResult + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery.ToString() + " and " + matchedHashCondition;
                // Lists each key value that occurs more than once in the source, with its count as
                // cnt. A key exists in this branch, so colForFetch and the key GROUP BY list are
                // the ones used.
                dataCompareModelQuery.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(colForFetch.ToString()) ? queryForDiffAndMatchForSummary.ToString() : colForFetch.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
                    + " A GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInSource.ToString()) ? queryForDiffAndMatchForSummaryOnlyInSource.ToString() : queryForDiffAndMatchForResultOnlyInSource.ToString()) + " HAVING count(*)>1";
                // Same duplicate-key listing for the target table over the B alias.
                dataCompareModelQuery.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(colForFetchTarget.ToString()) ? queryForDiffAndMatchTargetForSummary.ToString() : colForFetchTarget.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
                    + " B GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInTarget.ToString()) ? queryForDiffAndMatchForSummaryOnlyInTarget.ToString() : queryForDiffAndMatchForResultOnlyInTarget.ToString()) + " HAVING count(*)>1";

            }
            else if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0 && duplicateExist == true)
            {
                // The src and tgt CTEs number the rows inside each key group, ordered by the
                // non-key columns, and the outer join pairs rows by key and rank. With key ID and
                // one other column NAME, source rows (1,'x'),(1,'y') and target rows
                // (1,'x'),(1,'z') get ranks 1 and 2 on each side. So 'x' pairs with 'x' and 'y'
                // with 'z', and only the second pair passes the unequal-hash test. The CTE columns
                // keep their quoted source or target names, so the outer expressions over A and B
                // resolve.
                dataCompareModelQuery.DifferenceQuery = "with src as (select * from (Select " + queryForDiffAndMatch.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateSourceJoinCols + " ORDER BY " + onlyInSourceJoinCols + ") as row_num from " + dataCompareModel.Source_Table_Name + " A" + ") s)," +
               "tgt as (select * from (Select " + queryForDiffAndMatchTarget.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateTargetJoinCols + " ORDER BY " + onlyInTargetJoinCols + ") as row_num from " + dataCompareModel.Target_Table_Name + " B" + ") t)" + " "
                + selectquery + " from SRC A,TGT B where A.row_num=B.row_num and " + joinQuery.ToString() + " and " + diffHashCondition;

                // Same CTEs with the equal-hash condition, giving pairs of the same rank whose
                // columns all agree.
                dataCompareModelQuery.MatchedQuery = "with src as (select * from (Select " + queryForDiffAndMatch.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateSourceJoinCols + " ORDER BY " + onlyInSourceJoinCols + ") as row_num from " + dataCompareModel.Source_Table_Name + " A" + ") s)," +
               "tgt as (select * from (Select " + queryForDiffAndMatchTarget.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateTargetJoinCols + " ORDER BY " + onlyInTargetJoinCols + ") as row_num from " + dataCompareModel.Target_Table_Name + " B" + ") t)" + " "
                + selectquery + " from SRC A,TGT B where A.row_num=B.row_num and " + joinQuery.ToString() + " and " + matchedHashCondition;

                // The NOT EXISTS tests only the key join, not row_num, so a source row appears
                // here only when no target row shares its key. Extra copies of a key present on
                // both sides do not appear here.
                dataCompareModelQuery.OnlyAQuery = "with src as (select * from (Select " + queryForDiffAndMatch.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateSourceJoinCols + " ORDER BY " + onlyInSourceJoinCols + ") as row_num from " + dataCompareModel.Source_Table_Name + " A" + ") s)," +
               "tgt as (select * from (Select " + queryForDiffAndMatchTarget.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateTargetJoinCols + " ORDER BY " + onlyInTargetJoinCols + ") as row_num from " + dataCompareModel.Target_Table_Name + " B" + ") t)" + " "
                + onlyInSourceSelectQuery + " from SRC A where not exists (Select 1 from TGT B where " + joinQuery.ToString() + ")";

                // Mirror of the only-in-source query for target rows, with the target's own column
                // names as aliases.
                dataCompareModelQuery.OnlyBQuery = "with src as (select * from (Select " + queryForDiffAndMatch.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateSourceJoinCols + " ORDER BY " + onlyInSourceJoinCols + ") as row_num from " + dataCompareModel.Source_Table_Name + " A" + ") s)," +
               "tgt as (select * from (Select " + queryForDiffAndMatchTarget.ToString() + ",ROW_NUMBER() OVER(PARTITION BY " + duplicateTargetJoinCols + " ORDER BY " + onlyInTargetJoinCols + ") as row_num from " + dataCompareModel.Target_Table_Name + " B" + ") t)" + " "
                + onlyInTargetSelectQuery + " from TGT B where not exists (Select 1 from SRC A where " + joinQuery.ToString() + ")";

                // Duplicate listings built as in the first branch; they do not depend on the row
                // numbering.
                dataCompareModelQuery.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(colForFetch.ToString()) ? queryForDiffAndMatchForSummary.ToString() : colForFetch.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
                    + " A GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInSource.ToString()) ? queryForDiffAndMatchForSummaryOnlyInSource.ToString() : queryForDiffAndMatchForResultOnlyInSource.ToString()) + " HAVING count(*)>1";
                dataCompareModelQuery.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(colForFetchTarget.ToString()) ? queryForDiffAndMatchTargetForSummary.ToString() : colForFetchTarget.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
                    + " B GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInTarget.ToString()) ? queryForDiffAndMatchForSummaryOnlyInTarget.ToString() : queryForDiffAndMatchForResultOnlyInTarget.ToString()) + " HAVING count(*)>1";
            }
            else
            {
                // Without keys, rows are compared whole: EXCEPT keeps rows from one side that have
                // no identical row on the other, and INTERSECT keeps rows present on both. Both
                // operators compare columns by position and drop repeated rows from their result.
                string NOTcondition = "except";
                string INTcondition = "intersect";

                // Column order in both select lists follows the mapping order, which is what pairs
                // the columns for EXCEPT.
                dataCompareModelQuery.OnlyAQuery = "Select " + queryForDiffAndMatch + " from " + dataCompareModel.Source_Table_Name + " A " + NOTcondition + " Select " + queryForDiffAndMatchTarget + " from " + dataCompareModel.Target_Table_Name + " B";
                dataCompareModelQuery.OnlyBQuery = "Select " + queryForDiffAndMatchTarget + " from " + dataCompareModel.Target_Table_Name + " B " + NOTcondition + " Select " + queryForDiffAndMatch + " from " + dataCompareModel.Source_Table_Name + " A";

                // Without a key there is no way to pair two different rows, so the difference
                // query is set to an empty string.
                dataCompareModelQuery.DifferenceQuery = "";
                // Whole rows found on both sides, with the source's column names.
                dataCompareModelQuery.MatchedQuery = "Select " + queryForDiffAndMatch + " from " + dataCompareModel.Source_Table_Name + " A " + INTcondition + " Select " + queryForDiffAndMatchTarget + " from " + dataCompareModel.Target_Table_Name + " B";
                // Here colForFetch is empty, so every taken source column is selected with its
                // alias and grouped by, which lists whole rows that occur more than once.
                dataCompareModelQuery.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(colForFetch.ToString()) ? queryForDiffAndMatchForSummary.ToString() : colForFetch.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
                    + " A GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInSource.ToString()) ? queryForDiffAndMatchForSummaryOnlyInSource.ToString() : queryForDiffAndMatchForResultOnlyInSource.ToString()) + " HAVING count(*)>1";
                dataCompareModelQuery.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(colForFetchTarget.ToString()) ? queryForDiffAndMatchTargetForSummary.ToString() : colForFetchTarget.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
                    + " B GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInTarget.ToString()) ? queryForDiffAndMatchForSummaryOnlyInTarget.ToString() : queryForDiffAndMatchForResultOnlyInTarget.ToString()) + " HAVING count(*)>1";
            }
            #endregion
            // Each of the six query properties has been set in whichever branch ran.
            return dataCompareModelQuery;
        }

        /// <summary>
        /// Generate drill down duplicate queries and return them as DuplicateQuerySource and DuplicateQueryTarget
        /// in a queries object.
        /// </summary>
        /// <param name="dataCompareModel">Data compare model object.</param>
        /// <param name="sourceMappingCollection">Source mapping collection.</param>
        /// <param name="targetMappingCollection">Target mapping collection.</param>
        public Queries GenerateDuplicateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            // Forwards to the table-name overload with the model's two table names.
            return GenerateDuplicateQueries(dataCompareModel.Source_Table_Name, dataCompareModel.Target_Table_Name, sourceMappingCollection, targetMappingCollection);
        }

        /// <summary>
        /// The same duplicate queries over the two work tables by name.
        /// </summary>
        public Queries GenerateDuplicateQueries(string sourceTableName, string targetTableName, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            // Anonymous object carrying only the two table names, as in GenerateQueries.
            var dataCompareModel = new { Source_Table_Name = sourceTableName, Target_Table_Name = targetTableName };
            Queries dataCompareModelQuery = new Queries();
            StringBuilder queryForDiffAndMatch = new StringBuilder("");
            StringBuilder queryForDiffAndMatchTarget = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResult = new StringBuilder("");
            StringBuilder queryForDiffAndMatchTargetForResult = new StringBuilder("");

            StringBuilder queryForDiffAndMatchForSummaryOnlyInSource = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForSummaryOnlyInTarget = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResultOnlyInSource = new StringBuilder("");
            StringBuilder queryForDiffAndMatchForResultOnlyInTarget = new StringBuilder("");

            string sourceColName = "";
            string targetColName = "";

            string colnameSource = "";
            string colnameTarget = "";
            // Same side-by-side walk of the two collections as in GenerateQueries, with the same
            // TRIM rule, but with no type-mismatch cast, hash or join condition.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                if (sourceMappingCollection.ElementAt(i).Is_Mapped || sourceMappingCollection.ElementAt(i).Is_Join)
                {
                    if (sourceMappingCollection.ElementAt(i).DataType != "DOUBLE" && sourceMappingCollection.ElementAt(i).DataType != "NUMBER" && sourceMappingCollection.ElementAt(i).DataType != "OBJECT" && sourceMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        sourceColName = "TRIM(A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                        colnameSource = "TRIM(A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                    }
                    else
                    {
                        sourceColName = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                        colnameSource = "A." + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"';
                    }


                    // The target expression gets the same TRIM rule; in this method it is kept in
                    // targetColName.
                    if (targetMappingCollection.ElementAt(i).DataType != "DOUBLE" && targetMappingCollection.ElementAt(i).DataType != "NUMBER" && targetMappingCollection.ElementAt(i).DataType != "OBJECT" && targetMappingCollection.ElementAt(i).DataType != "DATETIME")
                    {
                        targetColName = "TRIM(B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                        colnameTarget = "TRIM(B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"' + ")";
                    }
                    else
                    {
                        targetColName = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                        colnameTarget = "B." + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"';
                    }

                    // The comma goes before every column but the first one taken.
                    if (queryForDiffAndMatch.Length != 0)
                    {
                        queryForDiffAndMatch.Append(",");
                        queryForDiffAndMatchTarget.Append(",");

                        queryForDiffAndMatchForResult.Append(",");
                        queryForDiffAndMatchTargetForResult.Append(",");
                    }


                    // Aliased all-column select lists and unaliased GROUP BY lists for each side,
                    // the fallbacks for select and grouping in the duplicate queries.
                    queryForDiffAndMatch.Append(sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                    queryForDiffAndMatchTarget.Append(targetColName + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');

                    queryForDiffAndMatchForResult.Append(colnameSource);
                    queryForDiffAndMatchTargetForResult.Append(colnameTarget);


                    // Key entries fill the key select list (aliased) and the key GROUP BY list
                    // (bare), in the order the keys appear in the mapping.
                    if (sourceMappingCollection.ElementAt(i).Is_Join)
                    {
                        if (string.IsNullOrEmpty(queryForDiffAndMatchForSummaryOnlyInSource.ToString()))
                        {
                            queryForDiffAndMatchForSummaryOnlyInSource.Append(sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInSource.Append(sourceColName);
                        }
                        else
                        {
                            queryForDiffAndMatchForSummaryOnlyInSource.Append("," + sourceColName + " as " + '"' + sourceMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInSource.Append("," + sourceColName);
                        }

                        if (string.IsNullOrEmpty(queryForDiffAndMatchForSummaryOnlyInTarget.ToString()))
                        {
                            queryForDiffAndMatchForSummaryOnlyInTarget.Append(targetColName + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInTarget.Append(targetColName);
                        }
                        else
                        {
                            queryForDiffAndMatchForSummaryOnlyInTarget.Append("," + targetColName + " as " + '"' + targetMappingCollection.ElementAt(i).Column_Name + '"');
                            queryForDiffAndMatchForResultOnlyInTarget.Append("," + targetColName);
                        }
                    }
                }
            }

            // With at least one key, each side gets a query that lists key values appearing more
            // than once, with their count as cnt. For example, source keys 1, 1 and 2 yield one
            // row, key 1 with cnt 2.
            if (sourceMappingCollection.Where(k => k.Is_Join == true).Count() > 0)
            {
                dataCompareModelQuery.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(queryForDiffAndMatchForSummaryOnlyInSource.ToString()) ? queryForDiffAndMatch.ToString() : queryForDiffAndMatchForSummaryOnlyInSource.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name
                    + " A GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInSource.ToString()) ? queryForDiffAndMatchForResult.ToString() : queryForDiffAndMatchForResultOnlyInSource.ToString()) + " HAVING count(*)>1";

                // Target twin of the query above, over the B alias and the target column names.
                dataCompareModelQuery.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(queryForDiffAndMatchForSummaryOnlyInTarget.ToString()) ? queryForDiffAndMatchTarget.ToString() : queryForDiffAndMatchForSummaryOnlyInTarget.ToString()) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name
                    + " B GROUP BY " + (string.IsNullOrEmpty(queryForDiffAndMatchForResultOnlyInTarget.ToString()) ? queryForDiffAndMatchTargetForResult.ToString() : queryForDiffAndMatchForResultOnlyInTarget.ToString()) + " HAVING count(*)>1";
            }
            else
            {
                // With no key column there is nothing to group by, so both duplicate queries are
                // set to empty strings.
                dataCompareModelQuery.DuplicateQuerySource = "";
                dataCompareModelQuery.DuplicateQueryTarget = "";
            }

            // Only the two duplicate properties are set on the returned object.
            return dataCompareModelQuery;
        }

    }
}
