/*
 * Adds name-based DateTime, int and string getters to DataRow; each forwards unchanged to the
 * matching DB method, so conversion rules are those of DB.
 */
using System;
using System.Data;
using System.Text;

namespace Selvivik.Common.Data
{
	public static class DataRowExtensions
	{
		public static DateTime GetDateTime(this DataRow row, string columnName)
		{
			return DB.GetDateTime(row, columnName);
		}

		public static int GetInt(this DataRow row, string columnName)
		{
			return DB.GetInt(row, columnName);
		}

		public static string GetString(this DataRow row, string columnName)
		{
			return DB.GetString(row, columnName);
		}
	}
}
