using System;
using System.Collections.Generic;
using System.Reflection;

namespace Selvivik.Common.Helper
{
    /// <summary>
    /// Used for collecting distinct objects from a list based on a property value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PropertyComparer<T> : IEqualityComparer<T>
    {
        private PropertyInfo _PropertyInfo;

        /// <summary>
        /// Reflection based.  Look for a property name that is part of the type.
        /// </summary>
        /// <param name="propertyName"></param>
        public PropertyComparer(string propertyName)
        {
            // Only public instance properties are found. A wrong name fails here at construction
            // rather than later during comparison.
            _PropertyInfo = typeof(T).GetProperty(propertyName,
                BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.Instance);

            if (_PropertyInfo == null)
            {
                throw new ArgumentException(string.Format("{0} is not a property of type {1}.", propertyName, typeof(T)));
            }
        }

        /// <summary>
        /// Compares the property values of both objects.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Equals(T x, T y)
        {
            object xValue = _PropertyInfo.GetValue(x, null);
            object yValue = _PropertyInfo.GetValue(y, null);
            // Two null values count as equal. Otherwise the value's own Equals is used, so boxed
            // numbers and strings compare by value.
            if (xValue == null)
                return yValue == null;
            return xValue.Equals(yValue);
        }

        /// <summary>
        /// Hash code of the property value.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int GetHashCode(T obj)
        {
            object propertyValue = _PropertyInfo.GetValue(obj, null);
            // Returning 0 for null keeps this consistent with Equals treating two nulls as equal.
            if (propertyValue == null)
                return 0;
            else
                return propertyValue.GetHashCode();
        }
    }
}
