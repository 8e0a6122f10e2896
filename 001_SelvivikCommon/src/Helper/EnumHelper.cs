/*
 * Converts between enum members and the text of their Description attributes, falling back to
 * member names, and parses names case-insensitively.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Selvivik.Common.Helper
{
    public class EnumHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            // The value must match exactly one named member; a combined flags value or an
            // undefined number has no field of its own.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false); if (attributes != null && attributes.Length > 0)

                return attributes[0].Description;
            else
                return value.ToString();
        }

        public static T GetEnumValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();
            var fields = type.GetFields();
            var field = fields.SelectMany(f => f.GetCustomAttributes(
                typeof(DescriptionAttribute), false), (
                    _, a) => new { Field = _, Att = a }).Where(a => ((
                        DescriptionAttribute)a.Att)
                            .Description == description).SingleOrDefault();
            // No match yields default(T), the zero value. Two members sharing the same description
            // make SingleOrDefault throw.
            return field == null ? default(T) : (T)field.Field.GetRawConstantValue();
        }

        public static T ParseEnum<T>(string value)
        {
            // Matching ignores case, so "red" finds Red; unknown names throw.
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
