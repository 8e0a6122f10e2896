/*
 * Holds one dashboard run-history record for binding: run and test identifiers, the run time and
 * type, counts per outcome, an overall status, ALM result strings, the running user and a nested
 * collection of runs. Every setter stores its value and then calls the base OnPropertyChanged, so
 * bound views refresh on each assignment. The string getters turn a null or empty field into
 * string.Empty and keep it, so bindings never receive null. None of the properties depend on one
 * another, so they can be set in any order.
 */
using System;
using System.Web;
using Selvivik.Entities;
using System.Diagnostics.CodeAnalysis;

namespace Selvivik.CommonControls.Model.Dashboard
{
	public class DashboardRunHistory : SelvivikViewModelBase
	{

		private int _id;
		private int _tP_Id;
		private string _tP_Name;
		private DateTime _time;
		private int _runType;
		private int _total;
		private int _success;
		private int _warning;
		private int _failed;
		private int _error;
		private int _timedOut;
		private EStatus _status;
		private string _ALM_Status;
		private string _ALM_Message;
		private string _ALM_Run_Id;
		/// <summary>
		/// Starts as an empty collection so Collection is non-null until a caller assigns something
		/// else, including null.
		/// </summary>
		private DashboardsRunModelCollection _collection = new DashboardsRunModelCollection();

		public int Id
		{ get { return _id; } set { _id = value; OnPropertyChanged(() => Id); } }
		public int TP_Id { get { return _tP_Id; } set { _tP_Id = value; OnPropertyChanged(() => TP_Id); } }
		/// <summary>
		/// On read, a null field is replaced by string.Empty and stored without a change
		/// notification, since the visible value stays empty.
		/// </summary>
		public string TP_Name
		{
			get
			{
				if (string.IsNullOrEmpty(_tP_Name))
				{
					_tP_Name = string.Empty;
				}
				return _tP_Name;
			}
			set { _tP_Name = value; OnPropertyChanged(() => TP_Name); }
		}
		public DateTime Time { get { return _time; } set { _time = value; OnPropertyChanged(() => Time); } }
		public int RunType { get { return _runType; } set { _runType = value; OnPropertyChanged(() => RunType); } }
		/// <summary>
		/// Total is stored as given; nothing here checks it against the sum of Success, Warning,
		/// Failed, Error and TimedOut.
		/// </summary>
		public int Total { get { return _total; } set { _total = value; OnPropertyChanged(() => Total); } }
		public int Success { get { return _success; } set { _success = value; OnPropertyChanged(() => Success); } }
		public int Warning { get { return _warning; } set { _warning = value; OnPropertyChanged(() => Warning); } }
		public int Failed { get { return _failed; } set { _failed = value; OnPropertyChanged(() => Failed); } }
		public int Error { get { return _error; } set { _error = value; OnPropertyChanged(() => Error); } }
		public int TimedOut { get { return _timedOut; } set { _timedOut = value; OnPropertyChanged(() => TimedOut); } }
		public EStatus Status { get { return _status; } set { _status = value; OnPropertyChanged(() => Status); } }
		public DashboardsRunModelCollection Collection
		{
			get { return _collection; }
			set { _collection = value; OnPropertyChanged(() => Collection); }
		}
		/// <summary>
		/// The three ALM strings use the same null-to-empty rule as TP_Name, so an unset ALM result
		/// reads as "".
		/// </summary>
		public string ALM_Status
		{
			get
			{
				if (string.IsNullOrEmpty(_ALM_Status))
				{
					_ALM_Status = string.Empty;
				}
				return _ALM_Status;
			}
			set { _ALM_Status = value; OnPropertyChanged(() => ALM_Status); }
		}
		public string ALM_Message
		{
			get
			{
				if (string.IsNullOrEmpty(_ALM_Message))
				{
					_ALM_Message = string.Empty;
				}
				return _ALM_Message;
			}
			set { _ALM_Message = value; OnPropertyChanged(() => ALM_Message); }
		}
		public string ALM_Run_Id
		{
			get
			{
				if (string.IsNullOrEmpty(_ALM_Run_Id))
				{
					_ALM_Run_Id = string.Empty;
				}
				return _ALM_Run_Id;
			}
			set { _ALM_Run_Id = value; OnPropertyChanged(() => ALM_Run_Id); }
		}

		public void LoadData()
		{
		}
		/// <summary>
		/// Same null-to-empty rule as TP_Name; its backing field is declared after the property,
		/// which C# allows.
		/// </summary>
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
			set { _runUser = value; OnPropertyChanged(() => RunUser); }
		}
		private string _runUser;
	}
}
