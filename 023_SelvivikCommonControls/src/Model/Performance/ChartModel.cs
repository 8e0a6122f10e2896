/*
 * Holds one chart point as bindable properties. Each setter stores the value and raises a change
 * notification through the base class. The string getters hand back an empty string in place of
 * null. ChartModelCollection builds an observable list from any sequence and sorts the items by
 * Time before adding them, so consumers read the points in time order.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Selvivik.CommonControls.Model.Performance
{
	public class ChartModel : SelvivikViewModelBase
	{
		private int _id;
		public int Id
		{
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged(() => this.Id);
			}
		}

		private EStatus _status;
		public EStatus Status
		{
			get { return _status; }
			set
			{
				_status = value;
				OnPropertyChanged(() => this.Status);
			}
		}

		private string _name;
		public string Name
		{
			get
			{
				// A null or empty name is replaced by an empty string and kept, with no change
				// notification, so bindings never receive null.
				if (string.IsNullOrEmpty(_name))
				{
					_name = string.Empty;
				}
				return _name;
			}
			set
			{
				_name = value;
				OnPropertyChanged(() => this.Name);
			}
		}

		private DateTime _time;
		public DateTime Time
		{
			get { return _time; }
			set
			{
				_time = value;
				OnPropertyChanged(() => this.Time);
			}
		}
		private double _time_hours;
		public double Time_hours
		{
			get { return _time_hours; }
			set
			{
				_time_hours = value;
				OnPropertyChanged(() => this.Time_hours);
			}
		}

		private string _category;
		public string Category
		{
			get {
				// This works the same way as Name: null becomes a stored empty string, with no
				// notification.
				if (string.IsNullOrEmpty(_category))
				{
					_category = string.Empty;
				}
				
				return _category; }
			set
			{
				_category = value;
				OnPropertyChanged(() => this.Category);
			}
		}

		private double _value;
		public double Value
		{
			get { return _value; }
			set
			{
				_value = value;
				OnPropertyChanged(() => this.Value);
			}
		}

		private int _count;
		public int Count
		{
			get
			{
				return _count;
			}
			set
			{
				_count = value;
				OnPropertyChanged(() => this.Count);
			}
		}

		private Brush _color;
		public Brush Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				OnPropertyChanged(() => Color);
			}
		}
	}

	public class ChartModelCollection : ObservableCollection<ChartModel>
	{
		public ChartModelCollection() : base() { }

		public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
		{
			// OrderBy starts a fresh sort by Time, so the caller's ordering is kept only as the
			// tie-break. Because the sort is stable, points already ordered by Category that share
			// one Time stay in Category order.
			foreach(ChartModel chartModel in enumerable.OrderBy(o => o.Time))
			{
				this.Add(chartModel);
			}
		}

		public ChartModelCollection(IEnumerable<ChartModel> enumerable)
		{
			// Any sequence is sorted by Time on the way in. For example, points at 10:05, 10:00
			// and 10:02 are added as 10:00, 10:02 and 10:05.
			foreach (ChartModel chartModel in enumerable.OrderBy(o => o.Time))
			{
				this.Add(chartModel);
			}
		}
	}

}
