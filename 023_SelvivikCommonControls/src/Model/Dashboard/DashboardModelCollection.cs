/*
 * An observable list of DashboardModel items that can start empty, from one model or from any
 * sequence. Add(DashboardModelCollection) appends another collection's items one at a time,
 * raising one change notification for each item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Diagnostics.CodeAnalysis;


namespace Selvivik.CommonControls.Model.Dashboard
{
	public class DashboardModelCollection : System.Collections.ObjectModel.ObservableCollection<DashboardModel>
	{
		public DashboardModelCollection()
		{
		}
		public DashboardModelCollection(DashboardModel model)
		{
			base.Add(model);
		}
		public DashboardModelCollection(IEnumerable<DashboardModel> collection)
		{
			foreach (DashboardModel obj in collection)
			{
				base.Add(obj);
			}
		}
		public void Add(DashboardModelCollection collection)
		{
			foreach (DashboardModel item in collection)
			{
				base.Add(item);
			}
		}
	}
}
