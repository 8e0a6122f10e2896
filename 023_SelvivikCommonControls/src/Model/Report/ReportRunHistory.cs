/*
 * Holds one report run record for data binding: identifiers, ALM fields, run time and type, result
 * counts, status, running user, settings and a collection of run entries. Each setter stores its
 * backing field and then calls OnPropertyChanged with a lambda naming that property, so bound
 * views refresh on every assignment, even when the value is unchanged. String getters turn a null
 * field into string.Empty, so readers never get null. No property depends on another, so they can
 * be set in any order.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;


namespace Selvivik.CommonControls.Model.Report
{
	public class ReportRunHistory : SelvivikViewModelBase
	{
		#region PROPERTY
		int _id;
		int _tP_Id;
		/// <summary>
		/// Created up front so Settings is non-null until a caller assigns null.
		/// </summary>
		private ReportSettings _settings = new ReportSettings();
		string _ALM_Status;
		string _ALM_Message;
		string _ALM_Run_Id;
		string _tP_Name;
		/// <summary>
		/// Stays DateTime.MinValue until Time is set.
		/// </summary>
		DateTime _time;
		int _runType;
		/// <summary>
		/// The count fields start at zero and are set independently; nothing here keeps Total equal
		/// to the sum of the other counts.
		/// </summary>
		int _total;
		int _success;
		int _failed;
		int _warning;
		int _error;
		int _timedOut;
		/// <summary>
		/// Created up front, like _settings, so a binding to Collection finds an empty list rather
		/// than null.
		/// </summary>
		ReportRunModelCollection _collection = new ReportRunModelCollection();
		EStatus _status;

		string _runUser;
		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				this.OnPropertyChanged(() => this.Id);
			}
		}
		public int TP_Id
		{
			get
			{
				return _tP_Id;
			}
			set
			{
				_tP_Id = value;
				this.OnPropertyChanged(() => this.TP_Id);
			}
		}
		public ReportSettings Settings
		{
			get => _settings;
			set
			{
				_settings = value;
				this.OnPropertyChanged(() => this.Settings);
			}
		}
		public string ALM_Status
		{
			get
			{
				// A null field is overwritten with string.Empty here without raising a
				// notification, so later reads skip this branch; the other string getters work the
				// same way.
				if (string.IsNullOrEmpty(_ALM_Status)) { _ALM_Status = string.Empty; }
				return _ALM_Status;
			}
			set
			{
				_ALM_Status = value;
				this.OnPropertyChanged(() => this.ALM_Status);
			}
		}
		public string ALM_Message
		{
			get
			{
				if (string.IsNullOrEmpty(_ALM_Message)) { _ALM_Message = string.Empty; }
				return _ALM_Message;
			}
			set
			{
				_ALM_Message = value;
				this.OnPropertyChanged(() => this.ALM_Message);
			}
		}
		public string ALM_Run_Id
		{
			get
			{
				if (string.IsNullOrEmpty(_ALM_Run_Id)) { _ALM_Run_Id = string.Empty; }
				return _ALM_Run_Id;
			}
			set
			{
				_ALM_Run_Id = value;
				this.OnPropertyChanged(() => this.ALM_Run_Id);
			}
		}
		public string TP_Name
		{
			get
			{
				if (string.IsNullOrEmpty(_tP_Name)) { _tP_Name = string.Empty; }
				return _tP_Name;
			}
			set
			{
				_tP_Name = value;
				this.OnPropertyChanged(() => this.TP_Name);
			}
		}
		public DateTime Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
				this.OnPropertyChanged(() => this.Time);
			}
		}
		public int RunType
		{
			get
			{
				return _runType;
			}
			set
			{
				_runType = value;
				this.OnPropertyChanged(() => this.RunType);
			}
		}
		public int Total
		{
			get
			{
				return _total;
			}
			set
			{
				_total = value;
				this.OnPropertyChanged(() => this.Total);
			}
		}
		public int Success
		{
			get
			{
				return _success;
			}
			set
			{
				_success = value;
				this.OnPropertyChanged(() => this.Success);
			}
		}
		public int Failed
		{
			get
			{
				return _failed;
			}
			set
			{
				_failed = value;
				this.OnPropertyChanged(() => this.Failed);
			}
		}
		public int Warning
		{
			get
			{
				return _warning;
			}
			set
			{
				_warning = value;
				this.OnPropertyChanged(() => this.Warning);
			}
		}
		public int Error
		{
			get
			{
				return _error;
			}
			set
			{
				_error = value;
				this.OnPropertyChanged(() => this.Error);
			}
		}
		public int TimedOut
		{
			get
			{
				return _timedOut;
			}
			set
			{
				_timedOut = value;
				this.OnPropertyChanged(() => this.TimedOut);
			}
		}
		public EStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
				this.OnPropertyChanged(() => this.Status);
			}
		}
		public ReportRunModelCollection Collection
		{
			get => _collection;
			set
			{
				_collection = value;
				this.OnPropertyChanged(() => this.Collection);
			}
		}


		public string RunUser
		{
			get
			{
				if (string.IsNullOrEmpty(_runUser))

				{
					_runUser = string.Empty;
				}
				return _runUser;
			}

			// A null value is stored as given; the next read of RunUser turns it into
			// string.Empty.
			set
			{
				_runUser = value;
				this.OnPropertyChanged(() => this.RunUser);
			}
		}

		#endregion
	}
}
