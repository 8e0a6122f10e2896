/*
 * Converts loosely typed values to dates, numbers, booleans and strings without throwing on bad
 * input. Each converter returns the value directly when its boxed type matches the target exactly.
 * Otherwise it parses the text from ToString and falls back to zero, false or the default date.
 * The Is methods test parseability through these same paths.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Selvivik.Entities;

public class TypeHelper
{
    public static bool IsDate(object value)
    {
        DateTime dateTime = new DateTime();
        dateTime = ToDate(value);
        // A failed parse gives a zero-tick date, so "abc" is false, and "1850-05-01" parses but
        // fails the year check. The non-short-circuit & calls ToDate twice.
        return dateTime.Ticks > 0 & ToDate(value).Year >= 1900;
    }

    public static bool IsNumber(object value)
    {
        double result = 0.0;
        // double.TryParse accepts exponents, so "1e5" counts as a number here while IsDecimal
        // rejects it.
        return double.TryParse(ToString(value), out result);
    }

    public static bool IsDecimal(object value)
    {
        decimal result = 0.0m;
        return decimal.TryParse(ToString(value), out result);
    }

    public static bool IsTime(object value)
    {
        // A time-only string such as "10:30" parses onto today's date, so it has positive ticks
        // and passes.
        return ToDate(value).Ticks > 0;
    }

    public static bool ToBoolean(object value)
    {
        bool result = false;
        if (value is bool)
        {
            result = (bool)value;
        }
        else
        {
            string text = ToString(value);
            // "1" and "-1" give true and "0" gives false; other digits such as "2" fall through
            // every branch and end false.
            if (text.Equals("0") | text.Equals("-1") | text.Equals("1"))
            {
                result = !text.Equals("0");
            }
            else if (text.ToUpper().Equals("Y") | text.ToUpper().Equals("N"))
            {
                result = text.ToUpper().Equals("Y");
            }
            else if (!bool.TryParse(text, out result))
            {
                result = false;
            }
        }
        return result;
    }

    public static DateTime ToDate(object value)
    {
        DateTime result = default(DateTime);
        if (value is DateTime)
        {
            result = (DateTime)value;
        }
        else if (!DateTime.TryParse(ToString(value), out result))
        {
            // default(DateTime) is DateTime.MinValue with zero ticks, which is the value IsDate
            // and IsTime test for.
            result = default(DateTime);
        }
        return result;
    }

    public static double ToDouble(object value)
    {
        double result = 0.0;
        if (value is double)
        {
            result = (double)value;
        }
        else if (!double.TryParse(ToString(value), out result))
        {
            result = 0.0;
        }
        return result;
    }

    public static decimal ToDecimal(object value)
    {
        decimal result = 0.0m;
        if (value is decimal)
        {
            result = (decimal)value;
        }
        else if (!decimal.TryParse(ToString(value), out result))
        {
            result = 0.0m;
        }
        return result;
    }

    public static int ToInt(object value)
    {
        int result = 0;
        // Only an exact boxed int skips parsing. A boxed long 5 goes through "5" and yields 5,
        // while "3000000000" overflows int, so TryParse fails and the result is 0.
        if (value is int)
        {
            result = (int)value;
        }
        else if (!int.TryParse(ToString(value), out result))
        {
            result = 0;
        }
        return result;
    }

    public static long ToLong(object value)
    {
        long result = 0L;
        if (value is long)
        {
            result = (long)value;
        }
        else if (!long.TryParse(ToString(value), out result))
        {
            result = 0L;
        }
        return result;
    }

    public static string ToString(object value)
    {
        string text = "";
        if (value is string)
        {
            text = (string)value;
        }
        else
        {
            try
            {
                // A null value and an exception thrown by an override's ToString both give an
                // empty string.
                text = ((value != null) ? value.ToString() : "");
            }
            catch
            {
                text = "";
            }
        }
        // Covers an override of ToString that returns null.
        if (text == null)
        {
            text = "";
        }
        return text;
    }

    public static string ToString(object value, int maximumLength)
    {
        string text = ToString(value);
        // A negative maximumLength also passes this test and makes Substring throw
        // ArgumentOutOfRangeException.
        if (text.Length > maximumLength)
        {
            return text.Substring(0, maximumLength);
        }
        return text;
    }

    public static uint ToUint(object value)
    {
        uint result = 0u;
        if (value is uint)
        {
            result = (uint)value;
        }
        else if (!uint.TryParse(ToString(value), out result))
        {
            result = 0u;
        }
        return result;
    }

    public static ulong ToUlong(object value)
    {
        ulong result = 0uL;
        if (value is ulong)
        {
            result = (ulong)value;
        }
        else if (!ulong.TryParse(ToString(value), out result))
        {
            result = 0uL;
        }
        return result;
    }
}
