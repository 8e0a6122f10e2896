/*
 * Defines row comparers and small extension helpers for comparing DataTable contents. Three
 * comparers treat two rows as equal when they match as text on shared column names, differing only
 * in which row's columns drive the check. VarianceRowComparer instead compares numeric values
 * against per-column percentage limits and rewrites each cell of the first row with a report.
 * CheckEnumeration adds a null-or-empty test and a column-name structure check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Selvivik.Data
{
    /// <summary>
    /// Walks y's columns, so x may hold extra columns and still be equal, but any column of y
    /// missing from x makes the rows unequal.
    /// </summary>
    public class CustomRowComparerOne : System.Collections.Generic.IEqualityComparer<System.Data.DataRow>
    {
        /// <summary>
        /// Values are compared through ToString, so an integer 5 and a string "5" count as equal.
        /// </summary>
        public bool Equals(System.Data.DataRow x, System.Data.DataRow y)
        {
            for (int i = 0; i < y.Table.Columns.Count; i++)
            {
                DataColumn column = y.Table.Columns[i];
                if (x.Table.Columns.Contains(column.ColumnName))
                {
                    if (y[column.ColumnName].ToString() != x[column.ColumnName].ToString())
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// DataRow does not override ToString, so every row gets the same hash and hash-based LINQ
        /// operators decide everything through Equals.
        /// </summary>
        public int GetHashCode(System.Data.DataRow obj)
        {
            return obj.ToString().GetHashCode();
        }
    }

    /// <summary>
    /// Mirror of CustomRowComparerOne: walks x's columns, so y may hold extra columns.
    /// </summary>
    public class CustomRowComparerTwo : System.Collections.Generic.IEqualityComparer<System.Data.DataRow>
    {
        public bool Equals(System.Data.DataRow x, System.Data.DataRow y)
        {
            for (int i = 0; i < x.Table.Columns.Count; i++)
            {
                DataColumn column = x.Table.Columns[i];
                if (y.Table.Columns.Contains(column.ColumnName))
                {
                    if (y[column.ColumnName].ToString() != x[column.ColumnName].ToString())
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(System.Data.DataRow obj)
        {
            return obj.ToString().GetHashCode();
        }
    }

    /// <summary>
    /// Same column-driven check as CustomRowComparerOne, walking y's columns.
    /// </summary>
    public class CustomRowComparerCommon : System.Collections.Generic.IEqualityComparer<System.Data.DataRow>
    {
        public bool Equals(System.Data.DataRow x, System.Data.DataRow y)
        {
            for (int i = 0; i < y.Table.Columns.Count; i++)
            {
                DataColumn column = y.Table.Columns[i];
                if (x.Table.Columns.Contains(column.ColumnName))
                {
                    if (y[column.ColumnName].ToString() != x[column.ColumnName].ToString())
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(System.Data.DataRow obj)
        {
            return obj.ToString().GetHashCode();
        }
    }

    /// <summary>
    /// Judges a pair of rows by the numeric percentage change from x (benchmark) to y (result) in
    /// each of x's columns.
    /// </summary>
    public class VarianceRowComparer : System.Collections.Generic.IEqualityComparer<System.Data.DataRow>
    {
        /// <summary>
        /// Per-column limits in percent, read by column position; when non-empty it needs at least
        /// as many entries as x has columns.
        /// </summary>
        private string[] _var_value;

        public string[] var_value
        {
            get { return _var_value; }
            set { _var_value = value; }
        }

        /// <summary>
        /// Null or text that does not parse as a double, under the current culture, yields 0.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double dblbase=0;
            if (val != null)
            {
                double.TryParse(val.ToString(), out dblbase);
            }

            return dblbase;
        }

        /// <summary>
        /// Changes x: every one of its cells is replaced by a text report, and the loop keeps going
        /// after a failure so all columns get one.
        /// </summary>
        public bool Equals(System.Data.DataRow x, System.Data.DataRow y)
        {
            bool validvariance = true;
            for (int i = 0; i < x.Table.Columns.Count; i++)
            {
                double var_value_one = 0;
                // An empty array leaves the limit at 0, so any nonzero change fails.
                if (var_value.Length>0) {
                    double var_one= Math.Abs(GetDoubleValue(var_value[i]));
                    // The absolute value of the entry is used as the limit, fractional part
                    // included.
                    var_value_one = var_one;
                }
                DataColumn column = x.Table.Columns[i];
                double base_value = 0;
                double test_value = 0;
                if (x.Table.Columns.Contains(column.ColumnName))
                {
                    base_value = GetDoubleValue(x[column.ColumnName]);
                }
                if (y.Table.Columns.Contains(column.ColumnName))
                {
                    test_value = GetDoubleValue(y[column.ColumnName]);
                }
                // Example: base 50, test 55 gives 5 * 100 / 50 = 10 %, which fails against a limit
                // of 5.
                double variance = (((test_value - base_value) * 100) / base_value);
                // When the base is below 0.01 in magnitude, the relative figure is replaced by the
                // raw difference times 100, e.g. base 0, test 0.03 gives 3.
                if ((int)(base_value*100) == 0)
                {
                    variance = (test_value - base_value) * 100;
                }
                string outcome = string.Empty;

                if (Math.Abs(variance) > var_value_one)
                {
                    outcome = "Outcome : Fail";
                    validvariance = false;
                }
                else
                {
                    outcome = "Outcome : Pass"; ;
                }
                string content=" Benchmark : " + base_value + Environment.NewLine + " Result : " + test_value + Environment.NewLine + " Variance : " + Math.Round(variance,3) + " % " +Environment.NewLine+" "+outcome;
                // Writing a string needs a column that can hold one; the report shows the variance
                // rounded to three decimals.
                x[column.ColumnName] = content;
            }

            // True only when no column exceeded its limit.
            return validvariance;
        }

        public int GetHashCode(System.Data.DataRow obj)
        {
            return obj.ToString().GetHashCode();
        }
    }
    public static class CheckEnumeration
    {
        /// <summary>
        /// Any() stops at the first element, so it reads at most one item.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return (enumerable == null) || !enumerable.Any();
        }

        public static bool CompareStruture(this DataTable dt1,DataTable dt2)
        {
            if (dt1.Columns.Count == dt2.Columns.Count)
            {
                var table1Cols=from dc in dt1.Columns.Cast<DataColumn>()
                               select dc.ColumnName;
                var table2Cols = from dc in dt2.Columns.Cast<DataColumn>()
                                select dc.ColumnName;
                var cols1 = table1Cols.ToArray();
                var cols2 = table2Cols.ToArray();

                // Counts are already equal, so this passes when every dt1 name appears in dt2. The
                // names are matched by exact, case-sensitive text.
                if (cols1.Intersect(cols2).Count() != cols1.Length)
                {
                    return false;
                }
                
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
