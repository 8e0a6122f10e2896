/*
 * Compares DataColumns by column name and data type only, so columns from different tables can
 * count as equal; the shared Instance serves LINQ set operations such as SchemaEquals.
 */
using System.Collections.Generic;
using System.Data;

namespace Selvivik.Common.Data
{
  public class DataColumnEqualityComparer : IEqualityComparer<DataColumn>
  {
    private DataColumnEqualityComparer() { }
    public static DataColumnEqualityComparer Instance = new DataColumnEqualityComparer();
    public bool Equals(DataColumn x, DataColumn y)
    {
      // Both columns are dereferenced, so a null argument throws; the name test is case-sensitive.
      if (x.ColumnName != y.ColumnName) return false;
      if (x.DataType != y.DataType) return false;
      return true;
    }
    public int GetHashCode(DataColumn obj)
    {
      var hash = 17;
      hash = hash * 31 + obj.ColumnName.GetHashCode();
      hash = hash * 31 + obj.DataType.GetHashCode();
      return hash;
    }
  }}
