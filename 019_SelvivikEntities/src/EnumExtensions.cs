/*
 * Maps enum values to and from their Description attribute text by reflecting over the enum's
 * fields.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Selvivik.Entities;

public static class EnumExtensions
{
    /// <summary>
    /// Enam description 
    /// </summary>
    /// <param name="value">Enam Value</param>
    /// <returns>Return Enam Description</returns>
    public static string Description(this Enum value)
    {
        Type type = value.GetType();
        // Finds the field by the name that ToString gives. A combined flags value or an undefined
        // number names no field, so this is null and the next line throws.
        var memberName = type.GetField(value.ToString());
        var customAttributes = memberName.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        if (customAttributes.Length > 0)
        {
            return (customAttributes[0] as System.ComponentModel.DescriptionAttribute).Description;
        }
        else
        {
            return value.ToString();
        }
    }

    public static T GetEnumValueFromDescription<T>(string description)
    {
        var type = typeof(T);
        if (!type.IsEnum) throw new ArgumentException();
        FieldInfo[] fields = type.GetFields();
        // Pairs each field with its Description attributes. SingleOrDefault throws when two
        // members share the text and gives null when none matches.
        var field = fields.SelectMany(f => f.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false), (f, a) => new { Field = f, Att = a }).SingleOrDefault(a => ((System.ComponentModel.DescriptionAttribute)a.Att).Description == description);
        if (field != null)
        {
            return (T)field.Field.GetRawConstantValue();
        }
        else
        {
            // For an enum this is the value numbered zero, whether or not such a member exists.
            return default(T);
        }
    }
}
