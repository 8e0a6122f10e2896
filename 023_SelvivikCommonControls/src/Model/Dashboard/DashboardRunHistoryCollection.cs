/*
 * An observable list of DashboardRunHistory records built empty, from a sorted or unsorted
 * sequence, or extended by another collection. Items are appended in enumeration order, so a
 * sorted query keeps its order in the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Dashboard
{
	public class DashboardRunHistoryCollection : ObservableCollection<DashboardRunHistory>
	{
		public DashboardRunHistoryCollection()
		{
		}
		/// <summary>
		/// The compiler picks this overload for OrderBy results because IOrderedEnumerable is more
		/// specific than IEnumerable; both overloads copy items the same way.
		/// </summary>
		public DashboardRunHistoryCollection(IOrderedEnumerable<DashboardRunHistory> orderedEnumerable)
		{
			foreach (DashboardRunHistory rr in orderedEnumerable)
			{
				Add(rr);
			}
		}
		public DashboardRunHistoryCollection(IEnumerable<DashboardRunHistory> collection)
		{
			foreach (DashboardRunHistory rr in collection)
			{
				Add(rr);
			}
		}
		public void Add(DashboardRunHistoryCollection collection)
		{
			foreach (DashboardRunHistory rr in collection)
			{
				this.Add(rr);
			}
		}
	}
}
