/*
 * Lists all values of an enum type and parses names case-insensitively. Enum.Parse throws on
 * unknown names but accepts numeric strings such as "7" even when that value is undefined.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.CSharp;

namespace Selvivik.Entities;

public class EnumUtil
{
    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    public static T ParseEnum<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value, ignoreCase: true);
    }
}
