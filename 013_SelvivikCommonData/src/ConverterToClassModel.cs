using System;
using System.Data;
using System.Reflection;

namespace Selvivik.Common.Data
{
    /// <summary>
    /// Builds a model from a data row: each public writable property of the model type (found in
    /// the given namespace) takes the value of the row's column of the same name.
    /// </summary>
    public static class ConverterToClassModel
    {
        public static T DataTableToModel<T>(T model, string modelNamespace, DataRow row) where T : class
        {
            Type type = typeof(T).Assembly.GetType(modelNamespace + "." + typeof(T).Name) ?? typeof(T);
            T result = model ?? (T)Activator.CreateInstance(type);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite && row.Table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                {
                    Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(result, Convert.ChangeType(row[property.Name], target));
                }
            }
            return result;
        }
    }
}
