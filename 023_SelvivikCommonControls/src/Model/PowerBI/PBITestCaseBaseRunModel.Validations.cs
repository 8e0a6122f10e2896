/*
 * Compares a PowerBI test run against its benchmark and builds duplicate-row queries for data
 * comparison. The three private comparisons each decode two UTF-8 JSON byte arrays from Model, one
 * for the run and one for the benchmark, into lists. Every item in both lists is marked Success or
 * Error with a message, depending on whether a counterpart exists in the other list. A finally
 * block then sets a Has...Errors flag, chooses Failed or Undefined as the result, and writes both
 * annotated lists back as UTF-8 JSON into paired Target... and Benchmark... properties. The two
 * public static methods pair source and target mapping columns by index and build GROUP BY ...
 * HAVING count(*)>1 queries that find rows repeated on their join columns, one for Oracle and one
 * for SQL Server.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Base Class for the various PowerBI test case types
    /// </summary>
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        #region Private methods
        /// <summary>
        /// This method is to compare page list in source environment and target environment
        /// </summary>
        ///
        /// <remarks>
        /// This method compares PowerBI page list between source and target environment using page name and display name.
        ///
        /// <para>
        /// Validation is also performed for the order of pages in each environment.
        /// </para>
        /// </remarks>
        private RunStatus Compare_Page_List_Validation()
        {
            // Both lists start empty, so when a JSON array is absent or zero-length the loops
            // below run zero times and the finally block still serializes an empty list as "[]".
            ObservableCollection<PageValidation> sourcePageList = new ObservableCollection<PageValidation>();
            ObservableCollection<PageValidation> targetPageList = new ObservableCollection<PageValidation>();
            // Stays Undefined unless the finally block finds an Error. The method never returns
            // Success, so callers see either Undefined (all pages matched, or nothing to compare)
            // or Failed.
            RunStatus validationStatus = RunStatus.Undefined;
            try
            {
                // Run_Page_List_Json holds the pages captured in this run. Despite the local name
                // target, it is the run side, and it is written back to TargetPageListData.
                if (Model.Run_Page_List_Json != null && Model.Run_Page_List_Json.Length > 0)
                {
                    string targetListJsonStr = Encoding.UTF8.GetString(Model.Run_Page_List_Json);
                    targetPageList = JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(targetListJsonStr);
                    JsonConvert.DeserializeObject(targetListJsonStr);
                }
                // Page_List_Json is the benchmark side. Its list is written back to
                // BenchmarkPageListData.
                if (Model != null && Model.Page_List_Json != null && Model.Page_List_Json.Length > 0)
                {
                    string sourceListJsonStr = Encoding.UTF8.GetString(Model.Page_List_Json);
                    sourcePageList = JsonConvert.DeserializeObject<ObservableCollection<PageValidation>>(sourceListJsonStr);
                    JsonConvert.DeserializeObject(sourceListJsonStr);
                }

                // Pass one walks the run pages and looks each one up in the benchmark list. The
                // loop variable is called sourcePage but iterates targetPageList.
                foreach (PageValidation sourcePage in targetPageList)
                {
                    sourcePage.StatusMessage = string.Empty;
                    // Each iteration resets this view model's shared Status property to Undefined;
                    // nothing in this method sets it to any other value.
                    Status = RunStatus.Undefined;

                    bool isPageExist = false;
                    foreach (PageValidation targetPage in sourcePageList)
                    {
                        // A page counts as present only when name, DisplayName and Order all
                        // match, and the first such benchmark page ends the search. Example: run
                        // page P1, display Sales, order 0 against benchmark page P1, Sales, order
                        // 1 finds no match, so the run page is marked Missing from Benchmark even
                        // though a same-named page exists. A null name or DisplayName on the outer
                        // page throws, and the catch below logs it.
                        if (sourcePage.name.Equals(targetPage.name) && sourcePage.DisplayName.Equals(targetPage.DisplayName))
                        {
                            if (sourcePage.Order.Equals(targetPage.Order))
                            {
                                isPageExist = true;
                                break;
                            }
                        }
                    }
                    // Every visited run page ends with exactly one of two outcomes, which
                    // overwrites whatever StatusMessage and Status it carried in the JSON.
                    if (!isPageExist)
                    {
                        sourcePage.StatusMessage = "Missing from Benchmark.";
                        sourcePage.Status = Selvivik.Entities.RunStatus.Error;
                    }
                    else
                    {
                        sourcePage.StatusMessage = "Page Matching";
                        sourcePage.Status = Selvivik.Entities.RunStatus.Success;
                    }
                }

                // Pass two mirrors pass one from the benchmark side, so a missing or reordered
                // page is flagged on both lists. In the example above, benchmark page P1 with
                // order 1 is also marked Missing from Run.
                foreach (PageValidation targetPage in sourcePageList)
                {
                    targetPage.StatusMessage = string.Empty;
                    Status = RunStatus.Undefined;
                    bool isPageExist = false;
                    foreach (PageValidation sourcePage in targetPageList)
                    {
                        if (sourcePage.name.Equals(targetPage.name) && sourcePage.DisplayName.Equals(targetPage.DisplayName))
                        {
                            if (sourcePage.Order.Equals(targetPage.Order))
                            {
                                isPageExist = true;
                                break;
                            }
                        }
                    }
                    if (!isPageExist)
                    {
                        targetPage.StatusMessage = "Missing from Run.";
                        targetPage.Status = Selvivik.Entities.RunStatus.Error;
                    }
                    else
                    {
                        targetPage.StatusMessage = "Page Matching";
                        targetPage.Status = Selvivik.Entities.RunStatus.Success;
                    }
                }
            }
            catch (Exception ex)
            {

                // Any exception here, such as malformed JSON or a null name, is logged and
                // swallowed. Items not yet reached keep the Status they were deserialized with,
                // and the finally block still counts and serializes them.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on both the normal and the failing path. An Error on either side sets
                // HasPageValidationErrors. This method only ever sets the flag to true, never back
                // to false, so it stays set across later calls on the same instance.
                int sourceValidationCount = (from e in sourcePageList where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();
                int targetValidationCount = (from e in targetPageList where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();

                if (sourceValidationCount > 0 || targetValidationCount > 0)
                {
                    HasPageValidationErrors = true;
                    validationStatus = RunStatus.Failed;
                }
                // Both lists, now carrying a StatusMessage and Status per page, are stored as
                // UTF-8 JSON: run pages in TargetPageListData and benchmark pages in
                // BenchmarkPageListData.
                TargetPageListData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(targetPageList));
                BenchmarkPageListData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sourcePageList));
            }
            return validationStatus;
        }
        /// <summary>
        /// This method is to compare visual list in source environment and target environment
        /// </summary>
        ///
        /// <remarks>
        /// This method compares PowerBI visual list between source and target environment using visual and its layout properties.
        /// </remarks>
        private RunStatus Compare_Visual_List_Validation()
        {
            // Same shape as the page comparison: empty defaults, the run list from
            // Run_Visual_List_Json, the benchmark list from Visual_List_Json, and results written
            // back in the finally block.
            ObservableCollection<VisualValidation> sourceVisualList = new ObservableCollection<VisualValidation>();
            ObservableCollection<VisualValidation> targetVisualList = new ObservableCollection<VisualValidation>();
            RunStatus validationStatus = RunStatus.Undefined;
            try
            {
                if (Model.Run_Visual_List_Json != null && Model.Run_Visual_List_Json.Length > 0)
                {
                    string targetListJsonStr = Encoding.UTF8.GetString(Model.Run_Visual_List_Json);
                    targetVisualList = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(targetListJsonStr);
                    JsonConvert.DeserializeObject(targetListJsonStr);
                }
                if (Model != null && Model.Visual_List_Json != null && Model.Visual_List_Json.Length > 0)
                {
                    string sourceListJsonStr = Encoding.UTF8.GetString(Model.Visual_List_Json);
                    sourceVisualList = JsonConvert.DeserializeObject<ObservableCollection<VisualValidation>>(sourceListJsonStr);
                    JsonConvert.DeserializeObject(sourceListJsonStr);
                }

                // Pass one walks the run visuals. Visuals are paired by name alone, unlike pages,
                // which also need DisplayName and Order to match.
                foreach (VisualValidation sourceVisual in targetVisualList)
                {
                    sourceVisual.StatusMessage = string.Empty;
                    Status = RunStatus.Undefined;

                    bool isVisualExist = false;
                    foreach (VisualValidation targetVisual in sourceVisualList)
                    {
                        // Once paired, the visual starts as Visual Matching with Success. Each
                        // differing property among VisualType, x, Y, Z, Width and Height appends
                        // its own line and downgrades the visual to Error. Example: a visual whose
                        // only difference is x ends with the message "Visual Matching.\nLayout
                        // Parameter X value not matching." and Status Error.
                        if (sourceVisual.name.Equals(targetVisual.name))
                        {
                            isVisualExist = true;
                            sourceVisual.StatusMessage = "Visual Matching";
                            sourceVisual.Status = Selvivik.Entities.RunStatus.Success;
                            if (!sourceVisual.VisualType.Equals(targetVisual.VisualType))
                            {
                                sourceVisual.StatusMessage += ".\nVisual Type not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }

                            //Checking visual layout parameters matching or not
                            if (!sourceVisual.x.Equals(targetVisual.x))
                            {
                                sourceVisual.StatusMessage += ".\nLayout Parameter X value not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Y.Equals(targetVisual.Y))
                            {
                                sourceVisual.StatusMessage += ".\nLayout Parameter Y value not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Z.Equals(targetVisual.Z))
                            {
                                sourceVisual.StatusMessage += ".\nLayout Parameter Z value not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Width.Equals(targetVisual.Width))
                            {
                                sourceVisual.StatusMessage += ".\nLayout Parameter Width value not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Height.Equals(targetVisual.Height))
                            {
                                sourceVisual.StatusMessage += ".\nLayout Parameter Height value not matching.";
                                sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            // The break stops the search at the first name match, so any later
                            // benchmark visual with the same name is never compared to this run
                            // visual.
                            break;

                        }
                    }
                    // With no name match, the whole message is replaced rather than appended to,
                    // because nothing was written to it after the reset at the top of the loop.
                    if (!isVisualExist)
                    {
                        sourceVisual.StatusMessage = "Missing from Benchmark.";
                        sourceVisual.Status = Selvivik.Entities.RunStatus.Error;
                    }

                }

                // Pass two repeats the same property checks from the benchmark side. A layout
                // mismatch therefore marks the paired visual Error on both lists, and a
                // benchmark-only visual becomes Missing from Run.
                foreach (VisualValidation targetVisual in sourceVisualList)
                {
                    targetVisual.StatusMessage = string.Empty;
                    Status = RunStatus.Undefined;

                    bool isVisualExist = false;
                    foreach (VisualValidation sourceVisual in targetVisualList)
                    {
                        if (sourceVisual.name.Equals(targetVisual.name))
                        {
                            isVisualExist = true;
                            targetVisual.StatusMessage = "Visual Matching";
                            targetVisual.Status = Selvivik.Entities.RunStatus.Success;
                            if (!sourceVisual.VisualType.Equals(targetVisual.VisualType))
                            {
                                targetVisual.StatusMessage += ".\nVisual Type not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }

                            //Checking visual layout parameters matching or not
                            if (!sourceVisual.x.Equals(targetVisual.x))
                            {
                                targetVisual.StatusMessage += ".\nLayout Parameter X value not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Y.Equals(targetVisual.Y))
                            {
                                targetVisual.StatusMessage += ".\nLayout Parameter Y value not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Z.Equals(targetVisual.Z))
                            {
                                targetVisual.StatusMessage += ".\nLayout Parameter Z value not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Width.Equals(targetVisual.Width))
                            {
                                targetVisual.StatusMessage += ".\nLayout Parameter Width value not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }
                            if (!sourceVisual.Height.Equals(targetVisual.Height))
                            {
                                targetVisual.StatusMessage += ".\nLayout Parameter Height value not matching.";
                                targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                            }

                            break;

                        }
                    }
                    if (!isVisualExist)
                    {
                        targetVisual.StatusMessage = "Missing from Run.";
                        targetVisual.Status = Selvivik.Entities.RunStatus.Error;
                    }
                }
            }
            catch (Exception ex)
            {

                // Logged and swallowed as in the page comparison. The finally block still runs on
                // whatever has been marked so far.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // HasVisualValidationErrors is set only to true here. With no Error on either
                // side, the method returns Undefined.
                int sourceValidationCount = (from e in sourceVisualList where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();
                int targetValidationCount = (from e in targetVisualList where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();

                if (sourceValidationCount > 0 || targetValidationCount > 0)
                {
                    HasVisualValidationErrors = true;
                    validationStatus = RunStatus.Failed;
                }

                // Run visuals go to TargetVisualListData and benchmark visuals to
                // BenchmarkVisualListData, each as UTF-8 JSON carrying the per-visual messages
                // built above.
                TargetVisualListData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(targetVisualList));
                BenchmarkVisualListData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sourceVisualList));
            }
            return validationStatus;
        }
        /// <summary>
        /// This method is to compare filters in source environment and target environment
        /// </summary>
        ///
        /// <remarks>
        /// This method compares Power BI report filters, page filters and visual filters using filter object in JSON format.
        /// JSON mapping objects are exposed for filters data.
        /// </remarks>
        private RunStatus Compare_Filters()
        {
            // Both filter lists are deserialized with PowerBIFilterValueConverter, so run and
            // benchmark filters are read the same way before their FilterData strings are
            // compared.
            ObservableCollection<PowerBIFilter> sourcePowerBIFilters = new ObservableCollection<PowerBIFilter>();
            ObservableCollection<PowerBIFilter> targetPowerBIFilters = new ObservableCollection<PowerBIFilter>();
            RunStatus validationStatus = RunStatus.Undefined;
            try
            {
                // RunFiltersData is the run side and FiltersData the benchmark side, mirroring the
                // page and visual comparisons.
                if (Model.RunFiltersData != null && Model.RunFiltersData.Length > 0)
                {
                    string targetfilterstr = Encoding.UTF8.GetString(Model.RunFiltersData);
                    targetPowerBIFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(targetfilterstr, new PowerBIFilterValueConverter());
                    JsonConvert.DeserializeObject(targetfilterstr);
                }
                if (Model != null && Model.FiltersData != null && Model.FiltersData.Length > 0)
                {
                    string sourcefilterstr = Encoding.UTF8.GetString(Model.FiltersData);
                    sourcePowerBIFilters = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(sourcefilterstr, new PowerBIFilterValueConverter());
                    JsonConvert.DeserializeObject(sourcefilterstr);
                }
                // Pass one walks the run filters. A filter matches when its FilterData() string
                // equals that of any benchmark filter; string Equals is ordinal and
                // case-sensitive, so any difference in that string, including letter case, means
                // no match.
                foreach (PowerBIFilter targetFilter in targetPowerBIFilters)
                {
                    targetFilter.StatusMessage = string.Empty;
                    Status = RunStatus.Undefined;

                    bool isFilterExist = false;
                    // x is computed once per run filter, but y is recomputed for every benchmark
                    // filter. Comparing n run filters with m benchmark filters therefore calls
                    // FilterData about n + n·m times in this pass.
                    string x = targetFilter.FilterData();
                    foreach (PowerBIFilter sourceFilter in sourcePowerBIFilters)
                    {
                        string y = sourceFilter.FilterData();
                        if (x.Equals(y))
                        {
                            isFilterExist = true;
                            break;

                        }
                    }
                    // An unmatched run filter gets the message Filters in Run and Error; a matched
                    // one gets Filter Matching and Success.
                    if (!isFilterExist)
                    {
                        targetFilter.StatusMessage = "Filters in Run";
                        targetFilter.Status = Selvivik.Entities.RunStatus.Error;
                    }
                    else
                    {
                        targetFilter.StatusMessage = "Filter Matching";
                        targetFilter.Status = Selvivik.Entities.RunStatus.Success;
                    }
                }


                // Pass two checks each benchmark filter against the run filters, and unmatched
                // ones get Filters in Benchmark. A filter string present on both sides is Success
                // on both, even when it occurs a different number of times. Example: two identical
                // run filters against one identical benchmark filter gives three Success items.
                foreach (PowerBIFilter sourceFilter in sourcePowerBIFilters)
                {
                    sourceFilter.StatusMessage = string.Empty;
                    Status = RunStatus.Undefined;

                    bool isFilterExist = false;
                    string x = sourceFilter.FilterData();
                    foreach (PowerBIFilter targetFilter in targetPowerBIFilters)
                    {
                        string y = targetFilter.FilterData();
                        if (x.Equals(y))
                        {
                            isFilterExist = true;
                            break;

                        }
                    }
                    if (!isFilterExist)
                    {
                        sourceFilter.StatusMessage = "Filters in Benchmark";
                        sourceFilter.Status = Selvivik.Entities.RunStatus.Error;
                    }
                    else
                    {
                        sourceFilter.StatusMessage = "Filter Matching";
                        sourceFilter.Status = Selvivik.Entities.RunStatus.Success;
                    }
                }
            }
            catch (Exception ex)
            {

                // Logged and swallowed. Filters not yet visited keep their deserialized Status,
                // which the finally block counts.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // An Error on either side sets HasFiltersErrors and makes the result Failed;
                // otherwise the method returns Undefined.
                int sourceValidationCount = (from e in sourcePowerBIFilters where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();
                int targetValidationCount = (from e in targetPowerBIFilters where e.Status == Selvivik.Entities.RunStatus.Error select e).Count();

                if (sourceValidationCount > 0 || targetValidationCount > 0)
                {
                    HasFiltersErrors = true;
                    validationStatus = RunStatus.Failed;
                }

                // Run filters are stored in TargetFiltersData and benchmark filters in
                // BenchmarkFiltersData, each as UTF-8 JSON.
                TargetFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(targetPowerBIFilters));
                BenchmarkFiltersData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(sourcePowerBIFilters));
            }
            return validationStatus;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Builds Oracle queries that list join-key combinations occurring more than once in each
        /// table. Source and target columns are paired by index, so targetMappingCollection needs
        /// an element at every index where the source column is used; ElementAt throws otherwise.
        /// Whether a column is used, and whether it is a join key, is decided from the source
        /// column's flags alone. dataCompareModel supplies only the two table names.
        /// </summary>
        public static Queries GenerateOracleDuplicateQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries query = new Queries();
            // The plain lists collect every mapped or join column, both as a SELECT item and as a
            // GROUP BY item. The WithRN lists collect join columns only.
            var sourceSelQuery = new StringBuilder("");
            var targetSelQuery = new StringBuilder("");
            var sourceSelQueryWithRN = new StringBuilder("");
            var targetSelQueryWithRN = new StringBuilder("");
            var sourceSelQueryOrderBy = new StringBuilder("");
            var targetSelQueryOrderBy = new StringBuilder("");
            var sourceSelQueryWithRNOrderBy = new StringBuilder("");
            var targetSelQueryWithRNOrderBy = new StringBuilder("");
            var sourceColNameStr = "";
            var targetColNameStr = "";
            var sourceColNameComperStr = "";
            var targetColNameComperStr = "";

            // ElementAt is called by index on each pass, for both collections.
            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn column = sourceMappingCollection.ElementAt(i);
                if (column.Is_Mapped || column.Is_Join)
                {
                    // Each value is wrapped in TRIM, so leading and trailing spaces are ignored
                    // when grouping; for example, 'A1 ' and 'A1' count as the same key. The
                    // double-quoted column name makes Oracle treat it as a case-sensitive
                    // identifier.
                    sourceColNameStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColNameStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    // The compare expressions are built exactly like the select expressions and
                    // feed only the GROUP BY lists.
                    sourceColNameComperStr = "TRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\")";
                    targetColNameComperStr = "TRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\")";

                    if (i != 0)
                    {
                        sourceSelQuery.Append(",");
                        targetSelQuery.Append(",");
                        sourceSelQueryOrderBy.Append(",");
                        targetSelQueryOrderBy.Append(",");
                    }

                    sourceSelQuery.Append(sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    targetSelQuery.Append(targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    sourceSelQueryOrderBy.Append(sourceColNameComperStr);
                    targetSelQueryOrderBy.Append(targetColNameComperStr);

                    // Join columns also go into the WithRN lists. A comma is added only when the
                    // list already has content, so the first join column gets no leading comma.
                    if (column.Is_Join)
                    {
                        if (string.IsNullOrEmpty(sourceSelQueryWithRN.ToString()))
                        {
                            sourceSelQueryWithRN.Append(sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceSelQueryWithRNOrderBy.Append(sourceColNameStr);
                        }
                        else
                        {
                            sourceSelQueryWithRN.Append("," + sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceSelQueryWithRNOrderBy.Append("," + sourceColNameStr);
                        }
                        if (string.IsNullOrEmpty(targetSelQueryWithRN.ToString()))
                        {
                            targetSelQueryWithRN.Append(targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetSelQueryWithRNOrderBy.Append(targetColNameStr);
                        }
                        else
                        {
                            targetSelQueryWithRN.Append("," + targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetSelQueryWithRNOrderBy.Append("," + targetColNameStr);
                        }
                    }
                }
            }
            // Queries are built only when at least one source column is a join key. Any such
            // column passes the Is_Mapped || Is_Join test, so the WithRN lists are non-empty here,
            // and both queries select and group by the join columns only. Example: join columns ID
            // and CODE on source table T give Select TRIM(A."ID") as "ID",TRIM(A."CODE") as
            // "CODE", COUNT(*) cnt from T A GROUP BY TRIM(A."ID"),TRIM(A."CODE") HAVING
            // count(*)>1.
            if ((from p in sourceMappingCollection where p.Is_Join select p).Count() > 0)
            {
                query.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(sourceSelQueryWithRN.ToString()) ? sourceSelQuery : sourceSelQueryWithRN) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                       "GROUP BY " + (string.IsNullOrEmpty(sourceSelQueryWithRNOrderBy.ToString()) ? sourceSelQueryOrderBy : sourceSelQueryWithRNOrderBy) + " HAVING count(*)>1";

                // The target query uses alias B, Target_Table_Name and the target column names at
                // the same indexes as the source join columns.
                query.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(targetSelQueryWithRN.ToString()) ? targetSelQuery : targetSelQueryWithRN) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                    "GROUP BY " + (string.IsNullOrEmpty(targetSelQueryWithRNOrderBy.ToString()) ? targetSelQueryOrderBy : targetSelQueryWithRNOrderBy) + " HAVING count(*)>1";
            }
            else
            {
                // With no join column there is no key to check, so both queries are empty strings,
                // not null.
                query.DuplicateQuerySource = "";
                query.DuplicateQueryTarget = "";
            }
            return query;
        }

        /// <summary>
        /// Builds the same duplicate-key queries as the Oracle version, with the same index
        /// pairing, precondition on targetMappingCollection and join-column rules. Only the trim
        /// expression differs.
        /// </summary>
        public static Queries GenerateSqlServerDuplicateQueries(PBITestCaseBaseRunModel dataCompareModel, MappingColumnCollection sourceMappingCollection, MappingColumnCollection targetMappingCollection)
        {
            Queries query = new Queries();
            var sourceSelQuery = new StringBuilder("");
            var targetSelQuery = new StringBuilder("");
            var sourceSelQueryWithRN = new StringBuilder("");
            var targetSelQueryWithRN = new StringBuilder("");
            var sourceSelQueryOrderBy = new StringBuilder("");
            var targetSelQueryOrderBy = new StringBuilder("");
            var sourceSelQueryWithRNOrderBy = new StringBuilder("");
            var targetSelQueryWithRNOrderBy = new StringBuilder("");
            var sourceColNameStr = "";
            var targetColNameStr = "";
            var sourceColNameComperStr = "";
            var targetColNameComperStr = "";

            for (int i = 0; i < sourceMappingCollection.Count; i++)
            {
                MappingColumn column = sourceMappingCollection.ElementAt(i);
                if (column.Is_Mapped || column.Is_Join)
                {
                    // SQL Server trims both ends by nesting RTRIM around LTRIM. For example,
                    // column Name becomes RTRIM(LTRIM(A."Name")) on the source and
                    // RTRIM(LTRIM(B."Name")) on the target.
                    sourceColNameStr = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    targetColNameStr = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    sourceColNameComperStr = "RTRIM(LTRIM(A.\"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"))";
                    targetColNameComperStr = "RTRIM(LTRIM(B.\"" + targetMappingCollection.ElementAt(i).Column_Name + "\"))";

                    if (i != 0)
                    {
                        sourceSelQuery.Append(",");
                        targetSelQuery.Append(",");
                        sourceSelQueryOrderBy.Append(",");
                        targetSelQueryOrderBy.Append(",");
                    }

                    sourceSelQuery.Append(sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                    targetSelQuery.Append(targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");

                    sourceSelQueryOrderBy.Append(sourceColNameComperStr);
                    targetSelQueryOrderBy.Append(targetColNameComperStr);

                    // Join columns are collected separately exactly as in the Oracle version, with
                    // a comma only once a list already has content.
                    if (column.Is_Join)
                    {
                        if (string.IsNullOrEmpty(sourceSelQueryWithRN.ToString()))
                        {
                            sourceSelQueryWithRN.Append(sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceSelQueryWithRNOrderBy.Append(sourceColNameStr);
                        }
                        else
                        {
                            sourceSelQueryWithRN.Append("," + sourceColNameStr + " as \"" + sourceMappingCollection.ElementAt(i).Column_Name + "\"");
                            sourceSelQueryWithRNOrderBy.Append("," + sourceColNameStr);
                        }
                        if (string.IsNullOrEmpty(targetSelQueryWithRN.ToString()))
                        {
                            targetSelQueryWithRN.Append(targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetSelQueryWithRNOrderBy.Append(targetColNameStr);
                        }
                        else
                        {
                            targetSelQueryWithRN.Append("," + targetColNameStr + " as \"" + targetMappingCollection.ElementAt(i).Column_Name + "\"");
                            targetSelQueryWithRNOrderBy.Append("," + targetColNameStr);
                        }
                    }
                }
            }

            // As in the Oracle version, this branch always groups by join columns only. Example:
            // join column ID on table T gives Select RTRIM(LTRIM(A."ID")) as "ID", COUNT(*) cnt
            // from T A GROUP BY RTRIM(LTRIM(A."ID")) HAVING count(*)>1.
            if ((from p in sourceMappingCollection where p.Is_Join select p).Count() > 0)
            {
                query.DuplicateQuerySource = "Select " + (string.IsNullOrEmpty(sourceSelQueryWithRN.ToString()) ? sourceSelQuery : sourceSelQueryWithRN) + ", COUNT(*) cnt from " + dataCompareModel.Source_Table_Name + " A " +
                       "GROUP BY " + (string.IsNullOrEmpty(sourceSelQueryWithRNOrderBy.ToString()) ? sourceSelQueryOrderBy : sourceSelQueryWithRNOrderBy) + " HAVING count(*)>1";

                query.DuplicateQueryTarget = "Select " + (string.IsNullOrEmpty(targetSelQueryWithRN.ToString()) ? targetSelQuery : targetSelQueryWithRN) + ", COUNT(*) cnt from " + dataCompareModel.Target_Table_Name + " B " +
                    "GROUP BY " + (string.IsNullOrEmpty(targetSelQueryWithRNOrderBy.ToString()) ? targetSelQueryOrderBy : targetSelQueryWithRNOrderBy) + " HAVING count(*)>1";
            }
            else
            {
                // With no join column, both queries are left as empty strings.
                query.DuplicateQuerySource = "";
                query.DuplicateQueryTarget = "";
            }
            return query;
        }
        #endregion

    }
}
