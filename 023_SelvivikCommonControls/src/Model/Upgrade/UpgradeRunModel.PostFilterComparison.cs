/*
 * Compares the filter lists captured before and after an upgrade run and stores the annotated
 * result. Compare_FiltersR decodes each run's FiltersData from UTF-8 JSON into TableauFilter
 * collections and matches filters by Name. It then checks their values by filter type, writing
 * Status and StatusMessage onto the post-run filters. Pre-run filters with no post counterpart are
 * appended to the post list as warnings. That list is serialized back to UTF-8 JSON into
 * FiltersDifferences, even when the comparison throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        /// <summary>
        /// Reads PreRunModel and PostRunModel, so both must be set before calling. Its results are
        /// FiltersDifferences and the Status and StatusMessage changes made on the deserialized
        /// filters.
        /// </summary>
        public void Compare_FiltersR()
        {
            // Both lists start empty, so a run whose FiltersData is null or zero-length is
            // compared as having no filters. The finally block also still has a list to serialize.
            ObservableCollection<TableauFilter> postFilters = new ObservableCollection<TableauFilter>();
            ObservableCollection<TableauFilter> preFilters = new ObservableCollection<TableauFilter>();
            RunStatus checkpoint = RunStatus.Success;
            try
            {
                if (PostRunModel.FiltersData != null && PostRunModel.FiltersData.Length > 0)
                {
                    string postFiltersJson = Encoding.UTF8.GetString(PostRunModel.FiltersData);
                    // FilterValueConverter is passed so that the IFilterValue entries deserialize
                    // into the concrete value classes the type switch below casts to.
                    postFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(postFiltersJson, new FilterValueConverter());
                }
                if (PreRunModel.FiltersData != null && PreRunModel.FiltersData.Length > 0)
                {
                    string preFiltersJson = Encoding.UTF8.GetString(PreRunModel.FiltersData);
                    preFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(preFiltersJson, new FilterValueConverter());
                }
                foreach (TableauFilter postitem in postFilters)
                {
                    // checkpoint is reset for each filter. A mismatch found in the switch sets it
                    // to Error, and it is copied to Status after the switch.
                    checkpoint = RunStatus.Success;
                    TableauFilter preitem = (from x in preFilters where x.Name == postitem.Name select x).FirstOrDefault();
                    // A post filter whose Name has no match in the pre list is marked Error and
                    // skips the value comparison.
                    if (preitem == null)
                    {
                        postitem.StatusMessage = "Filter Not Present in pre connection list.";
                        postitem.Status = RunStatus.Error;
                        continue;
                    }
                    switch (postitem.Type)
                    {
                        // Values are matched by formattedValue in both directions. For example,
                        // pre {A, B} and post {B, C} give Error and a message with a "Values Only
                        // in Pre" line "- A," and a "Values Only at Post" line "- C,". A value
                        // that is not a CategoricalFilterValue makes the member access throw,
                        // which ends in the catch below.
                        case "categorical":
                            StringBuilder sb = new StringBuilder("");
                            foreach (IFilterValue preItemVal in preitem.FilterValues)
                            {
                                CategoricalFilterValue cvalue = preItemVal as CategoricalFilterValue;
                                IFilterValue postItemVal = (from x in postitem.FilterValues where (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue select x).FirstOrDefault();
                                if (postItemVal == null)
                                {
                                    checkpoint = RunStatus.Error;
                                    postitem.Status = checkpoint;
                                    sb.Append($" {cvalue.formattedValue},");
                                }
                            }
                            if (sb.ToString().Length > 0)
                            {
                                string preOnly = sb.ToString();
                                sb = new StringBuilder("Values Only in Pre " + Environment.NewLine);
                                sb.AppendLine("- " + preOnly.Trim());
                            }
                            StringBuilder sbPost = new StringBuilder("");
                            foreach (IFilterValue postItemVal in postitem.FilterValues)
                            {
                                CategoricalFilterValue cvalue = postItemVal as CategoricalFilterValue;
                                IFilterValue preItemVal = (from x in preitem.FilterValues where (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue select x).FirstOrDefault();
                                if (preItemVal == null)
                                {
                                    checkpoint = RunStatus.Error;
                                    postitem.Status = checkpoint;
                                    sbPost.Append($" {cvalue.formattedValue},");
                                }
                            }
                            if (sbPost.ToString().Length > 0)
                            {
                                string postOnly = sbPost.ToString();
                                sbPost = new StringBuilder("Values Only at Post" + Environment.NewLine);
                                sbPost.AppendLine("- " + postOnly.Trim());
                            }
                            // Appends to any existing StatusMessage. When neither side has extra
                            // values, only a newline is added.
                            postitem.StatusMessage = postitem.StatusMessage + sb.ToString().Trim(',') + Environment.NewLine + sbPost.ToString().Trim(',');
                            break;
                        case "quantitative":
                            // Only the first post value is compared, against each pre range in
                            // order until one has equal min and max formattedValue. For example,
                            // take pre ranges 1–5 then 2–6 and post 2–6. The first pre range adds
                            // a Pre/Post message and sets Error, and the second matches and ends
                            // the loop, so Status ends as Error.
                            QuantitativeFilterValue postitemval = postitem.FilterValues[0] as QuantitativeFilterValue;
                            foreach (QuantitativeFilterValue value in preitem.FilterValues)
                            {
                                if ((value.min.formattedValue == postitemval.min.formattedValue) && (value.max.formattedValue == postitemval.max.formattedValue))
                                {
                                    break;
                                }
                                checkpoint = RunStatus.Error;
                                postitem.StatusMessage += $"Pre Values {Environment.NewLine}Min: {value.min.formattedValue}, Max: {value.max.formattedValue} {Environment.NewLine}Post Values" +
                                    $"{Environment.NewLine}Min: {postitemval.min.formattedValue}, Max: {postitemval.max.formattedValue} ";
                            }
                            break;
                        case "heirarchichal":
                            // Only the first value on each side is compared, by its Value.
                            HierarchicalFilterValue postItemValue = postitem.FilterValues[0] as HierarchicalFilterValue;
                            HierarchicalFilterValue preItemValue = preitem.FilterValues[0] as HierarchicalFilterValue;
                            if (preItemValue.Value != postItemValue.Value)
                            {
                                checkpoint = RunStatus.Error;
                                postitem.Status = checkpoint;
                                postitem.StatusMessage += $"Pre Values {Environment.NewLine}{preItemValue.Value}, Post Values" +
                                    $"{Environment.NewLine}{postItemValue.Value} ";
                            }
                            break;
                        case "relativedate":
                            RelativeDateFilterValue postRelativeFilter = postitem.FilterValues[0] as RelativeDateFilterValue;
                            foreach (RelativeDateFilterValue preRelativeFilter in preitem.FilterValues)
                            {
                            }
                            break;
                    }
                    // Overwrites Status for every filter that reached the switch. Types matched by
                    // no case keep Success.
                    postitem.Status = checkpoint;
                }
                // The second pass finds filters that exist only before the upgrade.
                foreach (TableauFilter preitem in preFilters)
                {
                    checkpoint = RunStatus.Success;
                    TableauFilter postitem = (from x in postFilters where x.Name == preitem.Name select x).FirstOrDefault();
                    if (postitem == null)
                    {
                        preitem.StatusMessage = "Filter missing from post connection list.";
                        preitem.Status = RunStatus.Warning;
                        // These filters are added after the first loop has finished, so they
                        // appear in the serialized output without being compared again.
                        postFilters.Add(preitem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. Whatever was annotated up to that point
                // is still serialized.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after success and failure alike, so FiltersDifferences is built from
                // postFilters as it stood when the method stopped.
                FiltersDifferences = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(postFilters));
            }
        }
    }
}
