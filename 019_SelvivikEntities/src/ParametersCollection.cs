/*
 * Provides a string-keyed bag of loosely typed values. The typed readers turn a missing key or a
 * null value into null, "", 0 or false, and SetParameterValue overwrites an existing key or adds a
 * new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Selvivik.Entities
{
	public class ParametersCollection : Dictionary<string, object>
	{
		public ParametersCollection() { }

		public object GetParameterValue(string key)
		{
			if (this.ContainsKey(key))
			{
				return this[key];
			}
			return null;
		}

		public string GetParameterStringValue(string key)
		{
			object obj = GetParameterValue(key);
			if (obj != null)
			{
				return obj.ToString();
			}
			return String.Empty;
		}

		public int GetParameterIntValue(string key)
		{
			object obj = GetParameterValue(key);
			if (obj != null)
			{
				// The value's text is parsed, so "12" gives 12, while "abc" or a stored 3.7
				// ("3.7") throws FormatException.
				return int.Parse(obj.ToString());
			}
			return 0;
		}

		public bool GetParameterBooleanValue(string key)
		{
			object obj = GetParameterValue(key);
			if (obj != null)
			{
				bool BooleanValue = false;
				// Text that is not "true" or "false" (case-insensitive) leaves the result false
				// instead of throwing.
				bool.TryParse(obj.ToString(), out BooleanValue);
				return BooleanValue;
			}
			return false;
		}

		public void SetParameterValue(string key, object value)
		{
			if (this.ContainsKey(key))
			{
				this[key] = value;
			}
			else
			{
				this.Add(key, value);
			}
		}
	}
}
