/*
 * Observable list of ReportModel items that can be built empty, from one item or from a sequence,
 * and extended from another collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Model.Report
{
	public class ReportModelCollection : ObservableCollection<ReportModel>
	{
		public ReportModelCollection()
		{

		}
		public ReportModelCollection(ReportModel model)
		{
			this.Add(model);
		}
		/// <summary>
		/// Appends items one by one in enumeration order, so each addition raises its own change
		/// notification.
		/// </summary>
		public void Add(ReportModelCollection collection)
		{
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}
		public ReportModelCollection(IEnumerable<ReportModel> collection)
		{
			foreach (var item in collection)
			{
				this.Add(item);
			}
		}
	}
}
