/*
 * Converts enum values to and from the text of their Description attributes for WPF bindings.
 * EnumValueDescriptionCache reflects over an enum type once and keeps member values and
 * descriptions in parallel arrays, which EnumDescriptionConverter searches in both directions.
 * EnumConverter instead reads the attribute on each call through GetDescription, falling back to
 * the member name, and converts back from a numeric value rather than from text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Selvivik.Common.Converters
{
    internal static class EnumValueDescriptionCache
    {
        /// <summary>
        /// Keyed by enum type; index i of both arrays refers to the same member, and a member
        /// without a Description attribute has null at its index.
        /// </summary>
        private static readonly IDictionary<Type, Tuple<object[], string[]>> _cache = new Dictionary<Type, Tuple<object[], string[]>>();

        public static Tuple<object[], string[]> GetValues(Type type)
        {
            if(!type.IsEnum)
            {
                throw new ArgumentException("Type '" + type.Name + "' is not an enum");
            }

            Tuple<object[], string[]> values;

            if (!_cache.TryGetValue(type, out values))
            {
                // Only literal fields are taken, which leaves out the instance field that holds an
                // enum's underlying value.
                var fields = type
                                .GetFields()
                                .Where(f=>f.IsLiteral)
                                .ToArray();
                var objectValues = fields.Select(f => f.GetValue(null)).ToArray();
                var descriptions = fields
                                    .Select(f => f.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute)
                                    .ToArray();
                var stringValues = descriptions.Select(a => a != null ? a.Description : null).ToArray();

                _cache[type] = values = new Tuple<object[], string[]>(objectValues, stringValues);
            }

            return values;
        }
    }

    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return value;
                }

                var values = EnumValueDescriptionCache.GetValues(value.GetType());

                // The loop does not break, but after a match value is no longer the enum, so a
                // later alias cannot match again and the first matching member wins; with A = 1
                // and B = 1, converting B yields the description at A's index.
                for (int i = 0; i < values.Item1.Length; i++)
                {
                    if (Equals(values.Item1[i], value))
                    {
                        // Object and string targets get the single description, null if the member
                        // has no attribute; an IEnumerable target gets the whole description
                        // array; any other target returns the enum unchanged.
                        if (targetType == typeof(object))
                        {
                            value = values.Item2[i];
                        }
                        else if (targetType == typeof(IEnumerable))
                        {
                            value = values.Item2;
                        }
                        else if (targetType == typeof(string))
                        {
                            value = values.Item2[i];
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A non-enum source value makes GetValues throw, and that ends up here as null.
                value = null;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string strValue = value as string;

                if (strValue == null)
                {
                    return value;
                }

                // Text is matched exactly against the cached descriptions; a non-enum target, or
                // text matching none, returns the original string.
                if ((targetType == null) || !targetType.IsEnum)
                {
                    return value;
                }

                var values = EnumValueDescriptionCache.GetValues(targetType);

                for (int i = 0; i < values.Item2.Length; i++)
                {
                    if (strValue == values.Item2[i])
                    {
                        return values.Item1[i];
                    }
                }
            }
            catch (Exception)
            {
                value = null;
            }

            return value;
        }
    }

    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null )
            {
                // UnsetValue tells the binding to use its fallback instead of a converted value.
                return DependencyProperty.UnsetValue;
            }

            // A non-null value that is not an Enum throws here, as this path has no catch.
            return GetDescription((Enum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Builds the enum from an integral value; it does not map description text back to a
            // member.
            return Enum.ToObject(targetType, value);
        }

        public static string GetDescription(Enum en)
        {
            try
            {
                Type type = en.GetType();
                // ToString gives the member name for a defined single value but a number or
                // comma-joined list for undefined or combined flag values, so GetMember finds
                // nothing and the plain ToString text is returned.
                MemberInfo[] memInfo = type.GetMember(en.ToString());
                if (memInfo != null && memInfo.Length > 0)
                {
                    object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        return ((DescriptionAttribute)attrs[0]).Description;
                    }
                }

                return en.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
