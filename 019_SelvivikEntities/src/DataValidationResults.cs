/*
 * Holds the outcome of one validation rule run: the rule's identity and text, the queries tied to
 * it, total and failed counts, timing, status and result rows in a DataTable. Most setters store
 * the value and then raise a property-changed notification through the base class's
 * OnPropertyChanged. The property is named with a lambda, so renaming the property keeps the
 * notified name in step. ErrResults and Run_Id store their value without notifying.
 */
using System;

using System.Data;
using System.Linq.Expressions;

namespace Selvivik.Entities
{
	public class DataValidationResults : Repository
	{
		public DataValidationResults()
		{
		}

		public string MESSAGE
		{
			get
			{
				return this._MESSAGE;
			}
			set
			{
				this._MESSAGE = value;
				// The notification fires on every set, even when the new value equals the old one.
				OnPropertyChanged<string>(() => this.MESSAGE);
			}
		}

		public int TOTAL_COUNT
		{
			get
			{
				return this._TOTAL_COUNT;
			}
			set
			{
				this._TOTAL_COUNT = value;
				OnPropertyChanged<int>(() => this.TOTAL_COUNT);
			}
		}

		public int FAILED_COUNT
		{
			get
			{
				return this._FAILED_COUNT;
			}
			set
			{
				this._FAILED_COUNT = value;
				OnPropertyChanged<int>(() => this.FAILED_COUNT);
			}
		}

		/// <summary>
		/// FAILED_COUNT_QUERY, TOTAL_COUNT_QUERY and TOTAL_QUERY are stored as plain strings, and
		/// nothing in this class runs them or derives FAILED_COUNT or TOTAL_COUNT from them.
		/// </summary>
		public string FAILED_COUNT_QUERY
		{
			get
			{
				return this._FAILED_COUNT_QUERY;
			}
			set
			{
				this._FAILED_COUNT_QUERY = value;
				OnPropertyChanged<string>(() => this.FAILED_COUNT_QUERY);
			}
		}

		public string TOTAL_COUNT_QUERY
		{
			get
			{
				return this._TOTAL_COUNT_QUERY;
			}
			set
			{
				this._TOTAL_COUNT_QUERY = value;
				OnPropertyChanged<string>(() => this.TOTAL_COUNT_QUERY);
			}
		}

		public string TOTAL_QUERY
		{
			get
			{
				return this._TOTAL_QUERY;
			}
			set
			{
				this._TOTAL_QUERY = value;
				OnPropertyChanged<string>(() => this.TOTAL_QUERY);
			}
		}

		public int RULE_ID
		{
			get
			{
				return this._RULE_ID;
			}
			set
			{
				this._RULE_ID = value;
				OnPropertyChanged<int>(() => this.RULE_ID);
			}
		}

		public DateTime STARTTIME
		{
			get
			{
				return this._STARTTIME;
			}
			set
			{
				this._STARTTIME = value;
				OnPropertyChanged<DateTime>(() => this.STARTTIME);
			}
		}

		public DateTime ENDTIME
		{
			get
			{
				return this._ENDTIME;
			}
			set
			{
				this._ENDTIME = value;
				OnPropertyChanged<DateTime>(() => this.ENDTIME);
			}
		}

		public string RULE_DESC
		{
			get
			{
				return this._RULE_DESC;
			}
			set
			{
				this._RULE_DESC = value;
				OnPropertyChanged<string>(() => this.RULE_DESC);
			}
		}

		public string STATUS
		{
			get
			{
				return this._STATUS;
			}
			set
			{
				this._STATUS = value;
				OnPropertyChanged<string>(() => this.STATUS);
			}
		}

		/// <summary>
		/// This is set on its own and is not computed from FAILED_COUNT and TOTAL_COUNT here, so
		/// callers must update it together with the counts to keep them consistent.
		/// </summary>
		public double PercentageFailed
		{
			get
			{
				return this._PercentageFailed;
			}
			set
			{
				this._PercentageFailed = value;
				OnPropertyChanged<double>(() => this.PercentageFailed);
			}
		}

		/// <summary>
		/// RUNDURATION is likewise independent of STARTTIME and ENDTIME, and setting either time
		/// does not change it.
		/// </summary>
		public double RUNDURATION
		{
			get
			{
				return this._RUNDURATION;
			}
			set
			{
				this._RUNDURATION = value;
				OnPropertyChanged<double>(() => this.RUNDURATION);
			}
		}

		public string RULE_NAME
		{
			get
			{
				return this._RULE_NAME;
			}
			set
			{
				this._RULE_NAME = value;
				OnPropertyChanged<string>(() => this.RULE_NAME);
			}
		}

		public string COLUMN_NAME
		{
			get
			{
				return this._COLUMN_NAME;
			}
			set
			{
				this._COLUMN_NAME = value;
				OnPropertyChanged<string>(() => this.COLUMN_NAME);
			}
		}

		public string COLUMN_ID
		{
			get
			{
				return this._COLUMN_ID;
			}
			set
			{
				this._COLUMN_ID = value;
				OnPropertyChanged<string>(() => this.COLUMN_ID);
			}
		}

		public int RULE_RUN_ID
		{
			get
			{
				return this._RULE_RUN_ID;
			}
			set
			{
				this._RULE_RUN_ID = value;
				OnPropertyChanged<int>(() => this.RULE_RUN_ID);
			}
		}

		/// <summary>
		/// Unlike the other properties, ErrResults and Run_Id raise no property-changed
		/// notification, so listeners get no event when they change.
		/// </summary>
		public string ErrResults
		{
			get
			{
				return this._errResults;
			}
			set
			{
				this._errResults = value;
			}
		}

		public int Run_Id
		{
			get
			{
				return this._Run_Id;
			}
			set
			{
				this._Run_Id = value;
			}
		}

		/// <summary>
		/// The DataTable reference is stored as given, so later edits to that table show up here
		/// without another notification, and only assigning a new reference notifies.
		/// </summary>
		public DataTable RULEDATA
		{
			get
			{
				return this._RULEDATA;
			}
			set
			{
				this._RULEDATA = value;
				OnPropertyChanged<DataTable>(() => this.RULEDATA);
			}
		}

		/// <summary>
		/// These backing fields are written only through the property setters above.
		/// </summary>
		private string _MESSAGE;

		private int _TOTAL_COUNT;

		private int _FAILED_COUNT;

		private string _FAILED_COUNT_QUERY;

		private string _TOTAL_COUNT_QUERY;

		private string _TOTAL_QUERY;

		private int _RULE_ID;

		private DateTime _STARTTIME;

		private DateTime _ENDTIME;

		private string _RULE_DESC;

		private string _STATUS;

		private double _PercentageFailed;

		private double _RUNDURATION;

		private string _RULE_NAME;

		private string _COLUMN_NAME;

		private string _COLUMN_ID;

		private int _RULE_RUN_ID;

		private string _errResults;

		private int _Run_Id;

		private DataTable _RULEDATA;
	}
}
