/*
 * Compares a run's Tableau parameters against a benchmark set and records the outcome on the
 * parameter objects themselves. Each runtime parameter is paired with the benchmark parameter of
 * the same name and checked according to its allowable-values kind. Status and explanatory text
 * are written mostly onto the benchmark entry. Benchmark entries with no runtime counterpart are
 * then flagged and appended to the runtime list. Finally the job's overall status is derived from
 * the benchmark list alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selvivik.Entities;
using Selvivik.ArchitectedInterfaces;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class ParametersControlViewModel : ViewModelBase, IViewModel
    {
        /// <summary>
        /// Mutates both lists: it sets Status and StatusMessage on their items and may add
        /// benchmark items to the runtime list. The returned value is whatever the last loop
        /// iteration assigned.
        /// </summary>
        private Entities.RunStatus Compare_Parameters(List<TableauParameter> _benchmarkParameters, List<TableauParameter> _runtimeParameters)
        {
            Entities.RunStatus _parameterCompariosisonMetric = Entities.RunStatus.Success;

            try
            {

                foreach (TableauParameter runitem in _runtimeParameters)
                {
                    // Reset for each parameter so that one mismatch does not carry over into the
                    // status of the next benchmark entry.
                    _parameterCompariosisonMetric = Entities.RunStatus.Success;
                    // Names are matched exactly and case-sensitively, and only the first benchmark
                    // entry with that name is used.
                    TableauParameter bmparam= _benchmarkParameters.Where(x => x.Name == runitem.Name).FirstOrDefault();

                    if (bmparam == null)
                    {
                        // This marks only the runtime item. Because the job status is computed
                        // from benchmark entries, this case does not by itself change that status.
                        runitem.StatusMessage ="Parameter missing from Benchmark.";
                        runitem.Status = Entities.RunStatus.Error;
                        continue;
                    }

                    switch(runitem.AllowableValuesType)
                    {
                        case "range":
                            {
                                StringBuilder _range = new StringBuilder("");
                                // Values are compared by their text, so a boxed int 5 and a boxed
                                // double 5 both give "5" and count as equal.
                                if (runitem.CurrentValue.value.ToString() != bmparam.CurrentValue.value.ToString())
                                {
                                    _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                    _range.AppendLine("- Selected Value is " + runitem.CurrentValue.value.ToString() + " for Result.");
                                }


                                // A minimum is compared only when both sides have a non-null
                                // value. If either side lacks one, the check is skipped rather
                                // than treated as a mismatch.
                                if (runitem.MinValue != null && bmparam.MinValue != null && (runitem.MinValue.value != null) && (bmparam.MinValue.value != null) && (runitem.MinValue.value.ToString() != bmparam.MinValue.value.ToString()))
                                {
                                    _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                    _range.AppendLine("- Minimum Value is " + runitem.MinValue.value.ToString() + " for Result.");
                                }

                                if (runitem.MaxValue != null && bmparam.MaxValue != null && (runitem.MaxValue.value != null) && (bmparam.MaxValue.value != null) && (runitem.MaxValue.value.ToString() != bmparam.MaxValue.value.ToString()))
                                {
                                    _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                    _range.AppendLine("- Maximum Value Value is " + runitem.MaxValue.value.ToString() + " for Result.");
                                }

                                // This overwrites any earlier message on the benchmark entry. It
                                // is empty when nothing differed.
                                bmparam.StatusMessage = _range.ToString();
                                break;
                            }
                        case "list":
                            {
                                StringBuilder _firstmessage = new StringBuilder("");
                                DataValue bmcurvalue = runitem.CurrentValue;

                                // Any current-value change text goes into the first builder, so it
                                // ends up inside the "Values in Benchmark" block below.
                                if (bmparam.CurrentValue.value.ToString() != bmcurvalue.value.ToString())
                                {
                                    _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                    _firstmessage.Append(string.Format("Current Value Changed to {0} in result",bmcurvalue.value));
                                }

                                foreach(DataValue bmvalue in  bmparam.AllowableValues)
                                {
                                    // This match compares the values as text, as the reverse
                                    // check below does.
                                    DataValue bmvaluematch = runitem.AllowableValues.Where(x => Convert.ToString(x.value) == Convert.ToString(bmvalue.value)).FirstOrDefault();

                                    if (bmvaluematch == null)
                                    {
                                        _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                        runitem.Status = _parameterCompariosisonMetric;
                                        _firstmessage.Append(string.Format(" {0},", bmvalue.value.ToString()));
                                        
                                    }
                                }

                                // Example: if the benchmark allows A, B, C and the result allows
                                // B, C, D, this builder holds " A,". Trimming spaces and then
                                // commas gives "Values in Benchmark" followed by "- A".
                                if (_firstmessage.ToString().Length > 0)
                                {
                                    var range = _firstmessage.ToString();
                                    _firstmessage = new StringBuilder("Values in Benchmark" + Environment.NewLine);
                                    _firstmessage.AppendLine("- " + range.Trim().Trim(new char[] { ',' }));
                                }
                                StringBuilder _secondmessage = new StringBuilder("");
                                foreach (DataValue bmvalue in runitem.AllowableValues)
                                {
                                    // Reverse direction: this collects result values the benchmark
                                    // lacks. In the example it holds " D,", which becomes "Values
                                    // in Result" followed by "- D".
                                    DataValue bmvaluematch = bmparam.AllowableValues.Where(x => x.value.ToString() == bmvalue.value.ToString()).FirstOrDefault();
                                    if (bmvaluematch == null)
                                    {
                                        _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                        runitem.Status = _parameterCompariosisonMetric;
                                        _secondmessage.Append(string.Format(" {0},", bmvalue.value.ToString()));
                                    }
                                }
                                if (_secondmessage.ToString().Length > 0)
                                {
                                    var range = _secondmessage.ToString();
                                    _secondmessage = new StringBuilder("Values in Result" + Environment.NewLine);
                                    _secondmessage.AppendLine("- " + range.Trim().Trim(new char[] { ',' }));
                                }
                                // The result-side differences are placed first, followed by the
                                // benchmark-side ones.
                                bmparam.StatusMessage = _secondmessage.ToString() + Environment.NewLine + _firstmessage.ToString();
                                break;
                            }
                        case "all":
                            {

                                DataValue runValue = runitem.CurrentValue;
                                DataValue bmValue = bmparam.CurrentValue;
                                // Unlike the other cases, this uses object Equals rather than
                                // text. Values of different boxed types therefore count as
                                // different even when their text matches.
                                if (!bmValue.value.Equals(runValue.value))
                                {
                                    _parameterCompariosisonMetric = Entities.RunStatus.Error;
                                    runitem.Status = _parameterCompariosisonMetric;
                                    bmparam.StatusMessage = String.Format("Benchmark Values {0}{1}, Run Values{0}{2} ", Environment.NewLine, bmValue.value.ToString(), runValue.value.ToString());
                                }


                                break;
                            }

                    }

                    // The per-parameter verdict is stored on the benchmark entry, which is what
                    // the final job status reads.
                    bmparam.Status = _parameterCompariosisonMetric;
                    
                }
                    foreach (TableauParameter bmitem in _benchmarkParameters )
                     {
                        // The reset here means that, when the benchmark list is non-empty, the
                        // method returns Success whatever mismatches were found earlier.
                        _parameterCompariosisonMetric = Entities.RunStatus.Success;
                        TableauParameter runningparam = _runtimeParameters.Where(x => x.Name == bmitem.Name).FirstOrDefault();

                        if(runningparam == null)
                        {
                            bmitem.StatusMessage = "Parameter missing in Result.";
                            bmitem.Status = Entities.RunStatus.Error;
                            // The same benchmark object, now marked Error, is added to the runtime
                            // list so that the missing parameter still appears among the results.
                            _runtimeParameters.Add(bmitem);
                        }
                         
                }
            }
            catch (Exception ex)
            {
                // On an exception the remaining parameters stay unprocessed. The finally block
                // still computes the job status from whatever statuses were set.
                Logger4Net.WriteException(ex);
            }
            finally
            {             
                // The job passes only if no benchmark entry has Error status. An empty benchmark
                // list therefore yields Passed.
                CurrentJob.Status = _benchmarkParameters.Where(p => p.Status == Entities.RunStatus.Error).Count() == 0 ? ArchitectedInterfaces.RunStatus.Passed : ArchitectedInterfaces.RunStatus.Failed;
            }
            return _parameterCompariosisonMetric;
           
        }

    }
}
