/*
 * Holds one run-history entry (time, id, TP id and name); every setter stores the value, then
 * raises a change notification through the base view-model so bindings refresh.
 */
using System;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
	public class RunHistory_Item : SelvivikViewModelBase
	{
		private DateTime _time;
		private int _id;
		private int _tP_Id;
		private string _tP_Name;

		public DateTime Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
				OnPropertyChanged(() => Time);
			}
		}

		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				OnPropertyChanged(() => Id);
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
				OnPropertyChanged(() => TP_Id);
			}
		}

		public string TP_Name
		{
			get
			{
				// Reads replace a null name with empty in the field, silently, so callers never
				// receive null.
				if (string.IsNullOrEmpty(_tP_Name))
				{
					_tP_Name = string.Empty;
				}
				return _tP_Name;
			}
			set
			{
				_tP_Name = value;
				OnPropertyChanged(() => TP_Name);
			}
		}
	}
}
