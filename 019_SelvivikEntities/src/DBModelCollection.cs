/*
 * Keeps DBModel items in an observable list that can start empty, from one item or as a copy of
 * another sequence, and deep-copies itself by serializing to XML and reading the result back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Selvivik.Common.Helper;

namespace Selvivik.Entities
{
	public class DBModelCollection : ObservableCollection<DBModel>
	{
		public DBModelCollection()
		{
		}

		public DBModelCollection(IEnumerable<DBModel> iEnumerable)
		{
			this.Clear();
			foreach (var value in iEnumerable)
			{
				base.Add(value);
			}
		}

		public DBModelCollection(DBModel model)
		{
			base.Add(model);
		}

		public DBModelCollection(DBModelCollection collection)
		{
			this.Clear();
			foreach (var value in collection)
			{
				base.Add(value);
			}
		}

		/// <summary>
		/// This replaces rather than appends: the current items are cleared first, then each item
		/// of the given collection is added in order.
		/// </summary>
		public void Add(DBModelCollection collection)
		{
			this.Clear();
			foreach (var value in collection)
			{
				base.Add(value);
			}
		}

		public DBModelCollection Clone()
		{
			string xml = XmlHelper.Serialize(this);
			return XmlHelper.Deserialize<DBModelCollection>(xml);
		}
	}
}
