/*
 * Holds chart data points that notify bound views when they change, plus a collection that loads
 * them newest first. Each ChartModel setter stores its field and then passes a lambda naming the
 * property to the inherited OnPropertyChanged. The Name and DisplayName getters never return null.
 * ChartModelCollection can start empty or be filled once from a sequence sorted by Time.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Security
{
    public class ChartModel : SelvivikViewModelBase
    {
        private int _id;
        private EStatus _status;
        private string _name;
        private string _Display_name;
        private DateTime _time;
        private int _count;
        private double _value;
        private Brush _color;

        public int Id
        {
            get { return _id; }
            // The setter calls OnPropertyChanged on every assignment, even when the new value
            // equals the old one.
            set { _id = value; OnPropertyChanged(() => Id); }
        }
        public EStatus Status
        {
            get { return _status; }
            set 
            { 
                _status = value; 
                OnPropertyChanged(() => Status);
            }
        }
        public string Name
        {
            get
            {
                // A null value is replaced by an empty string and stored, with no change
                // notification. For example, after Name = null, reading Name returns "".
                if (string.IsNullOrEmpty(_name))
                    _name = string.Empty;
                return _name;
            }
            set { _name = value; OnPropertyChanged(() => Name); }
        }
        public string DisplayName
        {
            get
            {
                // Same coercion as Name: a null display name reads back as an empty string.
                if (string.IsNullOrEmpty(_Display_name))
                    _Display_name = string.Empty;
                return _Display_name;
            }
            set { _Display_name = value; OnPropertyChanged(() => DisplayName); }
        }
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged(() => Time);
            }
        }
        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                OnPropertyChanged(() => Count);
            }
        }
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(() => Value);
            }
        }
        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }
    }

    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        /// <summary>
        /// Starts empty so callers can add items one at a time.
        /// </summary>
        public ChartModelCollection()
        {

        }

        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            // The sequence is sorted again by Time, descending, so items at 10:00 come before
            // items at 09:00. This sort is stable, so items with equal times keep the order of the
            // incoming sequence.
            foreach (ChartModel graphModel in enumerable.OrderByDescending(o => o.Time))
            {
                Add(graphModel);
            }
        }
    }
}
