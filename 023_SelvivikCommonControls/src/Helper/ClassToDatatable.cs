using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Helper
{
    public class ClassToDataTable
    {
        /// <summary>
        /// Builds one column per public property of T, named after it, and one row per item in list
        /// order; an empty list yields the columns with no rows.
        /// </summary>
        public static DataTable CreateDataTable<T>(IEnumerable<T> list)
        {
            // Define the DataTable
            Type type = typeof(T);
            var properties = type.GetProperties();
            DataTable table = new DataTable();
            // The table is named after the full type name of T, so every table built for the same
            // type carries the same name.
            table.TableName = typeof(T).FullName;

            // Get All the column from the class and mark them as the Column property
            foreach (PropertyInfo info in properties)
            {
                // Create the Nullable<> column as the type of the class property
                // For generic or the nullable type add them as the underlying type
                table.Columns.Add(new DataColumn(info.Name, info.PropertyType == typeof(TestCaseMetaData) || info.PropertyType == typeof(Dual) ? typeof(string) : Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType));
            }

            // Set the rows and column values. 
            object[] values;
            TestCaseMetaData testCaseMetaData;
            Dual dual;
            foreach (T item in list)
            {
                // Find out the total count of the properties
                values = new object[properties.Length];
                for (var i = 0; i < properties.Length; i++)
                {
                    // We need to serialize the TestCaseMetaData column separately, since there is no place to give converter attribute.
                    if (properties[i].PropertyType == typeof(TestCaseMetaData))
                    {
                        testCaseMetaData = (TestCaseMetaData)properties[i].GetValue(item);
                        values[i] = Newtonsoft.Json.JsonConvert.SerializeObject(testCaseMetaData);
                    }
                    else if (properties[i].PropertyType == typeof(Dual))
                    {
                        dual = (Dual)properties[i].GetValue(item);
                        values[i] = Newtonsoft.Json.JsonConvert.SerializeObject(dual);
                    }
                    else // Otherwise we just add the value
                        values[i] = properties[i].GetValue(item);
                }

                // Add all the values as a row to the table
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
