/*
 * Holds chart points as bindable objects: each ChartModel setter stores its value and then raises
 * a change notice named by an expression, so a bound chart redraws that point.
 * ChartModelCollection keeps the points in an observable list that reports each add and removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// One point of the upgrade plan's run history chart: the count of a run's report pairs in one
    /// status.
    /// </summary>
    public class ChartModel : SelvivikViewModelBase
    {
        private int _id;
        private EStatus _status;
        private string _name;
        private string _displayName;
        private DateTime _time;
        private int _count;
        private double _value;
        private Brush _color;

        public int Id
        {
            get { return _id; }
            // Notifies on every set, even when the value is unchanged, because no comparison
            // precedes the call; the other setters follow the same pattern.
            set { _id = value; OnPropertyChanged(() => Id); }
        }
        public EStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(() => Status); }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(() => Name); }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; OnPropertyChanged(() => DisplayName); }
        }
        public DateTime Time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged(() => Time); }
        }
        public int Count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged(() => Count); }
        }
        public double Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(() => Value); }
        }
        public Brush Color
        {
            get { return _color; }
            set { _color = value; OnPropertyChanged(() => Color); }
        }
    }

    /// <summary>
    /// The chart's points in the order given.
    /// </summary>
    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        /// <summary>
        /// Starts empty; each point added later raises a collection change.
        /// </summary>
        public ChartModelCollection()
        {
        }

        /// <summary>
        /// Copies the points in enumeration order; a null sequence makes the base constructor throw
        /// ArgumentNullException.
        /// </summary>
        public ChartModelCollection(IEnumerable<ChartModel> points) : base(points)
        {
        }
    }
}
