/*
 * Maps each row of a DataTable onto a new T by matching public property names to column names
 * exactly, case included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Selvivik.Common.Helper
{
    public static class MyExtensionClass
    {
        public static List<T> ToCollection<T>(this DataTable dt)
        {
            List<T> collection = new List<T>();
            Type type = typeof(T);
            PropertyInfo[] pArray = type.GetProperties();
            List<DataColumn> dataColumns = dt.Columns.Cast<DataColumn>().ToList();

            foreach (DataRow dr in dt.Rows)
            {
                // T needs a public parameterless constructor. Properties with no matching column
                // keep their defaults.
                T value = (T)Activator.CreateInstance(type);
                foreach (PropertyInfo pc in pArray)
                {
                    try
                    {
                        DataColumn column = dataColumns.Find(c => c.ColumnName == pc.Name);
                        if (column != null)
                        {
                            switch (pc.Name)
                            {
                                // These three properties always receive the text form, so a null
                                // cell becomes an empty string.
                                case "ID":
                                    pc.SetValue(value, dr[pc.Name].ToString(), null);
                                    break;
                                case "TableID":
                                    pc.SetValue(value, dr[pc.Name].ToString(), null);
                                    break;
                                case "ExplicitDataType":
                                    pc.SetValue(value, dr[pc.Name].ToString(), null);
                                    break;
                                default:
                                    // Null cells are skipped. Other values are assigned as stored,
                                    // so the column type must be assignable to the property type.
                                    if (dr[pc.Name] != DBNull.Value)
                                        pc.SetValue(value, dr[pc.Name], null);
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any assignment failure stops the whole conversion and is reported with
                        // the column name and the property type.
                        throw new InvalidOperationException(string.Format("Cannot assign column '{0}' to property of type {1}.", pc.Name, pc.PropertyType), ex);
                    }
                }
                collection.Add(value);
            }
            return collection;
        }
    }
}
