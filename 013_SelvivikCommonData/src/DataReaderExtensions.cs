/*
 * Exposes column-name getters on DbDataReader that forward to the DB helpers. WriteCsv streams the
 * reader's remaining rows into a tab-separated text file and reports how many rows it wrote.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace Selvivik.Common.Data
{
	public static class DataReaderExtensions
	{
		public static bool GetBoolean(this DbDataReader reader, string columnName)
		{
			return DB.GetBoolean(reader, columnName);
		}

		public static DateTime GetDateTime(this DbDataReader reader, string columnName)
		{
			return DB.GetDateTime(reader, columnName);
		}

		public static decimal GetDecimal(this DbDataReader reader, string columnName)
		{
			return DB.GetDecimal(reader, columnName);
		}

		public static string GetString(this DbDataReader reader, string columnName)
		{
			return DB.GetString(reader, columnName);
		}

		public static Guid GetGuid(this DbDataReader reader, string columnName)
		{
			return DB.GetGuid(reader, columnName);
		}

		public static int GetInt(this DbDataReader reader, string columnName)
		{
			return DB.GetInt(reader, columnName);
		}
		public static int? GetIntNullable(this DbDataReader reader, string columnName)
		{
			return DB.GetIntNullable(reader, columnName);
		}


		public static long GetLong(this DbDataReader reader, string columnName)
		{
			return DB.GetLong(reader, columnName);
		}

		/// <summary>
		/// Reading starts at the reader's current position, so rows already consumed are not
		/// written. The file is overwritten, not appended to, and no header line is produced; the
		/// return value counts data lines only.
		/// </summary>
		public static int WriteCsv(this DbDataReader reader, string fileName)
		{
			int count = 0;
			StreamWriter writer = new StreamWriter(fileName, false, System.Text.Encoding.Default, 65536);

			while (reader.Read())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{


					// A null field leaves its slot empty, but the tab after it is still written,
					// so every line holds FieldCount - 1 tabs.
					if (!reader.IsDBNull(i))
					{
						// Dispatches on the short type name; any type other than these four
						// is written using its default text form.
						switch (reader.GetFieldType(i).Name)
						{
							case "DateTime":
								// MMM writes the month as a culture-dependent abbreviated name
								// rather than a number.
								writer.Write(reader.GetDateTime(i).ToString("yyyy-MMM-dd HH:mm:ss"));
								break;
							case "Decimal":
								writer.Write(reader.GetDecimal(i));
								break;
							case "Double":
								writer.Write(reader.GetDouble(i));
								break;
							case "String":
								// Tabs inside text become spaces so they cannot be read as extra
								// field separators.
								writer.Write(reader.GetString(i).Replace("\t", " "));
								break;
							default:
								writer.Write(reader.GetValue(i));
								break;
						}
					}
					if (i < reader.FieldCount - 1)
						writer.Write("\t");
				}

				writer.WriteLine();
				count++;
			}

			writer.Close();
			return count;
		}
	}
}
