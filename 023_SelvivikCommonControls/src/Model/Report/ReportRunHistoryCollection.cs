/*
 * Observable list of ReportRunHistory records, built empty or from any sequence, that can be
 * extended from another such collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;


namespace Selvivik.CommonControls.Model.Report
{
	public class ReportRunHistoryCollection : ObservableCollection<ReportRunHistory>
	{
		public ReportRunHistoryCollection()
		{

		}
		public ReportRunHistoryCollection(IEnumerable<ReportRunHistory> collection)
		{
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}
		/// <summary>
		/// Adds items one at a time, raising one change notification per item.
		/// </summary>
		public void Add(ReportRunHistoryCollection collection)
		{
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}
	}
}
