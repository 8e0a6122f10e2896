/*
 * Holds one chart data point as a bindable view model and gathers such points into an observable
 * collection ordered by Time. Each property setter stores its value and then calls
 * OnPropertyChanged with a lambda naming that property, so the notification comes after the
 * assignment. The collection constructors sort their input by Time in ascending order once, while
 * the collection is built. Items added later are not re-sorted.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Selvivik.CommonControls.Model.DataCompare
{
    public class ChartModel : SelvivikViewModelBase
    {
        private int _id;
        public int Id { get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }

        private EStatus _status;
        public EStatus Status { get { return _status; } set { _status = value; OnPropertyChanged(() => Status); } }

        private string _name;
        /// <summary>
        /// A null or empty name is stored back as string.Empty, so this getter never returns null.
        /// Category behaves the same way.
        /// </summary>
        public string Name { get { if (string.IsNullOrEmpty(_name)) { _name = string.Empty; } return _name; } set { _name = value; OnPropertyChanged(() => Name); } }

        private DateTime _time;
        public DateTime Time { get { return _time; } set { _time = value; OnPropertyChanged(() => Time); } }

        private double _time_hours;
        /// <summary>
        /// Kept separate from Time; nothing here derives one value from the other.
        /// </summary>
        public double Time_hours { get { return _time_hours; } set { _time_hours = value;  OnPropertyChanged(() => Time_hours); } }

        private string _category;
        public string Category { get { if (string.IsNullOrEmpty(_category)) { _category = string.Empty; } return _category; } set { _category = value; OnPropertyChanged(() => Category); } }

        private double _value;
        public double Value { get { return _value; } set { _value = value; OnPropertyChanged(() => Value); } }

        private int _count;
        public int Count { get { return _count; } set { _count = value; OnPropertyChanged(() => Count); } }

        private Brush _color;
        public Brush Color { get { return _color; } set { _color = value; OnPropertyChanged(() => Color); } }
    }

    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        public ChartModelCollection() { }

        /// <summary>
        /// OrderBy replaces any ordering the input already had, but it is stable, so points with
        /// equal Time stay in the order the input gave them.
        /// </summary>
        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            foreach (var item in enumerable.OrderBy(o=>o.Time))
            {
                Add(item);
            }
        }

        public ChartModelCollection(IEnumerable<ChartModel> enumerable)
        {
            foreach (var item in enumerable.OrderBy(o => o.Time))
            {
                Add(item);
            }
        }
    }
}
