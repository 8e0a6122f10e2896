/*
 * Observable list of run-history entries that fills itself item by item, so an append raises one
 * collection-change notification per item rather than a single reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model
{
	public class RunHistory_ItemCollection : ObservableCollection<RunHistory_Item>
	{
		public RunHistory_ItemCollection()
		{
		}

		/// <summary>
		/// Enumerates in the given sort order, so entries keep that order.
		/// </summary>
		public RunHistory_ItemCollection(IOrderedEnumerable<RunHistory_Item> collection)
		{
			foreach (RunHistory_Item item in collection)
			{
				Add(item);
			}
		}

		public RunHistory_ItemCollection(IEnumerable<RunHistory_Item> collection)
		{
			foreach (RunHistory_Item item in collection)
			{
				Add(item);
			}
		}

		public void Add(RunHistory_ItemCollection collection)
		{
			foreach (RunHistory_Item item in collection)
			{
				Add(item);
			}
		}
	}
}
