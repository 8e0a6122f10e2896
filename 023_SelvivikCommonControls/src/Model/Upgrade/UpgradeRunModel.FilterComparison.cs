/*
 * Compares the filters captured before and after an upgrade and reports the result as a run
 * status. Both runs' filter lists are read from UTF-8 JSON bytes with a custom value converter.
 * Each post-run filter is then matched to its pre-run counterpart by name and compared according
 * to its type. Pre-run filters with no post counterpart are appended to the post list, and that
 * list, now carrying a status and message per filter, is serialized into FiltersDifferences.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel : SelvivikViewModelBase, IDisposable
    {
        public RunStatus Compare_Filters()
        {
            // Both lists start empty so that missing or empty filter data still lets the loops and
            // the finally block run; if neither run has filters, the method returns NotExecuted.
            ObservableCollection<TableauFilter> preitems   = new ObservableCollection<TableauFilter>();
            ObservableCollection<TableauFilter> postitems   = new ObservableCollection<TableauFilter>();
            RunStatus status = RunStatus.NotExecuted;
            
            try
            {
                // Post data is deserialized first, but each list is filled independently, and an
                // absent side simply stays empty.
                if (this.PostRunModel.FiltersData != null && this.PostRunModel.FiltersData.Length > 0)
                { 
                    string jsonpost = Encoding.UTF8.GetString(this.PostRunModel.FiltersData);
                    postitems = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(jsonpost, new FilterValueConverter());
                }

                if (this.PreRunModel.FiltersData != null && this.PreRunModel.FiltersData.Length > 0)
                {
                    string jsonpre = Encoding.UTF8.GetString(this.PreRunModel.FiltersData);
                    preitems = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(jsonpre, new FilterValueConverter());
                }
                
                foreach (var postitem in postitems)
                {
                    postitem.StatusMessage = string.Empty;
                    // Status is reset to Success per filter, so a filter that matches is marked
                    // Success and the value returned is Success unless the failed counts in finally
                    // override it.
                    status = RunStatus.Success;
                    // Filters are paired by exact Name; with duplicate names only the first
                    // pre-run match is used.
                    TableauFilter fil = preitems.Where(x => x.Name == postitem.Name).FirstOrDefault();
                    if (fil == null)
                    {
                        // A post filter with no pre counterpart is marked Failed and skips type
                        // comparison; its status stays Failed because the continue bypasses the
                        // final assignment.
                        postitem.StatusMessage = "Filter Not Present in pre connection list.";
                        postitem.Status = RunStatus.Failed;
                        continue;
                    }
                    switch (postitem.Type)
                    {
                        case "categorical" :
                            // Pre-run values whose formattedValue has no equal among the post
                            // values are collected as " A, B," and later trimmed to "A, B".
                            StringBuilder PrevalStr = new StringBuilder("");
                            var preliststr = fil.FilterValues.ToList();
                            foreach (var preval in fil.FilterValues)
                            {
                                var cvalue = preval as CategoricalFilterValue;
                                var check = postitem.FilterValues.Where(x => (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue).FirstOrDefault();
                                if (check == null)
                                {
                                    status = RunStatus.Failed;
                                    postitem.Status = status;
                                    PrevalStr.Append(string.Format(" {0},", cvalue.formattedValue));
                                }
                            }

                            // Example: pre {A,B,C} and post {B,C,D} give "Values Only in Pre" with
                            // "- A", then "Values Only at Post" with "- D".
                            if (PrevalStr.ToString().Length > 0)
                            {
                                string strval = PrevalStr.ToString();
                                PrevalStr = new StringBuilder("Values Only in Pre " + Environment.NewLine);

                                PrevalStr.AppendLine("- " + strval.Trim().Trim(','));
                            }
                            StringBuilder PostvalStr = new StringBuilder("");
                            // The reverse pass finds values present only after the upgrade, so a
                            // value set that changed in either direction fails.
                            foreach (var postval in postitem.FilterValues)
                            {
                                var cvalue = postval as CategoricalFilterValue;
                                var check = fil.FilterValues.Where(x => (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue).FirstOrDefault();
                                if (check == null)
                                {
                                    status = RunStatus.Failed;
                                    postitem.Status = status;
                                    PostvalStr.Append(string.Format(" {0},", cvalue.formattedValue));
                                }
                            }

                            if (PostvalStr.ToString().Length > 0)
                            {
                                string strval =PostvalStr.ToString();
                                PostvalStr = new StringBuilder("Values Only at Post" + Environment.NewLine);

                                PostvalStr.AppendLine("- " + strval.Trim().Trim(','));
                            }

                            // When both builders are empty, the message is just a newline.
                            postitem.StatusMessage += PrevalStr.ToString() + Environment.NewLine + PostvalStr.ToString();
                            break;
                        case "quantitative":
                            {
                                // Only the first post value is compared, against each pre value in
                                // turn.
                                var postval = postitem.FilterValues[0] as QuantitativeFilterValue;
                                
                                foreach (QuantitativeFilterValue preval in fil.FilterValues)
                                {
                                    // The dynamic casts compare the formatted values with the
                                    // equality operator of their runtime types. A match ends the
                                    // loop, but each non-matching pre value before it adds a
                                    // Pre/Post message and sets Failed.
                                    if ((dynamic)preval.min.formattedValue == (dynamic)postval.min.formattedValue && (dynamic)preval.max.formattedValue == (dynamic)postval.max.formattedValue)
                                    {
                                        break;
                                    }
                                    status = RunStatus.Failed;
                                    postitem.StatusMessage += string.Format("Pre Values {0}Min: {1}, Max: {2} {0}Post Values{0}Min: {3}, Max: {4} ", (Environment.NewLine), (dynamic)preval.min.formattedValue, (dynamic)preval.max.formattedValue, (dynamic)postval.min.formattedValue, (dynamic)postval.max.formattedValue);
                                }
                            }

                            break;
                        case "heirarchichal":
                            // Only the first value on each side is compared.
                            var postheirarchichal = postitem.FilterValues[0] as HierarchicalFilterValue;
                            var preheirarchichal = fil.FilterValues[0] as HierarchicalFilterValue;

                            if (preheirarchichal.Value != postheirarchichal.Value)
                            {
                                status = RunStatus.Failed;
                                postitem.Status = status;
                                postitem.StatusMessage += string.Format("Pre Values {0}{1}, Post Values{0}{2} ", (Environment.NewLine), preheirarchichal.Value, postheirarchichal.Value);
                                // The continue skips the status assignment below; the status was
                                // already set to Failed just above.
                                continue;
                            }

                            break;
                        case "relativedate":
                            var postrelativeDate = postitem.FilterValues[0];
                            foreach (var preval in fil.FilterValues)
                            {
                                var cvalue = (RelativeDateFilterValue)preval;

                            }
                            break;
                        default:
                            break;
                    }

                    // The filter takes whatever status the switch left, which is Success unless a
                    // comparison failed.
                    postitem.Status = status;
                }

                // The second pass looks for filters that exist only before the upgrade.
                foreach (var preitem in preitems)
                {

                    // Resetting to Success means that, when pre filters exist, the value reaching
                    // finally is Success unless something throws; any failure is then restored by
                    // the failed counts.
                    status = RunStatus.Success;
                    var fil = postitems.Where(x => x.Name == preitem.Name).FirstOrDefault();
                    if (fil == null)
                    {
                        preitem.StatusMessage = "Filter missing from post connection list.";
                        preitem.Status = RunStatus.Failed;
                        // Adding the missing pre filter to postitems puts it in the serialized
                        // differences, so those differences list the filters of both sides.
                        postitems.Add(preitem);

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller still gets a status and
                // the finally block still runs.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Pre filters marked Failed are also in postitems, so the two counts can overlap;
                // only whether either is nonzero matters.
                var prefailedcount = preitems.Where(f => f.Status == RunStatus.Failed).Count();
                var postfailedcount = postitems.Where(f => f.Status == RunStatus.Failed).Count();
                if (prefailedcount > 0 || postfailedcount > 0)
                {
                    status = RunStatus.Failed;
                    // HasFiltersErrors is only ever set to true here, never cleared.
                    this.HasFiltersErrors = true;
                }
                // The differences are written even after an exception, containing whatever
                // postitems held at that point.
                FiltersDifferences = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(postitems));
            }


            // Because the return follows the finally block, it returns the status after the
            // failed-count override.
            return status;

        }



    }
    
}
