/*
 * Holds one chart data point as a bindable view model, and a collection that orders such points
 * newest first. Each setter stores its value and then raises change notification through
 * OnPropertyChanged, without checking whether the value changed. The string getters turn a null
 * value into an empty string, so bindings never receive null.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.SubjectArea
{
    public class ChartModel : SelvivikViewModelBase
    {
        #region Properties

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(() => this.Id); }
        }


        private EStatus _status;
        public EStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(() => this.Status); }
        }

        private string _name;
        public string Name
        {
            get
            {
                // A null or empty backing value is replaced with string.Empty and stored, without
                // raising a change notification.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }

                return _name;
            }
            set { _name = value; OnPropertyChanged(() => this.Name); }
        }

        private string _Display_name;
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_Display_name))
                {
                    _Display_name = string.Empty;
                }

                return _Display_name;
            }
            set { _Display_name = value; OnPropertyChanged(() => this.DisplayName); }
        }

        private DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged(() => this.Time); }
        }

        private int _count;
        public int Count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged(() => this.Count); }
        }

        private double _value;
        public double Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(() => this.Value); }
        }

        private Brush _color;
        public Brush Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(() => this.Color); }
        }

        #endregion Properties
    }

    public class ChartModelCollection : System.Collections.ObjectModel.ObservableCollection<ChartModel>
    {
        public ChartModelCollection()
        {
        }

        /// <summary>
        /// Adds every item of the sequence, so the result holds the same items, only reordered.
        /// </summary>
        public ChartModelCollection(System.Linq.IOrderedEnumerable<ChartModel> enumerable)
        {
            // The query sorts again by Time, newest first, so any order the incoming
            // IOrderedEnumerable already had is replaced. OrderByDescending is stable, so items
            // with equal Time keep their incoming relative order. Example: items with times 1, 3,
            // 2 are added as 3, 2, 1.
            foreach (var item in from o in enumerable
                                 orderby o.Time descending
                                 select o)
            {
                Add(item);
            }
        }
    }
}
