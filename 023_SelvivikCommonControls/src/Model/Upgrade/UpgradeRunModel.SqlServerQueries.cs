/*
 * Builds SQL text that compares a source table (alias A) with a target table (alias B) and finds
 * duplicate rows; nothing is run here, and the returned Queries object carries the results. Each
 * method walks the source mapping collection by index and reads the target collection at the same
 * index, so entry i of both collections must describe the same column pair. Only entries marked
 * Is_Mapped or Is_Join are used, and every value is trimmed before it is compared, grouped or
 * shown. The duplicate methods group rows on the key columns. The comparison method also builds
 * only-in-A, only-in-B, difference and match queries, either joined on the key columns or through
 * set operations when no key can be used.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using System;
using System.Linq;
using System.Text;
namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        #region "Duplicate"



        /// <summary>
        /// Returns a pair of SQL Server queries listing key values that occur more than once in
        /// each table. Example: Id is a join column and Name is mapped; the source query becomes
        /// Select RTRIM(LTRIM(A."Id")) as "Id", COUNT(*) cnt from &lt;source table&gt; A GROUP BY
        /// RTRIM(LTRIM(A."Id")) HAVING count(*)&gt;1.
        /// </summary>
        public static Queries GenerateSqlServerDuplicateQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();

            // The output lists hold every used column with an "as" alias. They are filled in step
            // with the diff lists below, so they only ever differ by the aliases.
            StringBuilder outputColumnQuerySource = new StringBuilder("");
            StringBuilder outputColumnQueryTarget = new StringBuilder("");

            // Join-only lists. They collect just the Is_Join columns, which become the grouping
            // key of the duplicate queries.
            StringBuilder onlyJoinColumnQuerySource = new StringBuilder("");
            StringBuilder onlyJoinColumnQueryTarget = new StringBuilder("");


            // Same expressions without aliases. SQL Server does not accept a select alias in GROUP
            // BY, so the grouping clause needs the bare expression.
            StringBuilder diffOutputColumnQuerySource = new StringBuilder("");
            StringBuilder diffOutputColumnQueryTarget = new StringBuilder("");

            StringBuilder  diffJoinColumnQuerySource = new StringBuilder("");
            StringBuilder diffJoinColumnQueryTarget = new StringBuilder("");



            string sourceColumnName = "";
            string targetColumnName = "";
            string diffsourceColumnName = "";
            string difftargetColumnName = "";
            // The target collection is read with the same index i, so it must hold at least as
            // many entries as the source, in matching order.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
               var mappingSourceColumn= sourceMappingCollection.ElementAt(i);

                // Columns that are neither mapped nor join columns are skipped entirely, so they
                // add no comma, output column or key.
                if (mappingSourceColumn.Is_Mapped || mappingSourceColumn.Is_Join)
                {
              
                    // Column names are wrapped in double quotes as delimited identifiers. LTRIM
                    // and RTRIM strip spaces on both sides, so values that differ only by padding
                    // group together.
                    sourceColumnName = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    targetColumnName = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
                    diffsourceColumnName = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";

                    difftargetColumnName = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    // The comma goes before each item except the first one written, so the lists come
                    // out as "a,b,c".
                    if (outputColumnQuerySource.Length != 0)
                    {
                        outputColumnQuerySource.Append(",");
               
                        outputColumnQueryTarget.Append(",");
             
                        diffOutputColumnQuerySource.Append(",");
                      
                        diffOutputColumnQueryTarget.Append(",");
                    }
                    // The source side is aliased with its own source column name here, unlike the
                    // comparison query further down, which aliases both sides to the target name.
                    outputColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
               
                    outputColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    diffOutputColumnQuerySource.Append(diffsourceColumnName);
                 
                    diffOutputColumnQueryTarget.Append(difftargetColumnName);
                   
                  
                    // Key columns also go into the join-only lists, in the same order as they
                    // appear in the mapping collection.
                    if (mappingSourceColumn.Is_Join)
                    {
                        // These lists have no comma guard of their own, because join columns can
                        // be a subset of the written columns. An empty builder marks the first key
                        // column, and every later one is prefixed with a comma.
                        if (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()))
                        {
                            onlyJoinColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append(sourceColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQuerySource.Append("," + sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append("," + sourceColumnName);

                        }
                        if (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()))
                        {
                            onlyJoinColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append(targetColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQueryTarget.Append("," + targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append("," + targetColumnName);

                        }
                       
                    }
                }
            }

            // Duplicates are only looked for when at least one source entry is a join column.
            // Without a key, both queries are set to empty strings instead.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
               
                // The select list and the GROUP BY use the same key expressions in the same order.
                // The select side carries aliases and the GROUP BY side does not, and HAVING
                // count(*)>1 keeps only keys that occur more than once.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()) ? outputColumnQuerySource : onlyJoinColumnQuerySource) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                    (string.IsNullOrEmpty(diffJoinColumnQuerySource.ToString()) ? diffOutputColumnQuerySource : diffJoinColumnQuerySource)+ " HAVING count(*)>1";
                
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()) ? outputColumnQueryTarget : onlyJoinColumnQueryTarget) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + 
                    (string.IsNullOrEmpty(diffJoinColumnQueryTarget.ToString()) ? diffOutputColumnQueryTarget : diffJoinColumnQueryTarget)+ " HAVING count(*)>1";
            }
            else
            {
              
                // No join column exists, so no duplicate query is produced for either table.
                queries.DuplicateQuerySource = "";
         
                queries.DuplicateQueryTarget = ""; 
            }
           
            
            return queries;
        }


        /// <summary>
        /// SQLite counterpart of the SQL Server duplicate builder. Its structure, filtering and key
        /// handling are identical; only the trimming function differs.
        /// </summary>
        public static Queries GenerateSQLiteDuplicateQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries queries = new Queries();
            StringBuilder outputColumnQuerySource = new StringBuilder("");
            StringBuilder outputColumnQueryTarget = new StringBuilder("");

            StringBuilder onlyJoinColumnQuerySource = new StringBuilder("");
            StringBuilder onlyJoinColumnQueryTarget = new StringBuilder("");


          
            StringBuilder diffOutputColumnQuerySource = new StringBuilder("");
            StringBuilder diffOutputColumnQueryTarget = new StringBuilder("");

            StringBuilder diffJoinColumnQuerySource = new StringBuilder("");
            StringBuilder diffJoinColumnQueryTarget = new StringBuilder("");


            string sourceColumnName = "";
            string targetColumnName = "";
            string diffsourceColumnName = "";
            string difftargetColumnName = "";
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                var mappingSourceColumn = sourceMappingCollection.ElementAt(i);

                if (mappingSourceColumn.Is_Mapped || mappingSourceColumn.Is_Join)
                {
                    // SQLite has a single TRIM that removes leading and trailing spaces, so it
                    // replaces the nested RTRIM(LTRIM(...)) of the SQL Server version.
                    sourceColumnName = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColumnName = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    diffsourceColumnName = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";

                    difftargetColumnName = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    // The first column written gets no leading comma; each later one does, in all
                    // four lists at once.
                    if (outputColumnQuerySource.Length != 0)
                    {
                        outputColumnQuerySource.Append(",");
                       
                        outputColumnQueryTarget.Append(",");
                        
                        diffOutputColumnQuerySource.Append(",");
                        
                        diffOutputColumnQueryTarget.Append(",");

                     
                    }
                    outputColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                   
                    outputColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    diffOutputColumnQuerySource.Append(diffsourceColumnName);
                  
                    diffOutputColumnQueryTarget.Append(difftargetColumnName);
                  
                    
                    // Key columns go into the join-only lists that later form both the select list
                    // and the GROUP BY of the duplicate queries.
                    if(mappingSourceColumn.Is_Join)
                    {
                        if (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()))
                        {
                            onlyJoinColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append(sourceColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQuerySource.Append("," + sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append("," + sourceColumnName);
                        }
                        if (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()))
                        {
                            onlyJoinColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append(targetColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQueryTarget.Append("," + targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append("," + targetColumnName);

                        }
                       
                    }
                }
            }

            // The result has the same shape as the SQL Server version. It is empty strings when no
            // join column exists; otherwise it is grouped counts with HAVING count(*)>1 over the
            // trimmed key columns.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
               
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()) ? outputColumnQuerySource : onlyJoinColumnQuerySource) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                    (string.IsNullOrEmpty(diffJoinColumnQuerySource.ToString()) ? diffOutputColumnQuerySource : diffJoinColumnQuerySource) + " HAVING count(*)>1";
               
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()) ? outputColumnQueryTarget : onlyJoinColumnQueryTarget) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " +
                    (string.IsNullOrEmpty(diffJoinColumnQueryTarget.ToString()) ? diffOutputColumnQueryTarget : diffJoinColumnQueryTarget) + " HAVING count(*)>1";
            }
            else
            {
               
                queries.DuplicateQuerySource = "";
               
                queries.DuplicateQueryTarget = "";
            }

            return queries;
        }
        #endregion
        #region "SqlServer
        /// <summary>
        /// Builds the SQL Server comparison queries. When duplicateExist is true, key columns are
        /// not used for joining, and the method falls back to EXCEPT/INTERSECT over all used
        /// columns, which also changes what the duplicate queries group on.
        /// </summary>
        public static Queries GenerateSqlServerQueries(UpgradeRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection,bool duplicateExist)
        {
            Queries queries = new Queries();
            // Compared output lists. Both sides are aliased to the target column names, so rows
            // from A and B come out under the same headers.
            StringBuilder outputColumnQuerySource = new StringBuilder("");
            StringBuilder outputColumnQueryTarget = new StringBuilder("");

            // Preview lists alias each side with its own column names. They are only used as the
            // duplicate-query select list when no key columns were collected.
            StringBuilder previewOutputColumnQuerySource = new StringBuilder("");
            StringBuilder previewOutputColumnQueryTarget = new StringBuilder("");
            StringBuilder onlyJoinColumnQuerySource = new StringBuilder("");
            StringBuilder onlyJoinColumnQueryTarget = new StringBuilder("");

            // Tolerance predicates for columns with a nonzero Var_Percentage. dommatchquery joins
            // the within-tolerance tests with "and", and diffquery joins the over-tolerance tests
            // with "or".
            StringBuilder dommatchquery = new StringBuilder("");
            StringBuilder diffquery = new StringBuilder("");

            // joinQuery is the key-equality predicate between A and B. notJoinQuery and
            // allNotJoinQuery are the select lists for the difference and match queries.
            StringBuilder joinQuery = new StringBuilder("");
            StringBuilder notJoinQuery = new StringBuilder("");
            StringBuilder allNotJoinQuery = new StringBuilder("");

            StringBuilder diffOutputColumnQuerySource = new StringBuilder("");
            StringBuilder diffOutputColumnQueryTarget = new StringBuilder("");

            StringBuilder diffJoinColumnQuerySource = new StringBuilder("");
            StringBuilder diffJoinColumnQueryTarget = new StringBuilder("");



            string diffQuery;
            string matchQuery;


            // Checksum expressions over all exactly compared columns, one per side. They are
            // opened with the first written column and closed after the loop.
            StringBuilder stringBuilderChkSumSource= new StringBuilder("");
            StringBuilder stringBuilderChkSumTarget = new StringBuilder("");

            string sourceColumnName = "";
            string targetColumnName = "";
            string diffsourceColumnName = "";

            string difftargetColumnName = "";
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
               var mappingSourceColumn= sourceMappingCollection.ElementAt(i);

                // Skipped entries contribute nothing: no comma, no CASE column, no checksum term
                // and no key predicate.
                if (mappingSourceColumn.Is_Mapped || mappingSourceColumn.Is_Join)
                {
                    sourceColumnName = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    targetColumnName = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
                    diffsourceColumnName = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";

                    difftargetColumnName = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";
                    if (outputColumnQuerySource.Length != 0)
                    {
                        outputColumnQuerySource.Append(",");
                        previewOutputColumnQuerySource.Append(",");
                        outputColumnQueryTarget.Append(",");
                        previewOutputColumnQueryTarget.Append(",");
                        diffOutputColumnQuerySource.Append(",");
                        diffOutputColumnQueryTarget.Append(",");
                        notJoinQuery.Append(", ");
                        allNotJoinQuery.Append(", ");
                    }
                    else
                    {
                        // The checksum expression is opened with the first column written and
                        // closed once the loop has finished.
                        stringBuilderChkSumSource.Append("CHECKSUM(0");
                        stringBuilderChkSumTarget.Append("CHECKSUM(0");
                    }
                    // The aliases use the target column name on both sides. EXCEPT and INTERSECT
                    // take their column names from the first query and pair columns by position,
                    // so the two lists must stay in the same order.
                    outputColumnQuerySource.Append(sourceColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    outputColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    previewOutputColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    previewOutputColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    diffOutputColumnQuerySource.Append(diffsourceColumnName);
                    diffOutputColumnQueryTarget.Append(difftargetColumnName);
                    string notjoinoutputquerysource = string.Empty;
                    string notjoinallquerysource = string.Empty;
                    // Exact columns (Var_Percentage 0) display the source value when both sides
                    // are equal as VARCHAR(MAX). Otherwise they display a two-line text with
                    // 'Pre-Connection' (source) and 'Post-Connection' (target) separated by CR LF.
                    if (mappingSourceColumn.Var_Percentage == 0)
                    {
                        notjoinoutputquerysource = "CASE WHEN CONVERT(VARCHAR(MAX)," + sourceColumnName + ") = CONVERT(VARCHAR(MAX)," + targetColumnName + ") THEN " + sourceColumnName + " ELSE 'Pre-Connection: '  + " + sourceColumnName + " + CHAR(13) + CHAR(10) + 'Post-Connection: '  + " +
                            targetColumnName + " END as " + targetMappingCollection.ElementAt(i).Column_Name;

                        // In the match query an exact column just shows the trimmed source value
                        // under the target name, because matched rows already have equal
                        // checksums.
                        notjoinallquerysource = sourceColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        // Match-query cell for a variance column. Variance is
                        // abs(round((|A|-|B|)/|A|*100, 2)). For example, with decimal values
                        // 200.00 and 190.00 it is 5, so with Var_Percentage 10 the cell shows the
                        // Pre/Post text plus 'Variance:' and 'Allowed Variance: 10'. If the
                        // variance is over the limit the cell shows 'NA', and if either side is
                        // zero or null it is NULL.
                        notjoinallquerysource = " CASE WHEN (abs(" + sourceColumnName + ")!=0  and abs(" + sourceColumnName + ") is not null  and abs(" + targetColumnName + ")!=0 and abs(" + targetColumnName + ") is not null)   then CASE WHEN abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)) <=" + mappingSourceColumn.Var_Percentage + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + sourceColumnName + ") = CONVERT(VARCHAR(MAX)," + targetColumnName + ") THEN " + sourceColumnName + " ELSE 'Pre-Connection: '  + " + sourceColumnName + " + CHAR(13) + CHAR(10) + 'Post-Connection: '  + " + targetColumnName + "+ CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)))+ CHAR(13) + CHAR(10) + 'Allowed Variance: " + mappingSourceColumn.Var_Percentage + "' END else 'NA' END END as " + targetMappingCollection.ElementAt(i).Column_Name ;
                        // Difference-query cell for a variance column. It is the same expression
                        // with the test reversed to "> Var_Percentage", so the Pre/Post/Variance
                        // text appears for values outside the tolerance and 'NA' appears for
                        // values inside it.
                        notjoinoutputquerysource = " CASE WHEN (abs(" + sourceColumnName + ")!=0  and abs(" + sourceColumnName + ") is not null  and abs(" + targetColumnName + ")!=0 and abs(" + targetColumnName + ") is not null)   then CASE WHEN abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)) > " + mappingSourceColumn.Var_Percentage + " THEN CASE WHEN CONVERT(VARCHAR(MAX)," + sourceColumnName + ") = CONVERT(VARCHAR(MAX)," + targetColumnName + ") THEN " + sourceColumnName + " ELSE 'Pre-Connection: '  + " + sourceColumnName + " + CHAR(13) + CHAR(10) + 'Post-Connection: '  + " + targetColumnName + "+ CHAR(13) + CHAR(10)  +'Variance:'+CONVERT(VARCHAR(MAX),abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)))+ CHAR(13) + CHAR(10) + 'Allowed Variance: " + mappingSourceColumn.Var_Percentage + "' END else 'NA' END END  as " + targetMappingCollection.ElementAt(i).Column_Name ;


                    }
                       
                    // Both select lists got their comma earlier in this pass, so each CASE or
                    // plain expression lands in its own slot, in the same order as the other
                    // lists.
                    notJoinQuery.Append(notjoinoutputquerysource);
                   
                    allNotJoinQuery.Append(notjoinallquerysource);

                    if (mappingSourceColumn.Var_Percentage == 0)
                    {
                        // Only columns compared exactly (Var_Percentage 0) go into the checksum.
                        // Columns with an allowed variance are checked by the percentage test
                        // instead, so small numeric drifts don't change the checksum.
                        // Each per-column CHECKSUM is cast to BIGINT before the values are added
                        // together. This keeps the sum of several int checksums from overflowing
                        // int.
                        stringBuilderChkSumSource.Append(" + CAST(CHECKSUM(" + sourceColumnName + ") as BIGINT)");
                        stringBuilderChkSumTarget.Append(" + CAST(CHECKSUM(" + targetColumnName + ") as BIGINT)");
                    }
                    // Join columns only become keys while duplicateExist is false. If key values
                    // may repeat, the method uses the set-based branch below, and these builders
                    // stay empty.
                    if (mappingSourceColumn.Is_Join && !duplicateExist)
                    {
                        if (!string.IsNullOrEmpty(joinQuery.ToString()))
                        {
                            joinQuery.Append(" and ");
                        }
                        // Keys are compared as VARCHAR(MAX), and ISNULL turns a null into a single
                        // space. Without it, NULL = NULL would be unknown and rows with null keys
                        // would never pair up.
                        joinQuery.Append("CONVERT(VARCHAR(MAX),ISNULL(" + sourceColumnName + ",' ')) = CONVERT(VARCHAR(MAX),ISNULL(" + targetColumnName + ",' '))");

                        // An empty builder marks the first key column. Later ones get a leading
                        // comma, keeping the select list and the GROUP BY list aligned.
                        if(string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()))
                        {
                            onlyJoinColumnQuerySource.Append(sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append(sourceColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQuerySource.Append("," + sourceColumnName + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQuerySource.Append("," + sourceColumnName);
                        }
                        if (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()))
                        {
                            onlyJoinColumnQueryTarget.Append(targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append(targetColumnName);
                        }
                        else
                        {
                            onlyJoinColumnQueryTarget.Append("," + targetColumnName + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            diffJoinColumnQueryTarget.Append("," + targetColumnName);

                        }
                    }
                    else  if(mappingSourceColumn.Var_Percentage != 0)
                    {
                        // A row is within tolerance only if both values are nonzero and non-null
                        // and the variance is at most Var_Percentage. The diff form requires
                        // nonzero, non-null values and a variance above the limit, so a zero or
                        // null on either side makes both tests false.
                        string wehenstestmatch = "  (abs(" + sourceColumnName + ")!=0  and abs(" + sourceColumnName + ") is not null  and abs(" + targetColumnName + ")!=0 and abs(" + targetColumnName + ") is not null)   and abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)) <=" + mappingSourceColumn.Var_Percentage ;
                        string wehenstestdiff = " (abs(" + sourceColumnName + ")!=0  and abs(" + sourceColumnName + ") is not null  and abs(" + targetColumnName + ")!=0 and abs(" + targetColumnName + ") is not null)   and abs(Round(((abs(" + sourceColumnName + ")-abs(" + targetColumnName + "))/abs(" + sourceColumnName + "))*100,2)) > " + mappingSourceColumn.Var_Percentage;
                        // Within-tolerance tests are combined with "and", so a row counts as
                        // matched only when every variance column passes.
                        if (!string.IsNullOrEmpty(dommatchquery.ToString()))
                        {
                            dommatchquery.Append(" and ");
                        }
                        dommatchquery.Append(" " + wehenstestmatch + "  ");
                        // Over-tolerance tests are combined with "or", so a single variance column
                        // outside its limit is enough to mark the row as different.
                        if (!string.IsNullOrEmpty(diffquery.ToString()))
                        {
                            diffquery.Append(" or ");
                        }
                        diffquery.Append(" " + wehenstestdiff + " ");


                    }
                    
                }
            }
            // Closes the CHECKSUM(0 ... opened for the first column. With no exact columns, each
            // side is CHECKSUM(0), so the two are always equal and only the tolerance tests can
            // flag a difference.
            stringBuilderChkSumSource.Append(")");
            stringBuilderChkSumTarget.Append(")");
            // diffQuery and matchQuery are the two outcomes of the same checksum comparison. The
            // later WHERE clauses combine them with the join and tolerance predicates.
            diffQuery = stringBuilderChkSumSource.ToString() + " != " + stringBuilderChkSumTarget.ToString();
            matchQuery = stringBuilderChkSumSource.ToString() + "= " + stringBuilderChkSumTarget.ToString();

            // Keyed comparison. It needs at least one join column and duplicateExist false, which
            // also guarantees that joinQuery is non-empty here.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && !duplicateExist)
            {
                // NOT EXISTS over the key predicate gives rows of A with no B row sharing the
                // trimmed key, and OnlyBQuery mirrors it the other way round.
                queries.OnlyAQuery = "Select " + outputColumnQuerySource.ToString() + " from " + dataCompareModel.Source_Table_Name + " A where not exists " +
                    "(Select 1 from " + dataCompareModel.Target_Table_Name + " B where " + joinQuery.ToString() + ")";
                queries.OnlyBQuery = "Select " + outputColumnQueryTarget + " from " + dataCompareModel.Target_Table_Name + " B where not exists " +
                    "(Select 1 from " + dataCompareModel.Source_Table_Name + " A where " + joinQuery.ToString() + ")";

                // Some non-key columns carry a variance. Differences and matches then combine the
                // per-column tolerance tests with the checksum over the exact columns.
                if(!string.IsNullOrEmpty(dommatchquery.ToString()))
                {
                    // The comma join filtered by joinQuery acts as an inner join on the keys. A
                    // pair is different when any variance column exceeds its limit or the
                    // exact-column checksums differ.
                    queries.DifferenceQuery = "Select " + notJoinQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery + " and ("+diffquery.ToString()+" or "+diffQuery+")";
                    // A pair is matched only when every variance column is within its limit and
                    // the exact-column checksums are equal. A zero or null in a variance column
                    // keeps the pair out of this result.
                    queries.MatchedQuery = "Select " + allNotJoinQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery + " and ("+dommatchquery.ToString()+" and "+ matchQuery +")";
                }
                else
                {
                    
                    // With no variance columns, checksum inequality on key-matched pairs alone
                    // decides the difference, and equality decides the match.
                    queries.DifferenceQuery = "Select " + notJoinQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery + " and " + diffQuery;
                    queries.MatchedQuery = "Select " + allNotJoinQuery.ToString() + " from " + dataCompareModel.Source_Table_Name + " A," + dataCompareModel.Target_Table_Name + " B where " + joinQuery + " and " + matchQuery;
                }
             

                // Join columns were collected in this branch, so the duplicate queries group on
                // the trimmed key columns and list their counts.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString()) ? previewOutputColumnQuerySource : onlyJoinColumnQuerySource) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                     (string.IsNullOrEmpty(diffJoinColumnQuerySource.ToString()) ? diffOutputColumnQuerySource : diffJoinColumnQuerySource)+ " HAVING count(*)>1";
              
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()) ? previewOutputColumnQueryTarget : onlyJoinColumnQueryTarget) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name +
                    " B GROUP BY " + (string.IsNullOrEmpty(diffJoinColumnQueryTarget.ToString()) ? diffOutputColumnQueryTarget: diffJoinColumnQueryTarget) + " HAVING count(*)>1";
            }
            else
            {
                // Set-based comparison, used when there is no join column or duplicates were
                // reported. Whole rows of used columns are compared by position.
                string except = "except";
                string intersect = "intersect";
                // EXCEPT returns the distinct source rows that have no identical target row, and
                // the next query does the reverse. Both sides must list the same number of columns
                // in the same order, which the shared loop ensures.
                queries.OnlyAQuery = "Select " + outputColumnQuerySource.ToString() + " from " + dataCompareModel.Source_Table_Name + " A " + except + " Select " + outputColumnQueryTarget + " from " + dataCompareModel.Target_Table_Name + " B";

                queries.OnlyBQuery = "Select " + outputColumnQueryTarget + " from " + dataCompareModel.Target_Table_Name + " B " + except + " Select " + outputColumnQuerySource.ToString() + " from " + dataCompareModel.Source_Table_Name + " A";
                // Without a key, a changed row cannot be paired with its counterpart, so no
                // difference query is produced. A changed row shows up in both only-in queries
                // instead.
                queries.DifferenceQuery = "";
                // INTERSECT returns the distinct rows present in both tables with every used
                // column equal.
                queries.MatchedQuery = "Select " + outputColumnQuerySource.ToString() + " from " + dataCompareModel.Source_Table_Name + " A " + intersect + " Select " + outputColumnQueryTarget + " from " + dataCompareModel.Target_Table_Name + " B";


                // Here the join-only lists are empty, because keys are only collected when
                // duplicateExist is false and a join column exists. The duplicate queries
                // therefore fall back to the preview and diff lists and group on every used
                // column, finding fully identical rows.
                queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQuerySource.ToString())?previewOutputColumnQuerySource :onlyJoinColumnQuerySource)+ ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Source_Table_Name + " A GROUP BY " +
                    (string.IsNullOrEmpty(diffJoinColumnQuerySource.ToString()) ? diffOutputColumnQuerySource : diffJoinColumnQuerySource) + " HAVING count(*)>1";
                queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(onlyJoinColumnQueryTarget.ToString()) ? previewOutputColumnQueryTarget : onlyJoinColumnQueryTarget) + ", " + "COUNT(*) cnt" + " from " + dataCompareModel.Target_Table_Name + " B GROUP BY " +
                    (string.IsNullOrEmpty(diffJoinColumnQueryTarget.ToString()) ? diffOutputColumnQueryTarget : diffJoinColumnQueryTarget) + " HAVING count(*)>1";
            }

            // Every property set above is filled on both branches, with DifferenceQuery left as an
            // empty string in the set-based case.
            return queries;
        }
        #endregion
    }
}
