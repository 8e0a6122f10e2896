/*
 * Compares a run's report filters with a benchmark set and marks each difference on the filters
 * themselves. Both sets are stored as UTF-8 JSON bytes and deserialized with FilterValueConverter;
 * the flag picks either the default filters or the applied filters from each source. Each runtime
 * filter is matched to a benchmark filter by Name and compared by its Type, and benchmark filters
 * missing from the run are appended to the runtime list. The finally block sets the overall status
 * and either DefaultFiltersHasErrors or AppliedFiltersHasErrors, whichever matches the set that
 * was compared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Converter;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;



namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Through the ref parameter the caller gets the filled and annotated runtime list,
        /// including benchmark-only filters appended at the end; the return value is the overall
        /// status.
        /// </summary>
        public RunStatus Compare_Filters(ref ObservableCollection<TableauFilter> _runtimeFilters, bool compareDefaultFilters = true)
        {
            // Starts empty so the loops and the finally block still work when the model has no
            // filter data; in that case every runtime filter is marked as missing from the
            // benchmark.
            var defaultFilters = new ObservableCollection<TableauFilter>();
            RunStatus status = Selvivik.ArchitectedInterfaces.RunStatus.Undefined;
            try
            {
                // Target bytes supply the runtime side and the Model bytes supply the benchmark
                // side; Model may be null.
                var targetFilters = TargetFiltersData;
                var modelFilters = Model?.FiltersData;

                if (compareDefaultFilters)
                {
                    targetFilters = TargetDefaultFiltersData;
                    modelFilters = Model?.DefaultFiltersData;
                }
                
                // With no target bytes, the collection the caller passed in is kept and compared
                // as it is.
                if (targetFilters != null && targetFilters.Length > 0)
                {
                    var filters = System.Text.Encoding.UTF8.GetString(targetFilters);
                    _runtimeFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters, new FilterValueConverter());
                    
                }
                if (modelFilters != null && modelFilters.Length > 0)
                {
                    var filters = System.Text.Encoding.UTF8.GetString(modelFilters);
                    defaultFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filters, new FilterValueConverter());
                }

 
                // Each filter's message is cleared and status reset first, so earlier results do
                // not carry over into this comparison.
                foreach (var runitem in _runtimeFilters)
                {
                    runitem.StatusMessage = string.Empty;
                    status = Selvivik.ArchitectedInterfaces.RunStatus.Undefined; 

                    // Filters are paired by Name only; when names repeat, only the first benchmark
                    // filter with that name is used.
                    var drun = defaultFilters.Where(x => x.Name == runitem.Name).FirstOrDefault();
                    if (drun == null)
                    {
                        // A runtime filter with no benchmark partner gets Error and skips the
                        // value comparison below.
                        runitem.StatusMessage ="Filter in Run.";
                        runitem.Status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        continue;
                    }

                    switch (runitem.Type)
                    {
                        case "categorical":
                             
                            break;
                        case "quantitative":
                            // Only the first run value is compared, against every benchmark value.
                            // A message is appended for each benchmark value that fails before the
                            // first min/max match. For example, with benchmarks (0,5) and (1,10)
                            // and a run of (1,10), one message is written for (0,5) and the loop
                            // then stops.
                            var quantitativeValueRun = runitem.FilterValues[0] as QuantitativeFilterValue;

                            foreach (QuantitativeFilterValue defaultquantitativeValue in drun.FilterValues)
                            {
                                bool IsValuesMatched = defaultquantitativeValue.min.formattedValue == quantitativeValueRun.min.formattedValue
                                                     && defaultquantitativeValue.max.formattedValue == quantitativeValueRun.max.formattedValue;
                                if (IsValuesMatched)
                                    break;
                                else
                                {
                                    status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                                    runitem.StatusMessage += string.Format("Benchmark Values {0}Min: {1}, Max: {2} {0}Run Values{0}Min: {3}, Max: {4} ", System.Environment.NewLine,
                                        defaultquantitativeValue.min.formattedValue, defaultquantitativeValue.max.formattedValue, quantitativeValueRun.min.formattedValue, quantitativeValueRun.max.formattedValue);
                                }

                            }

                            break;

                        case "heirarchichal":
                            // Compares only the first value on each side; a mismatch sets Status
                            // directly because continue skips the assignment at the end of the
                            // loop.
                            var hierichalvalueRun = runitem.FilterValues[0] as HierarchicalFilterValue;
                            var hierichalvaluedrun = drun.FilterValues[0] as HierarchicalFilterValue;

                            if (hierichalvaluedrun.Value != hierichalvalueRun.Value)
                            {
                                status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                                runitem.Status = status;
                                runitem.StatusMessage += string.Format("Benchmark Values {0}{1}, Run Values{0}{2} ", System.Environment.NewLine,
                                     hierichalvaluedrun.Value, hierichalvalueRun.Value);
                                continue;
                            }
                            break;

                            case "relativedate":


                                
                                var valueRun = runitem.FilterValues[0];
                                foreach (RelativeDateFilterValue dvalue in drun.FilterValues)
                                {
                                    
                                }

                                break;


                    }

                    #region Compare the Categorical Values 

                    // Categorical filters are compared as sets of formattedValue, in both
                    // directions. With benchmark A,B,C and run B,C,D, the text " A," is trimmed to
                    // "A" under "Values Only at Benchmark", and "D" goes under "Values Only at
                    // RunTime".
                    if (runitem.Type == "categorical")
                    {
                        
                        var benchmarkValues = new StringBuilder("");


                        foreach (var val in drun.FilterValues)
                        {
                            var cvalue = val as CategoricalFilterValue;

                            var matchingFilterValue = runitem.FilterValues.Where(x => (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue).FirstOrDefault();

                            if (matchingFilterValue == null)
                            {

                                status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                                runitem.Status = status;
                                benchmarkValues.Append(string.Format(" {0},",cvalue.formattedValue));
                                


                            }

                        }


                        // The header is added only when at least one value is missing, so a full
                        // match adds just the joining newline to StatusMessage.
                        if (benchmarkValues.ToString().Length > 0)
                        {
                            var value = benchmarkValues.ToString();
                            benchmarkValues = new StringBuilder("Values Only at Benchmark" + System.Environment.NewLine);
                            benchmarkValues.AppendLine($"- "+ value.Trim().Trim(','));

                        }
                          
                        var defaultValues = new StringBuilder("");
                       


                        // This mirror pass finds values that exist only in the run.
                        foreach (var val in runitem.FilterValues)
                        {
                            var cvalue = val as CategoricalFilterValue;

                            var matchingFilterValue = drun.FilterValues.Where(x => (x as CategoricalFilterValue).formattedValue == cvalue.formattedValue).FirstOrDefault();

                            if (matchingFilterValue == null)
                            {

                                status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                                runitem.Status = status;

                                defaultValues.Append(string.Format(" {0},", cvalue.formattedValue));



                            }

                        }

                        if (defaultValues.ToString().Length > 0)
                        {
                            var value = defaultValues.ToString();
                            defaultValues = new StringBuilder("Values Only at RunTime" + System.Environment.NewLine);
                            defaultValues.AppendLine($"- " + value.Trim().Trim(','));

                        }

                        runitem.StatusMessage += benchmarkValues.ToString() + System.Environment.NewLine + defaultValues.ToString();

                    }

                   
                    // Sets the status for every type that reaches here: Error if any check above
                    // failed, otherwise Undefined.
                    runitem.Status = status;
                    #endregion
                }


                // Benchmark filters with no runtime filter of the same name are added to the
                // runtime list with Error, so the caller sees them along with the run's own
                // filters.
                foreach (var bmitem in defaultFilters)
                {
                    status = Selvivik.ArchitectedInterfaces.RunStatus.Undefined;
                    var fltr = _runtimeFilters.Where(x => x.Name == bmitem.Name).FirstOrDefault();
                    if (fltr == null)
                    {
                        bmitem.StatusMessage ="Filter in Benchmark.";
                        bmitem.Status = Selvivik.ArchitectedInterfaces.RunStatus.Error;
                        _runtimeFilters.Add(bmitem);

                    }
                }


            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the finally block still computes the
                // flags and a status is returned.
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                // Any Error on either list overrides the status left by the loops. Otherwise that
                // leftover value is returned: Undefined after the benchmark loop, or the last
                // runtime filter's status when there are no benchmark filters.
                var benchMarkerrors = defaultFilters.Where(f => f.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();
                var runtimeerrors = _runtimeFilters.Where(f => f.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();

                if (benchMarkerrors > 0 || runtimeerrors > 0)
                    status = Selvivik.ArchitectedInterfaces.RunStatus.Error;



                byte[] data = null;
                // The runtime list is serialized and read back, and the Error entries are counted
                // on that copy. The flag chosen depends on which filter set was compared.
                if (compareDefaultFilters)
                {
                    data = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_runtimeFilters));
                    if (data != null && data.Length > 0)
                    {
                        var dfilters = JsonConvert.DeserializeObject<List<TableauFilter>>(System.Text.Encoding.UTF8.GetString(data), new FilterValueConverter());
                        var error = dfilters.Where(s => s.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();
                        if (error > 0)
                        {
                            DefaultFiltersHasErrors = true;
                        }
                        else
                        {
                            DefaultFiltersHasErrors = false;
                        }
                    }
                }
                else
                {
                    // This branch handles the applied filters and sets AppliedFiltersHasErrors in
                    // the same way.
                    data = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_runtimeFilters));
                    if (data != null && data.Length > 0)
                    {
                        var dfilters = JsonConvert.DeserializeObject<List<TableauFilter>>(System.Text.Encoding.UTF8.GetString(data), new FilterValueConverter());
                        var error = dfilters.Where(s => s.Status == Selvivik.ArchitectedInterfaces.RunStatus.Error).Count();
                        if (error > 0)
                        {
                            AppliedFiltersHasErrors = true;
                        }
                        else
                        {
                            AppliedFiltersHasErrors = false;
                        }

                    }

                }
            }
            return status;

        }

    }
}
