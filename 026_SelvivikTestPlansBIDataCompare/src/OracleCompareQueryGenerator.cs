/*
 * Generates Oracle SQL text that compares a source table with a target table and returns the
 * statements in a Queries object. Both methods walk the two mapping collections by index, pairing
 * source column i with target column i, and use only pairs whose source entry is flagged as mapped
 * or join. One pass builds many comma-separated fragments: select lists, group lists, hash
 * expressions, key conditions and row-numbering lists. GenerateQueries then picks one of three
 * query shapes, depending on whether any join column exists and whether duplicates were reported.
 * GenerateDuplicateQueries repeats the walk and only produces the two duplicate-count statements.
 * Every fragment is a local variable, so calls share no state.
 */
using System;
using System.Linq;
using System.Text;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Builds query text only and runs nothing; table names from the model go into the SQL
    /// unchanged, while column names are wrapped in double quotes.
    /// </summary>
    public class OracleCompareQueryGenerator : ICompareQueryGenerator
    {
      
        /// <summary>
        /// Fills all six query properties. Target column i is read for every qualifying source
        /// column i, so the target collection needs at least as many entries as the highest
        /// qualifying source index, or ElementAt throws. duplicateExist only matters when a join
        /// column exists: without join columns the set-operator branch runs whatever its value.
        /// </summary>
        public Queries GenerateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection,bool duplicateExist)
        {
            var Queries = new Queries();
            // select and select2 end up with the same source expressions, and select1 and select3
            // with the same target expressions; the copies serve as fallbacks for the duplicate
            // queries.
            var select = new StringBuilder("");
            var select1 = new StringBuilder("");
            var select2 = new StringBuilder("");
            var select3 = new StringBuilder("");
            var diff_select = new StringBuilder("");
            var matched_select = new StringBuilder("");
            var source_select_dup = new StringBuilder("");
            var target_select_dup = new StringBuilder("");
            var source_group_match = new StringBuilder("");
            var target_group_match = new StringBuilder("");
            var source_group_dup = new StringBuilder("");
            var target_group_dup = new StringBuilder("");
            // Collects one key-equality condition per join column, joined with " and ". The same
            // text is used in NOT EXISTS subqueries and in the join of the paired queries.
            var where_clause = new StringBuilder("");
            string diffCompare = "";
            string matchedCompare = "";
            // Holds a single ORA_HASH over the concatenated per-column hashes, which lets a whole
            // row be compared with one inequality.
            var source_hash = new StringBuilder("");
            var target_hash = new StringBuilder("");
            string srcFlatten ="";
            string tgtFlatten="";
            string source_flatten = "";
            string target_flatten = "";
            // The Group lists hold join columns and are used as PARTITION BY. The other two hold
            // non-join mapped columns and are used as ORDER BY when numbering duplicate rows.
            string partBy4DiffQueryGroup = "";
            string partBy4DiffQueryGroupTgt = "";
            string partBy4DiffQuery = "";
            string partBy4DiffQueryTgt = "";
            // These start as " select ", and that exact value is checked later to tell whether the
            // first column has been added yet, which decides if a leading comma is needed.
            string finalQuerySourceInd =" select ";
            string finalQuerySourcecolumns = " select ";
            string finalQueryTargetColumns = " select ";
        
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn sourceColumn = sourceMappingCollection.ElementAt(i);
                //Mapping Columns Query will generated only for Mapped and Join Columns
                if ((sourceColumn.Is_Mapped || sourceColumn.Is_Join))
                {
                    // srcFlatten/tgtFlatten may be wrapped in a cast further down.
                    // source_flatten/target_flatten always stay plain TRIM expressions for the
                    // GROUP BY lists.
                    srcFlatten = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    tgtFlatten = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    source_flatten = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    target_flatten = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
            
                    // All builders advance together, so the length of select alone decides the
                    // separator for every one of them. With columns X and Y the hash grows to
                    // ORA_HASH(ORA_HASH(TRIM(A."X"))||ORA_HASH(TRIM(A."Y"))) once the closing
                    // parenthesis is added after the loop.
                    if (select.Length != 0)
                    {
                       select.Append(",");
                       select1.Append(",");
                       select2.Append(",");
                       select3.Append(",");
                       source_group_match.Append(",");
                       target_group_match.Append(",");
                       diff_select.Append(", ");
                       matched_select.Append(", ");
                       source_hash.Append("||");
                       target_hash.Append("||");
                    }
                    else
                    {
                        source_hash.Append("ORA_HASH(");
                        target_hash.Append("ORA_HASH(");
                    }

                    // Built before the cast step, so it uses the uncast TRIM expressions. Equal
                    // values show the target as text. Otherwise the cell shows "Src: " and "Tgt:"
                    // on two lines, each value cut to its first 1950 characters.
                    if (finalQuerySourceInd != " select ")
                    {
                        finalQuerySourceInd = finalQuerySourceInd + ",Decode(" + srcFlatten + "," + tgtFlatten + ",to_char(" + tgtFlatten + "),'Src: '||substr(" + srcFlatten + ",1,1950)||chr(10)||'Tgt:'||substr(" + tgtFlatten + ",1,1950)) as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }
                    else
                    {
                        finalQuerySourceInd = finalQuerySourceInd + "Decode(" + srcFlatten + "," + tgtFlatten + ",to_char(" + tgtFlatten + "),'Src: '||substr(" + srcFlatten + ",1,1950)||chr(10)||'Tgt:'||substr(" + tgtFlatten + ",1,1950)) as " + targetMappingCollection.ElementAt(i).Column_Name;
                    }

                    // Plain column lists used by the CTE-based only-in-A and only-in-B queries.
                    // They read the CTE columns, which carry the original column names as aliases.
                    if (finalQuerySourcecolumns != " select ")
                    {
                        finalQuerySourcecolumns = finalQuerySourcecolumns + ",A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        finalQuerySourcecolumns = finalQuerySourcecolumns + "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                        
                    if (finalQueryTargetColumns != " select ")
                    {
                        finalQueryTargetColumns = finalQueryTargetColumns + ",B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    else
                    {
                        finalQueryTargetColumns = finalQueryTargetColumns + "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                    }
                    

                   // Data types are compared case-insensitively. When they differ, both sides are
                   // cast to varchar2(4000), so every expression built below compares the two
                   // values as text.
                   if (sourceMappingCollection.ElementAt(i).DataType.ToLower() != targetMappingCollection.ElementAt(i).DataType.ToLower())
                        {
                            srcFlatten="cast(" + srcFlatten + " as varchar2(4000))";
                            tgtFlatten="cast(" + tgtFlatten + " as varchar2(4000))";
                        }

                    // The alias keeps the original column name. This lets the CTE queries in the
                    // duplicate branch refer to A."col" and B."col" again against the numbered row
                    // sets.
                    select.Append( srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    select1.Append( tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    select2.Append( srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    select3.Append( tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                    source_group_match.Append(source_flatten);
                    target_group_match.Append(target_flatten);
                    string diffValues = string.Empty;
                    // DECODE returns the source value when both sides match (Oracle's DECODE
                    // treats two nulls as equal). Otherwise it returns a labelled two-line text
                    // with the source value and the target value.
                    diffValues = "Decode(" + srcFlatten + "," + tgtFlatten + "," + srcFlatten + ",'Source Report: ' ||" + srcFlatten + 
                                "||chr(10)||'Target Report/Query: ' ||" + tgtFlatten + ") as " + targetMappingCollection.ElementAt(i).Column_Name;

                    string matchedValues = string.Empty;
                     // The matched list shows the source value under the target column's name,
                     // because in matched rows the two sides are equal by hash.
                     matchedValues = srcFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";

                     diff_select.Append(diffValues);
                     matched_select.Append(matchedValues);
                     // Hashing each column separately before concatenating keeps the combined row
                     // hash working on cast and uncast expressions alike.
                     source_hash.Append( "ORA_HASH(" + srcFlatten + ")");
                    target_hash.Append( "ORA_HASH(" + tgtFlatten + ")");

                    // Join columns act as row keys: they feed the partition list, the key
                    // conditions and the duplicate grouping. Other mapped columns only feed the
                    // ordering list used to number duplicates.
                    if (sourceColumn.Is_Join)
                    {
                            if (partBy4DiffQueryGroup !="")
                            {
                                partBy4DiffQueryGroup = partBy4DiffQueryGroup + ",A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                            else
                            {
                                partBy4DiffQueryGroup = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                       
                          if (partBy4DiffQueryGroupTgt !="")
                            {
                            partBy4DiffQueryGroupTgt = partBy4DiffQueryGroupTgt + ",B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                            else
                            {
                            partBy4DiffQueryGroupTgt = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                          
                          if(!string.IsNullOrEmpty(where_clause.ToString())) { where_clause.Append(" and "); }
                          // NVL maps nulls to a single space, so a key that is null on both sides
                          // still matches. Casting both sides to varchar2 lets keys of different
                          // types compare as text. For key ID this yields NVL(cast(TRIM(A."ID") as
                          // varchar2(4000)),' ') = NVL(cast(TRIM(B."ID") as varchar2(4000)),' ').
                          where_clause.Append(" NVL(cast(" + srcFlatten + " as varchar2(4000)),' ') =  NVL(cast(" + tgtFlatten + " as varchar2(4000)),' ')");

                            // The first join column goes in without a leading comma, and later
                            // ones are prefixed with one. The select and group lists grow in step
                            // so that their columns line up.
                            if (string.IsNullOrEmpty(source_select_dup.ToString()))
                            {
                                source_select_dup.Append(srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                source_group_dup.Append(srcFlatten);
                            }
                            
                            else 
                            {
                                source_select_dup.Append("," + srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                                source_group_dup.Append("," + srcFlatten);
                            }

                           if (string.IsNullOrEmpty(target_select_dup.ToString()))
                            {
                                target_select_dup.Append(tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                target_group_dup.Append(tgtFlatten);
                            }
                            
                           else 
                            {
                                target_select_dup.Append("," + tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                                target_group_dup.Append("," + tgtFlatten);
                            }

                    } 
                    else
                    {   
                    
                             if (partBy4DiffQuery !="")
                            {
                                partBy4DiffQuery = partBy4DiffQuery + ",A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                            else
                            {
                                partBy4DiffQuery = "A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                       
                          if (partBy4DiffQueryTgt !="")
                            {
                            partBy4DiffQueryTgt = partBy4DiffQueryTgt + ",B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";
                            }
                            else
                            {
                            partBy4DiffQueryTgt = "B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"";  
                            }
                    }
                 }
            }
            // Closes the outer ORA_HASH that was opened on the first qualifying column.
            source_hash.Append(")");
            target_hash.Append(")");
            // Rows are considered different when their combined hashes differ and matched when
            // they are equal. Individual column values are not compared here.
            diffCompare = source_hash +"!= " + target_hash ;
            matchedCompare=source_hash +"= " + target_hash ;

            // Keys exist and no duplicates were reported, so source and target rows can be paired
            // directly on the key conditions.
            if (sourceMappingCollection.Where(k => k.Is_Join).Any() && !duplicateExist)
            {
                // Returns source rows that have no target row with all the same join keys.
                // OnlyBQuery is the mirror image for the target.
                Queries.OnlyAQuery = "Select "+ select +" from "+ dataCompareModel.Source_Table_Name +" A where not exists (Select 1 from "+ dataCompareModel.Target_Table_Name +" B where "+ where_clause +")";
                Queries.OnlyBQuery = "Select " + select1 +" from "+dataCompareModel.Target_Table_Name+ " B where not exists (Select 1 from "+dataCompareModel.Source_Table_Name+" A where "+where_clause+")";
                // Joins the two tables on the keys and keeps the pairs whose row hashes differ.
                // Each output column shows either the common value or the labelled source/target
                // pair.
                Queries.DifferenceQuery = "Select "+ diff_select +" from " + dataCompareModel.Source_Table_Name +" A,"+ dataCompareModel.Target_Table_Name+" B where "+where_clause +" and "+diffCompare;
                Queries.MatchedQuery = "Select "+ matched_select + " from "+ dataCompareModel.Source_Table_Name +" A,"+dataCompareModel.Target_Table_Name+" B where " + where_clause +" and "+matchedCompare;
                // Groups on the join columns, so any key that appears more than once is listed
                // with its count. A join column exists in this branch, so the key lists are always
                // non-empty here.
                Queries.DuplicateQuerySource = "Select "+ (string.IsNullOrEmpty(source_select_dup.ToString())? select2  : source_select_dup )+ ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(source_group_dup.ToString())? source_group_match  : source_group_dup) + " HAVING count(*)>1";
                Queries.DuplicateQueryTarget = "Select "+ (string.IsNullOrEmpty(target_select_dup.ToString()) ? select3  : target_select_dup )+", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name+ " B GROUP BY "+  (string.IsNullOrEmpty(target_group_dup.ToString())? target_group_match  : target_group_dup)+" HAVING count(*)>1";
            }
            else if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0 && duplicateExist == true)
            {
      // Duplicate keys would multiply under a plain join: two source and two target rows for ID 5
      // give four pairs. ROW_NUMBER numbers the rows within each key, ordered by the non-join
      // columns, or by the keys themselves if there are none. This gives row_num 1 and 2 on each
      // side, which pairs them one to one.
      string sourceflatten = "with src as (select * from (Select " + select + ",ROW_NUMBER() OVER(PARTITION BY " + partBy4DiffQueryGroup + " ORDER BY " + (partBy4DiffQuery != "" ? partBy4DiffQuery : partBy4DiffQueryGroup) + ") as row_num from " + dataCompareModel.Source_Table_Name + " A) s),";
                string targetflatten = "tgt as (select * from (Select " + select1 + ",ROW_NUMBER() OVER(PARTITION BY " + partBy4DiffQueryGroupTgt + " ORDER BY " + (partBy4DiffQueryTgt != "" ? partBy4DiffQueryTgt : partBy4DiffQueryGroupTgt) + ") as row_num from " + dataCompareModel.Target_Table_Name + " B) t)";
                   
      // Pairs rows that have equal keys and equal row numbers, then keeps those whose hashes
      // differ. The matched query below uses the same Decode columns with an equal-hash test.
      Queries.DifferenceQuery = sourceflatten + targetflatten+" " + finalQuerySourceInd +" from SRC A,TGT B where A.row_num=B.row_num and " + where_clause+" and "+diffCompare;
      Queries.MatchedQuery =sourceflatten + targetflatten+" " + finalQuerySourceInd +" from SRC A,TGT B where A.row_num=B.row_num and " + where_clause+" and " +matchedCompare;

      // Checks only the key conditions, not row_num, so a numbered source row counts as only-in-A
      // just when its key is absent from the target entirely.
      Queries.OnlyAQuery = sourceflatten + targetflatten +" " +finalQuerySourcecolumns +" from SRC A where not exists (Select 1 from TGT B where " + where_clause+")";

      Queries.OnlyBQuery =sourceflatten + targetflatten +" "+ finalQueryTargetColumns  +" from TGT B where not exists (Select 1 from SRC A where " + where_clause+")" ;

      Queries.DuplicateQuerySource = "Select "+ (string.IsNullOrEmpty(source_select_dup.ToString()) ? select2  : source_select_dup )+ ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(source_group_dup.ToString()) ? source_group_match  : source_group_dup) + " HAVING count(*)>1";
      Queries.DuplicateQueryTarget = "Select "+ (string.IsNullOrEmpty(target_select_dup.ToString())? select3  : target_select_dup )+", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name+ " B GROUP BY "+  (string.IsNullOrEmpty(target_group_dup.ToString()) ? target_group_match  : target_group_dup)+" HAVING count(*)>1";
            }
            else
            {   
                // No join columns: the rows are compared as whole trimmed tuples with Oracle set
                // operators. These pair columns by position and return distinct rows.
                string minusClause = "minus";
                string intersectClause = "intersect";
                // Source rows with no identical row in the target. OnlyBQuery reverses the
                // operands.
                Queries.OnlyAQuery = "Select " + select +" from " + dataCompareModel.Source_Table_Name+ " A "+ minusClause +" Select " + select1 +  " from "+dataCompareModel.Target_Table_Name+ " B";
        Queries.OnlyBQuery = "Select " + select1 +  " from "+dataCompareModel.Target_Table_Name+ " B "+minusClause +" Select " + select +" from " + dataCompareModel.Source_Table_Name+ " A";
                if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
                {
                    Queries.DifferenceQuery = "Select "+ diff_select +" from " + dataCompareModel.Source_Table_Name +" A,"+ dataCompareModel.Target_Table_Name+" B where "+where_clause +" and "+diffCompare;
                }
                else
                {
                // With no key columns, rows cannot be paired, so no difference query is produced.
                Queries.DifferenceQuery = "";
                }

                // INTERSECT returns the full rows that appear in both tables.
                Queries.MatchedQuery = "Select " + select +" from " + dataCompareModel.Source_Table_Name+ " A " + intersectClause +" Select " + select1 +" from "+dataCompareModel.Target_Table_Name+ " B";
                // With no join columns, the duplicate queries fall back to grouping on every
                // mapped column, so they report rows repeated in full.
                Queries.DuplicateQuerySource = "Select "+ (string.IsNullOrEmpty(source_select_dup.ToString()) ? select2  : source_select_dup )+ ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(source_group_dup.ToString()) ? source_group_match  : source_group_dup) + " HAVING count(*)>1";
                Queries.DuplicateQueryTarget = "Select "+ (string.IsNullOrEmpty(target_select_dup.ToString())? select3  : target_select_dup )+", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name+ " B GROUP BY "+  (string.IsNullOrEmpty(target_group_dup.ToString())? target_group_match  : target_group_dup)+" HAVING count(*)>1";
            }
            return Queries;
        }

        /// <summary>
        /// Repeats the column walk without the data-type cast step and fills only the two
        /// duplicate-count properties. The other Queries properties keep their default values.
        /// </summary>
        public Queries GenerateDuplicateQueries(DataCompareModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            var Queries = new Queries();
            var select = new StringBuilder("");
            var select1 = new StringBuilder("");
            var source_select_dup = new StringBuilder("");
            var target_select_dup = new StringBuilder("");
            var source_flattern = new StringBuilder("");
            var target_flattern = new StringBuilder("");
            var source_prepare_dup = new StringBuilder("");
            var target_prepare_dup = new StringBuilder("");
            string srcFlatten = "";
            string tgtFlatten = "";
            string source_flatten = "";
            string target_flatten = "";

            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn sourceColumn = sourceMappingCollection.ElementAt(i);
                //Mapping Columns Query will generated only for Mapped and Join Columns
                if ((sourceColumn.Is_Mapped || sourceColumn.Is_Join))
                {
                    srcFlatten = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    tgtFlatten = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    source_flatten = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    target_flatten = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";
                    // As in GenerateQueries, the length of select alone decides the separator for
                    // all four full-row builders.
                    if (select.Length != 0)
                    {
                        select.Append(",");
                        select1.Append(",");
                        source_flattern.Append(",");
                        target_flattern.Append(",");
                    }

                    select.Append(srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    select1.Append(tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    source_flattern.Append(source_flatten);
                    target_flattern.Append(target_flatten);

                    // Only join columns feed the key-based select and GROUP BY lists. The first
                    // one gets no leading comma.
                    if (sourceColumn.Is_Join)
                    {
                        if (string.IsNullOrEmpty(source_select_dup.ToString()))
                        {
                            source_select_dup.Append(srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            source_prepare_dup.Append(srcFlatten);
                        }

                        else
                        {
                            source_select_dup.Append("," + srcFlatten + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            source_prepare_dup.Append("," + srcFlatten);
                        }

                        if (string.IsNullOrEmpty(target_select_dup.ToString()))
                        {
                            target_select_dup.Append(tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            target_prepare_dup.Append(tgtFlatten);
                        }

                        else
                        {
                            target_select_dup.Append("," + tgtFlatten + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            target_prepare_dup.Append("," + tgtFlatten);
                        }
                    }
                }
            }

            // With a join column present, the key lists are non-empty, so both queries group by
            // the keys and return every key with a count above one.
            if (sourceMappingCollection.Where(k => k.Is_Join).Count() > 0)
            {
                Queries.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(source_select_dup.ToString()) ? select : source_select_dup) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A GROUP BY " + (string.IsNullOrEmpty(source_prepare_dup.ToString()) ? source_flattern : source_prepare_dup) + " HAVING count(*)>1";
                Queries.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(target_select_dup.ToString()) ? select1 : target_select_dup) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B GROUP BY " + (string.IsNullOrEmpty(target_prepare_dup.ToString()) ? target_flattern : target_prepare_dup) + " HAVING count(*)>1";

            }
            else 
            {
                // Without join columns no duplicate check is generated, and both statements are
                // set to empty strings.
                Queries.DuplicateQuerySource = "";
                Queries.DuplicateQueryTarget = "";
            }
            return Queries;
        }

    }     
}
