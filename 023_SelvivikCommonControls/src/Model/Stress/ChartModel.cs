/*
 * Defines the data models behind stress-run charts: per-sample points (ChartModel,
 * ChartStatusModel, LineChartModel), per-run bar values (BarChartModel), selectable groups and run
 * items, and an ObservableCollection subclass for each. Most setters in the
 * SelvivikViewModelBase-derived classes store the value and then call OnPropertyChanged with a
 * lambda naming the property. Their string getters turn null into string.Empty.
 * ChartModelCollection and ChartStatusCollection re-sort their constructor input newest first and
 * can absorb another collection of the same kind. PropertyConverter turns a WPF multi-binding's
 * values into a (Type, property name) pair, falling back to the StressRunResult type.
 */
using Selvivik.Entities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class ChartModel : SelvivikViewModelBase
    {
        #region [Private Variables]
        /// <summary>
        /// Backing fields for the properties below; each setter writes its field before calling
        /// OnPropertyChanged, so a handler that reads the property back sees the new value.
        /// </summary>
        private int _id;
        private string _name;
        private DateTime _time;
        private double _value;
        private double _avgruntimevalue;
        private double _maxruntimevalue;
        private double _minruntimevalue;
        private double _bytespersecvalue;
        private string _runCode;
        private Brush _color;

        #endregion

        #region [Public Properties]

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                // There is no equality check, so every assignment calls OnPropertyChanged, even
                // one that writes the same value again.
                _id = value;
                OnPropertyChanged<int>(() => this.Id);
            }
        }
       
        public string Name
        {
            get
            {
                // Null or empty is replaced with string.Empty and stored, so Name never returns
                // null; this write happens inside the getter and calls no OnPropertyChanged.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged<string>(() => this.Name);
            }
        }

        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged<DateTime>(() => this.Time);
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged<double>(() => this.Value);
            }
        }
        public double avgruntimeValue
        {
            get { return _avgruntimevalue; }
            set
            {
                _avgruntimevalue = value;
                OnPropertyChanged<double>(() => this.avgruntimeValue);
            }
        }
        public double maxruntimeValue
        {
            get { return _maxruntimevalue; }
            set
            {
                _maxruntimevalue = value;
                OnPropertyChanged<double>(() => this.maxruntimeValue);
            }
        }
        public double minruntimevalue
        {
            get { return _minruntimevalue; }
            set
            {
                _minruntimevalue = value;
                OnPropertyChanged<double>(() => this.minruntimevalue);
            }
        }

        public double bytespersecvalue
        {
            get { return _bytespersecvalue; }
            set
            {
                _bytespersecvalue = value;
                OnPropertyChanged<double>(() => this.bytespersecvalue);
            }
        }

        public string runCode
        {
            get
            {
                // Same normalization as Name: a null run code is stored and returned as
                // string.Empty.
                if (string.IsNullOrEmpty(_runCode))
                {
                    _runCode = string.Empty;
                }
                return _runCode;
            }
            set
            {
                _runCode = value;
                OnPropertyChanged<string>(() => this.runCode);
            }
        }

        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged<Brush>(() => this.Color);
            }
        }

        #endregion
    }

    public partial class ChartStatusModel : SelvivikViewModelBase
    {
        #region [Private Variables]
        /// <summary>
        /// Same shape as ChartModel, but the three double fields after _value hold separate figures
        /// for OK, time-out and forbidden results.
        /// </summary>
        private int _id;
        private string _StatusCode;
        private string _runCode;
        private DateTime _time;
        private double _value;
        private double _Okvalue;
        private double _TimeOutvalue;
        private double _Forbiddenvalue;
        private Brush _color;

        #endregion

        #region [Public Properties]

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged<int>(() => this.Id);
            }
        }
        public string StatusCode
        {
            get
            {
                // A null status code is stored and returned as string.Empty, so callers can
                // compare it without a null check.
                if (string.IsNullOrEmpty(_StatusCode))
                {
                    _StatusCode = string.Empty;
                }
                return _StatusCode;
            }
            set
            {
                _StatusCode = value;
                OnPropertyChanged<string>(() => this.StatusCode);
            }
        }
        public string runCode
        {
            get
            {
                if (string.IsNullOrEmpty(_runCode))
                {
                    _runCode = string.Empty;
                }
                return _runCode;
            }
            set
            {
                _runCode = value;
                OnPropertyChanged<string>(() => this.runCode);
            }
        }

        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged<DateTime>(() => this.Time);
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged<double>(() => this.Value);
            }
        }
        public double Okvalue
        {
            get { return _Okvalue; }
            set
            {
                _Okvalue = value;
                OnPropertyChanged<double>(() => this.Okvalue);
            }
        }
        public double TimeOutvalue
        {
            get { return _TimeOutvalue; }
            set
            {
                _TimeOutvalue = value;
                OnPropertyChanged<double>(() => this.TimeOutvalue);
            }
        }
        public double Forbiddenvalue
        {
            get { return _Forbiddenvalue; }
            set
            {
                _Forbiddenvalue = value;
                OnPropertyChanged<double>(() => this.Forbiddenvalue);
            }
        }
        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged<Brush>(() => this.Color);
            }
        }

        #endregion
    }

    /// <summary>
    /// Collection of chart points; being an ObservableCollection, each Add raises a
    /// collection-changed notification.
    /// </summary>
    public class ChartModelCollection : System.Collections.ObjectModel.ObservableCollection<ChartModel>
    {
        public ChartModelCollection()
        { }

        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            // The input's own ordering is discarded and the items are re-sorted by Time, latest
            // first; points at earlier, middle and later times come out later, middle, earlier.
            foreach (var item in enumerable.OrderByDescending(o => o.Time))
            {
                this.Add(item);
            }
        }


        /// <summary>
        /// Appends every point of another collection in its existing order; the same object
        /// references end up in both collections.
        /// </summary>
        public void Add(ChartModelCollection cCollection)
        {
            // A null collection is ignored instead of throwing.
            if (cCollection != null)
            {
                foreach (var cm in cCollection)
                {
                    this.Add(cm);
                }
            }
        }
    }

    public class ChartStatusCollection : System.Collections.ObjectModel.ObservableCollection<ChartStatusModel>
    {
        public ChartStatusCollection()
        { }

        public ChartStatusCollection(IOrderedEnumerable<ChartStatusModel> enumerable)
        {
            // As in ChartModelCollection, the incoming order is replaced by Time descending, so
            // the newest status point is at index 0.
            foreach (var item in enumerable.OrderByDescending(o => o.Time))
            {
                this.Add(item);
            }
        }


        public void Add(ChartStatusCollection cCollection)
        {
            // A null argument adds nothing.
            if (cCollection != null)
            {
                foreach (var cm in cCollection)
                {
                    this.Add(cm);
                }
            }
        }
    }

    /// <summary>
    /// Plain auto-properties with no base class, so changing IsSelected or IsEnabled calls no
    /// OnPropertyChanged.
    /// </summary>
    public class Group
    {
        public int Id { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public eGroup GroupType { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class GroupCollection : System.Collections.ObjectModel.ObservableCollection<Group>
    {

        public GroupCollection()
        { }

        public override string ToString()
        {
            // Joins the names of the selected groups with a bare comma: groups A (selected), B and
            // C (selected) give "A,C", and no selection gives an empty string.
            return string.Join(",", (from i in this.Items where i.IsSelected select i.Name).ToArray());
        }
    }

    /// <summary>
    /// One sample of a line chart; TimeStamp is a long whose unit is not fixed by this class.
    /// </summary>
    public class LineChartModel : SelvivikViewModelBase
    {
        #region [Private Variables]
        private long _timeStamp;
        private int _activeThreads;
        private double _avgRunTime;
        private int _responsecount;
        private int _responsecountpersec;
        #endregion
        #region [Public Properties]
        public long TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                _timeStamp = value;
                OnPropertyChanged<long>(() => this.TimeStamp);
            }
        }
        public int ActiveThreads
        {
            get
            {
                return _activeThreads;
            }
            set
            {
                _activeThreads = value;
                OnPropertyChanged<int>(() => this.ActiveThreads);
            }
        }

        public double AvgRunTime
        {
            get
            {
                return _avgRunTime;
            }
            set
            {
                _avgRunTime = value;
                OnPropertyChanged<double>(() => this.AvgRunTime);
            }
        }

        public int Response_Count
        {
            get
            {
                return _responsecount;
            }
            set
            {
                _responsecount = value;
                OnPropertyChanged<int>(() => this.Response_Count);
            }
        }
        public int Response_Count_PerSec
        {
            get
            {
                return _responsecountpersec;
            }
            set
            {
                _responsecountpersec = value;
                OnPropertyChanged<int>(() => this.Response_Count_PerSec);
            }
        }

        #endregion
    }

    public class LineChartModelCollection : System.Collections.ObjectModel.ObservableCollection<LineChartModel>
    {
        public LineChartModelCollection()
        { }
    }

    public class BarChartModel : SelvivikViewModelBase
    {
        #region [Private Variables]
        /// <summary>
        /// Unlike Value, BytePerSec, Response_Count and RunNumber, the Run, RunId and Count setters
        /// only store their value and call no OnPropertyChanged.
        /// </summary>
        private eRun _run;
        private int _runId;
        private string _runNumber;
        private double _value;
        private double _bytePerSec;
        private int _responsecount;
        private int _count;
        #endregion

        #region [Public Properties]
        public eRun Run
        {
            get
            {
                return _run;
            }
            set
            {
                _run = value;
            }
        }

        public int RunId
        {
            get
            {
                return _runId;
            }
            set
            {
                _runId = value;
            }
        }

        public string RunNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_runNumber))
                {
                    _runNumber = string.Empty;
                }
                return _runNumber;
            }
            set
            {
                _runNumber = value;
                OnPropertyChanged<string>(() => this.RunNumber);
            }
        }
        public double RunAvgTime
        {
            get
            {
                // Computed on every read as Value divided by Count, in double arithmetic: Value
                // 300 and Count 4 give 75. A Count of 0 yields Infinity, or NaN when Value is also
                // 0, instead of an exception. Changing Value raises a notification for Value only,
                // not for this property.
                return Value / this.Count;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged<double>(() => this.Value);
            }
        }

        public double TotalBytesPerSec
        {
            get
            {
                // Same division as RunAvgTime, applied to BytePerSec: 5000 over a Count of 2 gives
                // 2500, and a Count of 0 gives Infinity or NaN.
                return this.BytePerSec / this.Count;
            }
        }

        public double BytePerSec
        {
            get
            {
                return _bytePerSec;
            }
            set
            {
                _bytePerSec = value;
                OnPropertyChanged<double>(() => this.BytePerSec);
            }
        }
        public int Response_Count
        {
            get
            {
                return _responsecount;
            }
            set
            {
                _responsecount = value;
                OnPropertyChanged<int>(() => this.Response_Count);
            }
        }
        /// <summary>
        /// Divisor for RunAvgTime and TotalBytesPerSec; it should be set before those are read.
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
            }
        }
       
        #endregion
    }

    public class BarChartModelCollection : System.Collections.ObjectModel.ObservableCollection<BarChartModel>
    {
        public BarChartModelCollection()
        { }
    }

    public class RunItem
    {
        public int RunId { get; set; }
        public string Name { get; set; }
        public int UserCount { get; set; }
        public eRun RunIndex { get; set; }

        public override string ToString()
        {
            // Formats as id, name and user count separated by " - ": RunId 7, Name "Login" and
            // UserCount 25 give "7 - Login - 25"; a null Name becomes an empty segment.
            return this.RunId + " - " + this.Name + " - " + this.UserCount;
        }
    }

    public class PropertyConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is expected to be a Type; anything else, including null, fails the cast.
            Type t = values[0] as Type;
            if (t == null)
            {
                // Returns the StressRunResult type object itself, not an instance, as the
                // fallback.
                return typeof(StressRunResult);
            }
            else
            {
                // values[1] must exist whenever values[0] is a Type; a non-string there becomes
                // null in the tuple.
                string prop = values[1] as string;
                return new Tuple<Type,string>(t,prop);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: any attempt to convert back throws NotSupportedException.
            throw new NotSupportedException();
        }
    }

    public class RunItemCollection : System.Collections.ObjectModel.ObservableCollection<RunItem>
    {
        public RunItemCollection()
        { }
    }
}
