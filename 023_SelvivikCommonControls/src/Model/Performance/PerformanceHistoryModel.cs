/*
 * Holds one history entry for a performance run as notifying properties: identifiers, start time,
 * run type, outcome counters, status, the user who ran it and a nested list of the run's
 * individual results. The string getters substitute an empty string for null.
 * PerformanceHistoryModelCollection fills itself from a sequence in the given order. Its Add
 * overload that takes another collection clears the list first, so it replaces the contents rather
 * than appending.
 */
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Performance
{
	public class PerformanceHistoryModel : SelvivikViewModelBase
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

		private int _tP_Id;
		public int TP_Id
		{
			get { return _tP_Id; }
			set
			{
				_tP_Id = value;
				OnPropertyChanged(() => this.TP_Id);
			}
		}

		private string _tP_Name;
		public string TP_Name
		{
			get
			{
				// A null or empty name is stored back as an empty string without raising a
				// notification.
				if (string.IsNullOrEmpty(_tP_Name))
				{
					_tP_Name = string.Empty;
				}
				return _tP_Name;
			}
			set
			{
				_tP_Name = value;
				OnPropertyChanged(() => this.TP_Name);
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

		private int _runType;
		public int RunType
		{
			get { return _runType; }
			set
			{
				_runType = value;
				OnPropertyChanged(() => this.RunType);
			}
		}

		/// <summary>
		/// Nothing in this class ties Total to Success, Failed, Warning, Error and TimedOut; each
		/// counter is set on its own.
		/// </summary>
		private int _total;
		public int Total
		{
			get { return _total; }
			set
			{
				_total = value;
				OnPropertyChanged(() => this.Total);
			}
		}

		private int _success;
		public int Success
		{
			get { return _success; }
			set
			{
				_success = value;
				OnPropertyChanged(() => this.Success);
			}
		}

		private int _failed;
		public int Failed
		{
			get { return _failed; }
			set
			{
				_failed = value;
				OnPropertyChanged(() => this.Failed);
			}
		}

		private int _warning;
		public int Warning
		{
			get { return _warning; }
			set
			{
				_warning = value;
				OnPropertyChanged(() => this.Warning);
			}
		}

		private int _error;
		public int Error
		{
			get { return _error; }
			set
			{
				_error = value;
				OnPropertyChanged(() => this.Error);
			}
		}

		private int _timedOut;
		public int TimedOut
		{
			get { return _timedOut; }
			set
			{
				_timedOut = value;
				OnPropertyChanged(() => this.TimedOut);
			}
		}

		private EStatus _status;
		public EStatus Status
		{
			get { return _status; }
			set
			{
				_status = value;
				OnPropertyChanged(() => Status);
			}
		}

		/// <summary>
		/// The list starts empty, so a new entry can be enumerated without a null check unless a
		/// caller assigns null.
		/// </summary>
		private PerformanceRunModelCollection _collection = new PerformanceRunModelCollection();
		public PerformanceRunModelCollection Collection
		{
			get
			{
				return _collection;
			}
			set
			{
				_collection = value;
				OnPropertyChanged(() => Collection);
			}
		}

		private string _runUser;
		public string RunUser
		{
			get
			{
				// A missing user reads as an empty string, stored back silently.
				if (string.IsNullOrEmpty(_runUser))
				{
					_runUser = string.Empty;
				}
				return _runUser;
			}
			set
			{
				_runUser = value;
				OnPropertyChanged(() => this.RunUser);
			}
		}
	}

	public class PerformanceHistoryModelCollection : ObservableCollection<PerformanceHistoryModel>
	{
		public PerformanceHistoryModelCollection()
		{
		}

		public PerformanceHistoryModelCollection(IEnumerable<PerformanceHistoryModel> collection) : base()
		{
			this.Clear();
			// Items are added in the order the sequence yields them, with no sorting.
			foreach (PerformanceHistoryModel model in collection)
			{
				this.Add(model);
			}
		}

		/// <summary>
		/// Clearing first makes this a replace. A list of five entries given a collection of two
		/// ends with those two. The inner Add call resolves to the single-item Add inherited from
		/// the base collection.
		/// </summary>
		public void Add(PerformanceHistoryModelCollection collection)
		{
			this.Clear();
			foreach (PerformanceHistoryModel model in collection)
			{
				this.Add(model);
			}
		}
	}
}
