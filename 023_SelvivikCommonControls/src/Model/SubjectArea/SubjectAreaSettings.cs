/*
 * Holds the user-adjustable options for a subject-area test run. The numeric options fall back to
 * configuration values when they are below 1. ToString writes all seven options as one
 * pipe-separated string, and LoadSettings reads that string back positionally. This lets a single
 * text value store and restore the options.
 */
using Selvivik.Entities;
using System;
using Selvivik.Common.Logging;
using Selvivik.Common;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public class SubjectAreaSettings : SelvivikViewModelBase
    {
        private int _parallelQueries;
        /// <summary>
        /// Email notification, benchmarking of selected items and row limiting are all switched on
        /// by default.
        /// </summary>
        private bool _NotifyEmail = true;
        private string _SubjectAreaTestType_Selected;
        private bool _Benchmark_SelectedItems = true;
        private bool _Limit_Rows = true;
        private int _NO_OF_Rows;
        private int _timeOut;
        public int ParallelQueries
        {
            get
            {
                // The field is read from the ParallelExecutioinCount configuration entry whenever
                // it is below 1. A non-numeric entry leaves 0, which causes another read next
                // time. The value 1 is used only if the lookup itself throws.
                if (_parallelQueries < 1)
                {
                    try
                    {
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelQueries);
                    }
                    catch
                    {
                        _parallelQueries = 1;
                    }
                }
                return _parallelQueries;
            }
            set
            {
                _parallelQueries = value;
                OnPropertyChanged(() => ParallelQueries);
            }
        }

        public bool NotifyEmail
        {
            get { return _NotifyEmail; }
            set
            {
                _NotifyEmail = value;
                OnPropertyChanged(() => NotifyEmail);
            }
        }

        public string SubjectAreaTestType_Selected
        {
            get
            {
                if (string.IsNullOrEmpty(_SubjectAreaTestType_Selected))
                {
                    _SubjectAreaTestType_Selected = string.Empty;
                }
                return _SubjectAreaTestType_Selected;
            }
            set
            {
                _SubjectAreaTestType_Selected = value;
                OnPropertyChanged(() => SubjectAreaTestType_Selected);
            }
        }

        public bool Benchmark_SelectedItems
        {
            get { return _Benchmark_SelectedItems; }
            set
            {
                _Benchmark_SelectedItems = value;
                OnPropertyChanged(() => Benchmark_SelectedItems);
            }
        }

        public bool Limit_Rows
        {
            get { return _Limit_Rows; }
            set
            {
                _Limit_Rows = value;
                OnPropertyChanged(() => Limit_Rows);
            }
        }

        public int NO_OF_Rows
        {
            get
            {
                // The field is read from the DefaultRowsCount configuration entry whenever it is
                // below 1. A lookup exception falls back to 100, while non-numeric text leaves 0.
                if (_NO_OF_Rows < 1)
                {
                    try
                    {
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["DefaultRowsCount"].ToString(), out _NO_OF_Rows);
                    }
                    catch
                    {
                        _NO_OF_Rows = 100;
                    }
                }
                return _NO_OF_Rows;
            }
            set
            {
                _NO_OF_Rows = value;
                OnPropertyChanged(() => NO_OF_Rows);
            }
        }

        public override string ToString()
        {
            // The fields are written in a fixed order that LoadSettings depends on. Reading the
            // numeric getters here can pull configuration values, so the output can look like
            // 4|True|Dim|True|True|100|360.
            return ParallelQueries+"|"+NotifyEmail+"|"+ SubjectAreaTestType_Selected+"|"+Benchmark_SelectedItems+"|"+Limit_Rows + "|" + NO_OF_Rows + "|" + TimeOut;
        }

        public void LoadSettings(string settings)
        {
            try
            {
                // A null or empty input changes nothing. The current values, or their
                // configuration defaults, remain in place.
                if (string.IsNullOrEmpty(settings) == false)
                {
                    // Fields are taken by position. The first two are required. Each later field
                    // is applied only if the split produced enough parts, so strings written
                    // before newer fields existed still load.
                    string[] settingsArray = settings.Split('|');
                    // Each property is assigned as soon as it is parsed. For example, the input
                    // "4" sets ParallelQueries to 4, then fails reading the second field. The
                    // error is logged, and the remaining properties keep their current values.
                    ParallelQueries = Convert.ToInt32(settingsArray[0]);
                    NotifyEmail = Convert.ToBoolean(settingsArray[1]);
                    if (settingsArray.Length >= 3)
                    {
                        SubjectAreaTestType_Selected = Convert.ToString(settingsArray[2]);
                    }
                    if (settingsArray.Length >= 4)
                    {
                        Benchmark_SelectedItems = Convert.ToBoolean(settingsArray[3]);
                    }
                    if (settingsArray.Length >= 5)
                    {
                        Limit_Rows = Convert.ToBoolean(settingsArray[4]);
                    }
                    if (settingsArray.Length >= 6)
                    {
                        NO_OF_Rows = Convert.ToInt32(settingsArray[5]);
                    }
                    if (settingsArray.Length >= 7)
                    {
                        TimeOut = Convert.ToInt32(settingsArray[6]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Conversion and index errors are logged, not rethrown, so a malformed string
                // leaves the settings partly loaded.
                Logger4Net.WriteException(ex);
            }            
        }
        public int TimeOut
        {
            get
            {
                // The field is read from the CommonTimeOut configuration entry when it is below 1.
                // A lookup exception falls back to 360. A loaded value of 0 therefore also ends up
                // taken from the configuration.
                if (_timeOut < 1)
                {
                    try
                    {
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        _timeOut = 360;
                    }
                }
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                OnPropertyChanged(() => TimeOut);
            }
        }
    }
}
