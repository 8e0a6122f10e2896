/*
 * Holds the view models behind the dashboard charts. ChartModel is one data point with a name,
 * time, value, benchmark, brush and two run statuses, which it folds into a combined
 * final_runStatus. Its setters store the value and call OnPropertyChanged. Changing either run
 * status also clears the cached combined status and signals it, so bound views read it again.
 * ChartModelCollection fills an observable list of these points newest first, and DSMenuItem is a
 * plain tree node with a header, a preview header and child items.
 */
using System;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using System.Windows.Media;
using System.Linq;
namespace Selvivik.CommonControls.Model.Dashboard
{
    #region ChartModel

    public class ChartModel : SelvivikViewModelBase
    {
        private int _id;
        private EStatus _runStatus;
        private EStatus _Prompt_RunStatus;
        private EStatus _final_runStatus;
        private string _name;
        private string _Display_name;
        private string _category;
        private int _count;
        private DateTime _time;
        private Double _value;
        private double _Benchmarkvalue;
        private Brush _color;

        
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(() => Id); }
        }
        public EStatus RunStatus
        {
            get { return _runStatus; }
            // Clearing the cache to None forces final_runStatus to be recomputed on its next read.
            set { _runStatus = value; _final_runStatus = EStatus.None; OnPropertyChanged(() => RunStatus); OnPropertyChanged(() => final_runStatus); }
        }
        public EStatus Prompt_RunStatus
        {
            get { return _Prompt_RunStatus; }
            set { _Prompt_RunStatus = value; _final_runStatus = EStatus.None; OnPropertyChanged(() => Prompt_RunStatus); OnPropertyChanged(() => final_runStatus); }
        }
        /// <summary>
        /// Combines the two statuses in this order of precedence: Running when no Stopped appears,
        /// then Stopped, Error, Fail, Warning and None, and Pass when none of those names appear.
        /// For example, Running with Pass gives Running, Running with Stopped gives Stopped, Error
        /// with None gives Error, and Pass with None gives None.
        /// </summary>
        public EStatus final_runStatus
        {
            get
            {
                // Combined only while the stored value is None; it is cleared whenever RunStatus or
                // Prompt_RunStatus changes, so it is worked out again on the next read.
                if (_final_runStatus == EStatus.None)
                {
                    string s = string.Empty;
                    // The checks below are substring tests on this text, e.g. "Running,Warning".
                    s = RunStatus.ToString() + "," + Prompt_RunStatus;
                    if (s.Contains(EStatus.Running.ToString()) == true && s.Contains(EStatus.Stopped.ToString()) == false)
                    {
                        _final_runStatus = EStatus.Running;
                    }
                    else if (s.Contains(EStatus.Stopped.ToString()) == true)
                    {
                        _final_runStatus = EStatus.Stopped;
                    }
                    else if (s.Contains(EStatus.Error.ToString()))
                    {
                        _final_runStatus = EStatus.Error;
                    }
                    else if (s.Contains(EStatus.Fail.ToString()))
                    {
                        _final_runStatus = EStatus.Fail;
                    }
                    else if (s.Contains(EStatus.Warning.ToString()))
                    {
                        _final_runStatus = EStatus.Warning;
                    }
                    else if (s.Contains(EStatus.None.ToString()))
                    {
                        // A None result leaves the cache at None, so the text is rebuilt on every
                        // read until a status changes.
                        _final_runStatus = EStatus.None;
                    }
                    else
                    {
                        // This branch runs when neither status text contains any of the names
                        // above, e.g. Pass with Pass.
                        _final_runStatus = EStatus.Pass;
                    }
                }
                return _final_runStatus;
            }
            // Setting None makes the next read recompute the value from the two run statuses
            // instead of returning the stored one.
            set { _final_runStatus = value; OnPropertyChanged(() => final_runStatus); }
        }
        public string Name
        {
            get
            {
                // Null is replaced by an empty string here, and DisplayName and Category do the
                // same, so none of the three returns null.
                if (String.IsNullOrEmpty(_name))
                    _name = string.Empty;
                return _name;
            }
            set { _name = value; OnPropertyChanged(() => Name); }
        }
        public string DisplayName
        {
            get {
                if (String.IsNullOrEmpty(_Display_name))
                    _Display_name = string.Empty;
                return _Display_name;
            }
            set { _Display_name = value; OnPropertyChanged(() => DisplayName); }
        }

        public string Category
        {
            get
            {
                if (String.IsNullOrEmpty(_category))
                    _category = string.Empty;
                return _category;
            }
            set { _category = value; OnPropertyChanged(() => Category); }
        }

        public int Count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged(() => Count); }
        }

        public DateTime Time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged(() => Time); }
        }
        public Double Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(() => Value); }
        }
        public double BenchmarkValue
        {
            get { return _Benchmarkvalue; }
            set { _Benchmarkvalue = value; OnPropertyChanged(() => BenchmarkValue); }
        }
        public Brush Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(() => Color); }
        }

    }

    #endregion

    #region ChartModelCollection

    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        public ChartModelCollection()
        {
        }

        /// <summary>
        /// OrderByDescending replaces whatever order the argument had, so items are added newest
        /// Time first, e.g. 10:00 before 09:00. Equal times keep their incoming order because the
        /// LINQ sort is stable.
        /// </summary>
        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            foreach (var item in enumerable.OrderByDescending(o => o.Time))
            {
                Add(item);
            }
        }
    }

    #endregion

    public class DSMenuItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        public ObservableCollection<DSMenuItem> Children { get; set; }

        public DSMenuItem()
        {
            // Children starts empty rather than null, so a leaf can be recognised by its count.
            Children = new ObservableCollection<DSMenuItem>();
        }
    }
}
