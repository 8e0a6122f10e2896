/*
 * Builds the logical SQL text for subject-area test runs. Each test type selected in the current
 * step's parameters becomes one or more run items, and each run item holds a query generated from
 * dimension folders and fact folders. CreateLogicalQueriesforSubjectArea pairs the folders
 * according to the test type and hands each pairing to a query builder. The three builders shown
 * follow one pattern: strip a surrounding double quote from each name, emit quoted column
 * references with aliases s_0, s_1 and so on, drop the trailing comma, wrap the list in Select ...
 * FROM the run item's subject area, and append a row limit for the Twelve_C model. The builders
 * read Test_Plan.BIModel.ModelVersion and the run item's SubjectArea_Item, so callers set that
 * item before building the query.
 */
using System;
using System.Linq;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Returns one run item per generated query. Items are ordered first by the selected test
        /// types and then by the order of the two input collections. Both collections hold folders
        /// whose Parent is a subject area and whose Children are columns carrying Is_Selected. A
        /// test type that the switch does not handle adds nothing, and with no selected types the
        /// result is empty.
        /// </summary>
        private SubjectAreaRunItemCollection CreateLogicalQueriesforSubjectArea(SubjectAreaItemCollection DimensionOnly_Collection_SA, SubjectAreaItemCollection FactOnly_Collection_SA)
        {
            // The parameter value is cast directly, so a value of another type throws
            // InvalidCastException here, outside any try block.
            SubjectAreaTestTypeCollection Test_Types = (SubjectAreaTestTypeCollection)CurrentStep.Parameters.GetParameterValue(ConstantNames.SubjectArea_type_Collection);
            SubjectAreaRunItemCollection coll = new SubjectAreaRunItemCollection();

            // Only the types the user ticked are expanded.
            foreach (SubjectAreaTestType each_type in Test_Types.Where(r => r.Is_Selected).AsEnumerable())
            {
                SubjectAreaType type = each_type.SubjectArea_type;

                switch (type)
                {
                    // Adds one item per dimension folder, whether or not the folder has selected
                    // columns; the builder receives the folder itself.
                    case SubjectAreaType.DimensionAttributesOnly:
                        foreach (SubjectAreaItem each in DimensionOnly_Collection_SA)
                        {
                            SubjectAreaRunItem item = new SubjectAreaRunItem();
                            item.SubjectArea_Item = each.Parent;
                            // BI_Model is assigned only in this branch.
                            item.BI_Model = Test_Plan.BIModel;
                            item.Test_Type = SubjectAreaType.DimensionAttributesOnly;
                            item.Test_details = each.SubjectArea_Name ;
                            item.Logical_Query = CreateDimensionAttributesOnlyLogicalQuery(item, each);
                            coll.Add(item);
                        }
                        break;
                    // Adds one item per fact folder, but a folder with no selected columns is
                    // skipped entirely rather than added with an empty query.
                    case SubjectAreaType.FactMeasuresOnly:
                        foreach (SubjectAreaItem each in FactOnly_Collection_SA)
                        {
                            SubjectAreaRunItem item = new SubjectAreaRunItem();
                            item.SubjectArea_Item = each.Parent;
                            item.Test_Type = SubjectAreaType.FactMeasuresOnly;
                            item.Test_details = each.SubjectArea_Name;
                            if (each.Children.Where(r => r.Is_Selected).Count() > 0)
                            {
                                item.Logical_Query = CreateFactsOnlyLogicalQuery(item, each);
                                coll.Add(item);
                            }
                        }
                        break;
                    // Builds the full cross product. For example, 2 dimension folders and 3 fact
                    // folders with 2 selected columns each give 2 × 3 × 2 = 12 items, each pairing
                    // one dimension folder with one fact column.
                    case SubjectAreaType.SingleDimensiontoSingleFactTable:

                        foreach (SubjectAreaItem each_dim in DimensionOnly_Collection_SA)
                        {
                            foreach (SubjectAreaItem each_fact in FactOnly_Collection_SA)
                            {
                                // Takes a snapshot of the fact folder's selected columns, so
                                // unselected columns never produce an item.
                                SubjectAreaItemCollection fact_each = new SubjectAreaItemCollection(each_fact.Children.Where(r => r.Is_Selected));
                                foreach (SubjectAreaItem fact_each_item in fact_each)
                                {
                                    SubjectAreaRunItem item = new SubjectAreaRunItem();
                                    item.SubjectArea_Item = each_dim.Parent;
                                    item.Test_Type = SubjectAreaType.SingleDimensiontoSingleFactTable;

                                    // The details read "Dimension -- FactFolder . Column", which
                                    // identifies the exact pairing in the results.
                                    item.Test_details = each_dim.SubjectArea_Name + " -- " + each_fact.SubjectArea_Name + " . " + fact_each_item.SubjectArea_Name;
                                    // The builder receives the run item, the dimension folder, the
                                    // single fact column and that column's folder, in that order.
                                    item.Logical_Query = CreateSingleDimensiontoSingleFactTableLogicalQuery(item, each_dim, fact_each_item, each_fact);
                                    coll.Add(item);
                                }
                            }
                        }
                        break;
                    // Adds one item per pair of dimension folder and fact folder, with all of the
                    // fact folder's selected columns placed in one query.
                    case SubjectAreaType.SingleDimensiontoMultipleFactTable:
                        foreach (SubjectAreaItem each_dim in DimensionOnly_Collection_SA)
                        {
                            foreach (SubjectAreaItem each_fact in FactOnly_Collection_SA)
                            {
                                SubjectAreaRunItem item = new SubjectAreaRunItem();
                                item.SubjectArea_Item = each_dim.Parent;
                                item.Test_Type = SubjectAreaType.SingleDimensiontoMultipleFactTable;
                                item.Test_details = each_dim.SubjectArea_Name + " -- " + each_fact.SubjectArea_Name;

                                // This check runs after the item is filled in, and a failing item
                                // is dropped. Only the fact folder is checked here, so an item is
                                // still added with an empty query when the dimension folder has no
                                // selected columns.
                                if (each_fact.Children.Where(r => r.Is_Selected).Count() > 0)
                                {
                                    item.Logical_Query = CreateSingleDimensiontoMultipleFactTableLogicalQuery(item, each_dim, each_fact);
                                    coll.Add(item);
                                }
                            }
                        }
                        break;
                    // Adds one item per selected fact column, each combining every dimension
                    // folder with that column. The run item takes the fact folder's subject area.
                    case SubjectAreaType.MultipleDimensiontoSingleFactTable:
                        foreach(SubjectAreaItem each_fact in FactOnly_Collection_SA)
                        {
                            SubjectAreaItemCollection fact_each = new SubjectAreaItemCollection(each_fact.Children.Where(r => r.Is_Selected));
                            foreach (SubjectAreaItem fact_each_item in fact_each)
                            {
                                SubjectAreaRunItem item = new SubjectAreaRunItem();
                                item.SubjectArea_Item = each_fact.Parent;
                                item.Test_Type = SubjectAreaType.MultipleDimensiontoSingleFactTable;
                                item.Test_details = each_fact.SubjectArea_Name + " . " + fact_each_item.SubjectArea_Name;

                                // The argument order matters: the fact column goes into the
                                // builder's each_fact parameter and the fact folder into
                                // fact_item.
                                item.Logical_Query = CreateMultipleDimensiontoSingleFactTableLogicalQuery(item, DimensionOnly_Collection_SA, fact_each_item, each_fact);
                                coll.Add(item);
                            }
                        }
                        break;
                    // Produces at most one item for the whole run, covering all dimension and fact
                    // folders together.
                    case SubjectAreaType.MultipleDimensiontoMultipleFactTable:
                        SubjectAreaRunItem each_item = new SubjectAreaRunItem();
                        // The subject area comes from the first dimension folder's parent, or else
                        // from the first fact folder's parent. With both collections empty it
                        // stays null and nothing is added.
                        if(DimensionOnly_Collection_SA.Count > 0)
                        {
                            each_item.SubjectArea_Item = DimensionOnly_Collection_SA[0].Parent;
                        }
                        else if(FactOnly_Collection_SA.Count>0)
                        {
                            each_item.SubjectArea_Item = FactOnly_Collection_SA[0].Parent;
                        }
                        each_item.Test_Type = SubjectAreaType.MultipleDimensiontoMultipleFactTable;
                        if(each_item.SubjectArea_Item!=null)
                        {
                            if (DimensionOnly_Collection_SA.Count != 0 || FactOnly_Collection_SA.Count != 0)
                            { 
                                each_item.Logical_Query = CreateMultipleDimensiontoMultipleFactTableLogicalQuery(each_item, DimensionOnly_Collection_SA, FactOnly_Collection_SA);
                                coll.Add(each_item);
                            }
                        }
                        break;
                }
            }
            // Items are returned even when a builder left their query string empty.
            return coll;
        }
         
        /// <summary>
        /// Builds a single query over every dimension folder and then every fact folder, taking
        /// only the first selected column of each folder. For example, under OBIEE, folder Customer
        /// with Name selected and folder Sales with Revenue and Qty selected give Select
        /// "Customer"."Name"  s_0,"Sales"."Revenue"  s_1 FROM "Area". Folders without selected
        /// columns contribute nothing and do not advance the counter. The result is an empty string
        /// when no folder has a selected column or when SubjectArea_Item is null.
        /// </summary>
        private string CreateMultipleDimensiontoMultipleFactTableLogicalQuery(SubjectAreaRunItem run_item, SubjectAreaItemCollection DimensionOnly_Collection, SubjectAreaItemCollection FactOnly_Collection)
        {
            string Logical_Query = string.Empty;
            try
            {
                SubjectAreaItemCollection each_Collection = DimensionOnly_Collection;

                // Despite its name, this flag is also set by fact columns, so fact columns alone
                // still produce a query.
                bool dim_attribute_seleted = false;
                if (run_item.SubjectArea_Item != null)
                {
                    string subject_area_name = run_item.SubjectArea_Item.SubjectArea_Name;
                    // The trimmed name is tested, but the cut is made on the untrimmed name. One
                    // character is removed from the start or end when the trimmed name begins or
                    // ends with a double quote, so a quoted name like "Area" becomes Area before
                    // it is quoted again in the FROM clause.
                    if (subject_area_name.Trim().StartsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(1, subject_area_name.Length - 1);
                    }
                    if (subject_area_name.Trim().EndsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(0, subject_area_name.Length - 1);
                    }
                    // The dimension and fact loops share this alias counter, so aliases continue
                    // across both loops. For example, s_0 and s_1 go to dimension columns and s_2
                    // to the first fact column.
                    int counter = 0;

                    foreach (SubjectAreaItem each in each_Collection)
                    {
                        SubjectAreaItemCollection each_coll = new SubjectAreaItemCollection(each.Children.Where(r => r.Is_Selected));
                        if (each_coll.Count > 0)
                        {
                            // subject_name is the folder's own subject area; only the non-OBIEE
                            // three-part form uses it.
                            string subject_name = each.Parent.SubjectArea_Name;
                            string item_folder_name = each.SubjectArea_Name;
                            // Only the first selected column is used; any further selected columns
                            // in the same folder are ignored.
                            string item_name = each_coll[0].SubjectArea_Name;
                            if (subject_name.Trim().StartsWith("\""))
                            {
                                subject_name = subject_name.Substring(1, subject_name.Length - 1);
                            }
                            if (subject_name.Trim().EndsWith("\""))
                            {
                                subject_name = subject_name.Substring(0, subject_name.Length - 1);
                            }
                            if (item_folder_name.Trim().StartsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(1, item_folder_name.Length - 1);
                            }
                            if (item_folder_name.Trim().EndsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(0, item_folder_name.Length - 1);
                            }
                            if (item_name.Trim().StartsWith("\""))
                            {
                                item_name = item_name.Substring(1, item_name.Length - 1);
                            }
                            if (item_name.Trim().EndsWith("\""))
                            {
                                item_name = item_name.Substring(0, item_name.Length - 1);
                            }
                            // OBIEE references have two parts, folder and column; other model
                            // versions prefix the subject area, giving three parts.
                            if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                            {
                                // Each reference is followed by two spaces, the alias and a comma;
                                // the final comma is removed after both loops.
                                Logical_Query = Logical_Query + "\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            else
                            {
                                Logical_Query = Logical_Query + "\"" + subject_name + "\".\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            counter++;

                            dim_attribute_seleted = true;
                        }
                    }

                    // Repeats the dimension loop's steps for the fact folders, continuing the same
                    // counter.
                    SubjectAreaItemCollection Fact_each_Collection = FactOnly_Collection;

                    foreach (SubjectAreaItem each in Fact_each_Collection)
                    {
                        SubjectAreaItemCollection each_coll = new SubjectAreaItemCollection(each.Children.Where(r => r.Is_Selected));
                        if (each_coll.Count > 0)
                        {
                            string subject_name = each.Parent.SubjectArea_Name;
                            string item_folder_name = each.SubjectArea_Name;
                            string item_name = each_coll[0].SubjectArea_Name;
                            if (subject_name.Trim().StartsWith("\""))
                            {
                                subject_name = subject_name.Substring(1, subject_name.Length - 1);
                            }
                            if (subject_name.Trim().EndsWith("\""))
                            {
                                subject_name = subject_name.Substring(0, subject_name.Length - 1);
                            }
                            if (item_folder_name.Trim().StartsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(1, item_folder_name.Length - 1);
                            }
                            if (item_folder_name.Trim().EndsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(0, item_folder_name.Length - 1);
                            }
                            if (item_name.Trim().StartsWith("\""))
                            {
                                item_name = item_name.Substring(1, item_name.Length - 1);
                            }
                            if (item_name.Trim().EndsWith("\""))
                            {
                                item_name = item_name.Substring(0, item_name.Length - 1);
                            }
                            if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                            {
                                Logical_Query = Logical_Query + "\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            else
                            {
                                Logical_Query = Logical_Query + "\"" + subject_name + "\".\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            counter++;

                            dim_attribute_seleted = true;
                        }
                    }
                    // With no selected column the string stays empty, and the caller stores that
                    // empty string as the query.
                    if (dim_attribute_seleted)
                    {
                        // Removes only the single trailing comma left by the last column.
                        if (Logical_Query.EndsWith(",")) { Logical_Query = Logical_Query.Substring(0, Logical_Query.Length - 1); }
                        Logical_Query = "Select " + Logical_Query + " FROM \"" + subject_area_name + "\" ";
                        // The row limit clause is added only for the Twelve_C model version; for
                        // other versions Settings.Limit_Rows has no effect here.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            // For example, with NO_OF_Rows set to 100 the query ends in FETCH
                            // FIRST 100 ROWS ONLY.
                            Logical_Query = Logical_Query + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The method then returns whatever text had
                // been built so far, which may be empty or a column list without the Select
                // wrapper.
                Logger4Net.WriteException( ex);
            }
            return Logical_Query;
        }
       
        /// <summary>
        /// Builds one query that combines the first selected column of each dimension folder with
        /// exactly one fact column. As the caller passes them, each_fact holds the fact column and
        /// fact_item holds that column's folder. A query is produced only if at least one dimension
        /// folder has a selected column; the fact column alone leaves the result empty.
        /// </summary>
        private string CreateMultipleDimensiontoSingleFactTableLogicalQuery(SubjectAreaRunItem run_item, SubjectAreaItemCollection DimensionOnly_Collection, SubjectAreaItem each_fact,SubjectAreaItem fact_item)
        {
            string Logical_Query = string.Empty;
            try
            {
                SubjectAreaItemCollection Dimension_Collection = DimensionOnly_Collection;
                bool dim_attribute_seleted = false;
                if (run_item.SubjectArea_Item != null)
                {
                    string subject_area_name = run_item.SubjectArea_Item.SubjectArea_Name;
                    if (subject_area_name.Trim().StartsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(1, subject_area_name.Length - 1);
                    }
                    if (subject_area_name.Trim().EndsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(0, subject_area_name.Length - 1);
                    }
                    int counter = 0;

                    // Builds the dimension part as in the multiple-fact builder: the first
                    // selected column of each folder, with the counter advanced only for folders
                    // that contribute.
                    foreach (SubjectAreaItem each in Dimension_Collection)
                    {
                        SubjectAreaItemCollection each_coll = new SubjectAreaItemCollection(each.Children.Where(r => r.Is_Selected));
                        if (each_coll.Count > 0)
                        {
                            string subject_name = each.Parent.SubjectArea_Name;
                            string item_folder_name = each.SubjectArea_Name;
                            string item_name = each_coll[0].SubjectArea_Name;
                            if (subject_name.Trim().StartsWith("\""))
                            {
                                subject_name = subject_name.Substring(1, subject_name.Length - 1);
                            }
                            if (subject_name.Trim().EndsWith("\""))
                            {
                                subject_name = subject_name.Substring(0, subject_name.Length - 1);
                            }
                            if (item_folder_name.Trim().StartsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(1, item_folder_name.Length - 1);
                            }
                            if (item_folder_name.Trim().EndsWith("\""))
                            {
                                item_folder_name = item_folder_name.Substring(0, item_folder_name.Length - 1);
                            }
                            if (item_name.Trim().StartsWith("\""))
                            {
                                item_name = item_name.Substring(1, item_name.Length - 1);
                            }
                            if (item_name.Trim().EndsWith("\""))
                            {
                                item_name = item_name.Substring(0, item_name.Length - 1);
                            }
                            if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                            {
                                Logical_Query = Logical_Query + "\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            else
                            {
                                Logical_Query = Logical_Query + "\"" + subject_name + "\".\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            counter++;

                            dim_attribute_seleted = true;
                        }
                    }

                    // The fact column is appended last, so its alias comes right after the last
                    // dimension alias; with two contributing dimension folders it becomes s_2.
                    if (each_fact != null)
                    {
                        // The subject area and folder name come from fact_item, the folder, while
                        // the column name comes from each_fact.
                        string subject_name = fact_item.Parent.SubjectArea_Name;
                        string item_folder_name = fact_item.SubjectArea_Name;
                        string item_name = each_fact.SubjectArea_Name;
                        if (subject_name.Trim().StartsWith("\""))
                        {
                            subject_name = subject_name.Substring(1, subject_name.Length - 1);
                        }
                        if (subject_name.Trim().EndsWith("\""))
                        {
                            subject_name = subject_name.Substring(0, subject_name.Length - 1);
                        }
                        if (item_folder_name.Trim().StartsWith("\""))
                        {
                            item_folder_name = item_folder_name.Substring(1, item_folder_name.Length - 1);
                        }
                        if (item_folder_name.Trim().EndsWith("\""))
                        {
                            item_folder_name = item_folder_name.Substring(0, item_folder_name.Length - 1);
                        }
                        if (item_name.Trim().StartsWith("\""))
                        {
                            item_name = item_name.Substring(1, item_name.Length - 1);
                        }
                        if (item_name.Trim().EndsWith("\""))
                        {
                            item_name = item_name.Substring(0, item_name.Length - 1);
                        }
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                        {
                            Logical_Query = Logical_Query + "\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                        }
                        else
                        {
                            Logical_Query = Logical_Query + "\"" + subject_name + "\".\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                        }
                        counter++;
                    }
                    // Only dimension columns set this flag, so the wrap depends on them alone.
                    if (dim_attribute_seleted)
                    {
                        if (Logical_Query.EndsWith(",")) { Logical_Query = Logical_Query.Substring(0, Logical_Query.Length - 1); }
                        // FROM names the run item's subject area, which the caller takes from the
                        // fact folder's parent.
                        Logical_Query = "Select " + Logical_Query + " FROM \"" + subject_area_name + "\" ";
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            Logical_Query = Logical_Query + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other builders, an exception is logged and the partially built text is
                // returned.
                Logger4Net.WriteException( ex);
            }
            return Logical_Query;
        }
        
        /// <summary>
        /// Builds one query for a single dimension folder and a single fact folder, listing every
        /// selected column of both, dimension columns first. The result is an empty string when the
        /// dimension folder has no selected columns, even if fact columns are selected, because
        /// that condition guards the whole body. For example, outside OBIEE, with area Area, folder
        /// Customer (Name and City selected) and fact folder Sales (Revenue selected), the query is
        /// Select "Area"."Customer"."Name"  s_0,"Area"."Customer"."City"
        /// s_1,"FactArea"."Sales"."Revenue"  s_2 FROM "Area".
        /// </summary>
        private string CreateSingleDimensiontoMultipleFactTableLogicalQuery(SubjectAreaRunItem run_item,  SubjectAreaItem Dimension_item, SubjectAreaItem fact_item)
        {
            string Logical_Query = string.Empty;
            try
            {
                 // Unlike the other builders, this one uses every selected dimension column, not
                 // just the first.
                 SubjectAreaItemCollection Dimension_Collection = new SubjectAreaItemCollection(Dimension_item.Children.Where(r => r.Is_Selected));

                if (run_item.SubjectArea_Item != null && Dimension_Collection.Count > 0)
                {
                    string subject_area_name = run_item.SubjectArea_Item.SubjectArea_Name;
                    // The folder name is cleaned once here and reused for every dimension column.
                    string item_folder_name = Dimension_item.SubjectArea_Name;
                    if (subject_area_name.Trim().StartsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(1, subject_area_name.Length - 1);
                    }
                    if (subject_area_name.Trim().EndsWith("\""))
                    {
                        subject_area_name = subject_area_name.Substring(0, subject_area_name.Length - 1);
                    }
                    if (item_folder_name.Trim().StartsWith("\""))
                    {
                        item_folder_name = item_folder_name.Substring(1, item_folder_name.Length - 1);
                    }
                    if (item_folder_name.Trim().EndsWith("\""))
                    {
                        item_folder_name = item_folder_name.Substring(0, item_folder_name.Length - 1);
                    }
                    bool dim_attribute_seleted = false;
                    int counter = 0;

                    foreach (SubjectAreaItem each in Dimension_Collection)
                    {
                        string item_name = each.SubjectArea_Name;
                        if (item_name.Trim().StartsWith("\""))
                        {
                            item_name = item_name.Substring(1, item_name.Length - 1);
                        }
                        if (item_name.Trim().EndsWith("\""))
                        {
                            item_name = item_name.Substring(0, item_name.Length - 1);
                        }

                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                        {
                            Logical_Query = Logical_Query + "\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                        }
                        else
                        {
                            // The three-part form uses the run item's subject area here, which the
                            // caller sets to the dimension folder's parent.
                            Logical_Query = Logical_Query + "\"" + subject_area_name + "\".\"" + item_folder_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                        }
                        counter++;

                        dim_attribute_seleted = true;
                    }

                    // A null fact folder simply yields a query with dimension columns only.
                    if (fact_item != null)
                    {
                        SubjectAreaItemCollection each_fact_coll = new SubjectAreaItemCollection(fact_item.Children.Where(r => r.Is_Selected));

                        // The fact folder's own subject area prefixes its three-part references,
                        // so it can differ from the subject area named in FROM.
                        string sub_area_name = fact_item.Parent.SubjectArea_Name;
                        string each_item_name = fact_item.SubjectArea_Name;

                        if (sub_area_name.Trim().StartsWith("\""))
                        {
                            sub_area_name = sub_area_name.Substring(1, sub_area_name.Length - 1);
                        }
                        if (sub_area_name.Trim().EndsWith("\""))
                        {
                            sub_area_name = sub_area_name.Substring(0, sub_area_name.Length - 1);
                        }
                        if (each_item_name.Trim().StartsWith("\""))
                        {
                            each_item_name = each_item_name.Substring(1, each_item_name.Length - 1);
                        }
                        if (each_item_name.Trim().EndsWith("\""))
                        {
                            each_item_name = each_item_name.Substring(0, each_item_name.Length - 1);
                        }

                        // Lists every selected fact column, continuing the alias numbers after the
                        // dimension columns.
                        foreach (SubjectAreaItem item in each_fact_coll)
                        {
                            string item_name = item.SubjectArea_Name;
                            if (item_name.Trim().StartsWith("\""))
                            {
                                item_name = item_name.Substring(1, item_name.Length - 1);
                            }
                            if (item_name.Trim().EndsWith("\""))
                            {
                                item_name = item_name.Substring(0, item_name.Length - 1);
                            }

                            if (Test_Plan.BIModel.ModelVersion == BIModelVersion.OBIEE)
                            {
                                Logical_Query = Logical_Query + "\"" + each_item_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            else
                            {
                                Logical_Query = Logical_Query + "\"" + sub_area_name + "\".\"" + each_item_name + "\".\"" + item_name + "\"  s_" + counter + ",";
                            }
                            counter++;

                            dim_attribute_seleted = true;
                        }
                    }
                    if (dim_attribute_seleted)
                    {
                        if (Logical_Query.EndsWith(",")) { Logical_Query = Logical_Query.Substring(0, Logical_Query.Length - 1); }
                        // FROM names only the dimension folder's subject area, even when the fact
                        // references carry a different subject-area prefix.
                        Logical_Query = "Select " + Logical_Query + " FROM \"" + subject_area_name + "\" ";
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            Logical_Query = Logical_Query + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other builders, failures are logged and the partially built text is
                // returned.
                Logger4Net.WriteException( ex);
            }
            return Logical_Query;
        }
    }
}
